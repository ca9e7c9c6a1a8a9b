/*
 * A named, enabled world object that also keeps itself in the world's entity list and moves on the
 * tile grid. Move(int,int) shifts coordinates directly. Move(int dir) asks the world for a portal
 * offset at the tile ahead and checks traversability at the shifted destination. It then moves
 * both the entity and the camera by that offset. Start runs at construction and again on Recreate;
 * Start, Tick and UseNothing are virtual hooks for subclasses.
 */
using SdlDotNet.Core;
using SdlDotNet.Input;
using System;
using System.Drawing;
using System.Linq;

namespace DimensionalDungeon
{
	public class Entity : Object
	{
		public string name;
		public bool enabled;

		private float speed;
		public float Speed
		{
			set { speed = value; }
			get { return speed; }
		}

		public Entity(string name, string surface, int x = 0, int y = 0) : base(surface, x, y)
		{
			enabled = true;
			this.name = name;
			if (!Program.world.Entities.Contains(this))
				Program.world.Entities.Add(this);
			// Start runs before any derived constructor body, so an override sees fields that a
			// subclass constructor sets as still unset.
			Start();
		}

		public override void Destroy()
		{
			base.Destroy();
			// Requires the entity to be listed: IndexOf gives -1 otherwise, and RemoveAt(-1)
			// throws.
			int index = Program.world.Entities.IndexOf(this);
			Program.world.Entities.RemoveAt(index);
		}

		public override void Recreate(int? x = null, int? y = null)
		{
			base.Recreate(x, y);
			if (!Program.world.Entities.Contains(this))
				Program.world.Entities.Add(this);
			Start();
		}

		public void Move(int x, int y)
		{
			this.x += x;
			this.y += y;
		}

		/// <summary>
		/// Directions: 0 is +x, 1 is +y, 2 is -x, 3 is -y. The portal offset p is added to the
		/// one-tile step, and the camera shifts by the same p so its smoothing keeps the same
		/// distance to the entity. Example: dir 0 at (4,2) with p (10,0) moves to (15,2) if that
		/// tile is traversable.
		/// </summary>
		public void Move(int dir, bool collision = true)
		{
			Point p;
			switch (dir)
			{
				case 0:
					p = Program.world.GetPortal(x+1, y,0);
					if (Program.world.TileIsTraversable(x + p.X + 1, y + p.Y))
					{
						Program.camera.position.X += p.X;
						Program.camera.position.Y += p.Y;
						x += p.X + 1;
						y += p.Y;
					}
					break;
				case 1:
					p = Program.world.GetPortal(x, y + 1, 1);
					if (Program.world.TileIsTraversable(x + p.X, y + p.Y + 1))
					{
						Program.camera.position.X += p.X;
						Program.camera.position.Y += p.Y;
						x += p.X;
						y += p.Y + 1;
					}
					break;
				case 2:
					p = Program.world.GetPortal(x - 1, y, 2);
					if (Program.world.TileIsTraversable(x + p.X - 1, y + p.Y))
					{
						Program.camera.position.X += p.X;
						Program.camera.position.Y += p.Y;
						x += p.X - 1;
						y += p.Y;
					}
					break;
				case 3:
					p = Program.world.GetPortal(x, y - 1, 3);
					if (Program.world.TileIsTraversable(x + p.X, y + p.Y - 1))
					{
						Program.camera.position.X += p.X;
						Program.camera.position.Y += p.Y;
						x += p.X; 
						y += p.Y - 1;
					}
					break;
			}
		}
		public virtual void UseNothing(int x, int y)
		{

		}

		public void Attack(Entity target)
		{
		}

		public virtual void Start()
		{

		}

		public virtual void Tick()
		{

		}



	}
}
