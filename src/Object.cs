/*
 * Base for anything placed in the world: tile coordinates plus fractional offsets turned into
 * pixels through Program.PixelUnitSize, a rotation passed through Tools.Wrap with 360, and a
 * surface name. Construction and Recreate add the object to world.Objects once and re-sort that
 * list by layerIndex, and Destroy removes it.
 */
using SdlDotNet.Core;
using SdlDotNet.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DimensionalDungeon
{
	public class Object
	{
		public int x;
		public int y;
		public float xOffset;
		public float yOffset;
		public int PixelX
		{
			// Example: x 3, xOffset 0.5 and PixelUnitSize 32 give 3.5 * 32 = 112.
			get { return (int)((x + xOffset) * Program.PixelUnitSize); }
		}
		public int PixelY
		{
			get { return (int)((y + yOffset) * Program.PixelUnitSize); }
		}
		int Rotation;
		public int rotation
		{
			set { Rotation = Tools.Wrap(value, 360); }
			get { return Rotation; }
		}
		public string surface;
		public int layerIndex;

		public Object(string surface, int x, int y)
		{
			this.surface = surface;
			this.x = x;
			this.y = y;
			if (!Program.world.Objects.Contains(this))
				Program.world.Objects.Add(this);
			// The comparison subtracts layer indices, giving ascending layer order.
			Program.world.Objects.Sort((Object i, Object j) => i.layerIndex - j.layerIndex);
		}

		public virtual void Destroy()
		{
			Program.world.Objects.Remove(this);
		}

		/// <summary>
		/// Null arguments keep the current coordinates.
		/// </summary>
		public virtual void Recreate(int? x = null, int? y = null)
		{
			if (x != null)
				this.x = x.Value;
			if (y != null)
				this.y = y.Value;
			if (!Program.world.Objects.Contains(this))
				Program.world.Objects.Add(this);
			Program.world.Objects.Sort((Object i, Object j) => i.layerIndex - j.layerIndex);
		}
	}
}
