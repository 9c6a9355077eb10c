// Stand-in for the Unity engine's physics: colliders as axis-aligned boxes, ray casts, the
// character controller on the ground plane y = 0, rigidbodies and particle systems. No real
// collision response.
using System;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			return Cast(ray, out hit, maxDistance, layerMask, null);
		}

		// The nearest enabled collider on an active object whose layer is in the mask, leaving out
		// those under skipRoot.
		internal static bool Cast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask, Transform skipRoot)
		{
			hit = new RaycastHit();
			float nearest = maxDistance;
			foreach (Collider c in Engine.Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || (skipRoot && c.transform.root == skipRoot)) continue;
				Vector3 min, max;
				c.Bounds(out min, out max);
				// Starting near at 0 makes a ray whose origin lies inside a box hit that box at
				// the origin itself, unlike Unity, whose ray casts miss colliders that contain the
				// ray's origin.
				float near = 0, far = nearest;
				for (int i = 0; i < 3 && near <= far; i++)
				{
					float o = Axis(ray.origin, i), d = Axis(ray.direction, i), lo = Axis(min, i), hi = Axis(max, i);
					if (Math.Abs(d) < 1e-7f)
					{
						if (o < lo || o > hi) near = far + 1;
						continue;
					}
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near > far) continue;
				nearest = near;
				hit.collider = c;
				hit.point = ray.origin + ray.direction * near;
			}
			return hit.collider != null;
		}

		static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		internal static bool Overlap(Collider a, Collider b)
		{
			Vector3 amin, amax, bmin, bmax;
			a.Bounds(out amin, out amax);
			b.Bounds(out bmin, out bmax);
			return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
		}
	}

	public abstract class Collider : Behaviour
	{
		public bool isTrigger;
		internal abstract void Bounds(out Vector3 min, out Vector3 max);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		/// <summary>
		/// The box here stays axis-aligned and its size ignores the transform's scale, with only
		/// center turned by the rotation, unlike Unity's BoxCollider, which turns and scales with
		/// its transform.
		/// </summary>
		internal override void Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.position + transform.rotation * center;
			min = c - size / 2;
			max = c + size / 2;
		}
	}

	// Its box stands on its position: radius around, height up.
	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		public float height = 2;
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }

		internal override void Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 p = transform.position;
			min = new Vector3(p.x - radius, p.y, p.z - radius);
			max = new Vector3(p.x + radius, p.y + height, p.z + radius);
		}

		public void Move(Vector3 motion)
		{
			Vector3 p = transform.position + motion;
			isGrounded = p.y <= 0;
			if (isGrounded) p.y = 0;
			velocity = (p - transform.position) / Time.deltaTime;
			transform.position = p;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;

		// A force over one step.
		public void AddForce(Vector3 force) { velocity += force * Time.deltaTime; }
	}

	public class ParticleSystem : Component
	{
		// How far a particle flies before it is gone.
		internal const float reach = 4;
		internal float due;
		public float emissionRate;
		public Color startColor;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
