/*
 * Moves a view position toward a target with a spring-damper step and returns the next position
 * without storing it, so the caller assigns the result back to position. Velocity persists between
 * calls, so each step builds on earlier ones. The target comes back directly when smoothTime is 1
 * or more, when the X/Y distance is under snapDistance, or when the step reaches or passes the
 * remaining delta.
 */
using System;
using SdlDotNet;
using SdlDotNet.Core;
using SdlDotNet.Graphics;
using SdlDotNet.Graphics.Sprites;
using SdlDotNet.Input;

namespace DimensionalDungeon
{
	public class Camera
	{
		public Vector position;
		public Vector target;
		public float smoothTime;
		public float snapDistance;
		Vector velocity = new Vector(0, 0, 0);
		const float springConstant = 1;

		public Camera(Vector position, float smoothTime = 0, float snapDistance = 0)
		{
			this.position = position;
			this.smoothTime = smoothTime;
			this.snapDistance = snapDistance;
			target = position;
		}

		public Vector SmoothDamp(Vector target)
		{
			if (smoothTime >= 1)
			{
				return target;
			}
			Vector delta = target - position;
			if (new Vector(Math.Abs(delta.X), Math.Abs(delta.Y), 0).Length < snapDistance)
			{
				return target;
			}

			Vector springForce = delta * springConstant;
			// With unit mass, a damping factor of 2*sqrt(k) is critical damping, so the approach
			// settles without oscillating.
			Vector dampingForce = velocity * -2 * (float)Math.Sqrt(springConstant);
			Vector force = springForce + dampingForce;

			velocity += force * smoothTime;
			Vector change = velocity * smoothTime;
			if (Tools.GreaterThanOrEqualTo(change, delta))
			{
				Console.WriteLine();
				return target;
			}
			if (Single.IsNaN(position.X))
				position.X = 0;
			if (Single.IsNaN(position.Y))
				position.Y = 0;
			if (Single.IsNaN(position.Z))
				position.Z = 0;
			return position + change;

		}

		public Vector SmoothDamp()
		{
			return SmoothDamp(target);

		}

	}
}
