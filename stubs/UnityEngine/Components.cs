// Stand-in for the Unity engine's built-in components and picking: Camera, Collider, BoxCollider, Animation,
// AudioSource, Texture, Texture2D, Input and Physics (screen == world, one to one; no rotation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public Ray ScreenPointToRay(Vector3 pos) { return new Ray { origin = new Vector3(pos.x, pos.y, 0) }; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class BoxCollider : Collider { }

	// No clips: Play marks the animation as playing for a fixed 0.3 s of simulated time.
	public class Animation : Behaviour
	{
		const double Length = 0.3;
		double playingUntil;
		public bool isPlaying { get { return PlayerLoop.now < playingUntil - PlayerLoop.Epsilon; } }
		public bool Play()
		{
			if (!gameObject.activeInHierarchy) return false;
			playingUntil = PlayerLoop.now + Length;
			return true;
		}
		public bool Play(string animation) { return Play(); }
	}

	public class AudioSource : Behaviour
	{
		public bool mute { get; set; }
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }

	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
	}

	public static class Physics
	{
		// Hits every active, enabled collider whose world rectangle holds the ray's origin (x, y).
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			var hits = new List<RaycastHit>();
			foreach (GameObject g in PlayerLoop.objects)
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components)
				{
					Collider col = c as Collider;
					if (col == null || !col.enabled) continue;
					Vector3 p = g.transform.position, half = Vector3.Scale(col.size, g.transform.lossyScale) / 2;
					if (Math.Abs(ray.origin.x - p.x) <= Math.Abs(half.x) && Math.Abs(ray.origin.y - p.y) <= Math.Abs(half.y))
						hits.Add(new RaycastHit { collider = col });
				}
			}
			return hits.ToArray();
		}
	}
}
