// Stand-in for the Unity engine: axis-aligned colliders, rigidbody sweeps and trigger messages; it simulates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collision
	{
	}

	public struct RaycastHit
	{
		public float distance;
		public Vector3 point;
		public Vector3 normal;
		public Collider collider;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		internal abstract Vector3 Centre { get; }

		// Half extents for the given (positive) world scale.
		internal abstract Vector3 Half(Vector3 s);

		// The world box: centre through the transform, extents by the lossy scale, rotation ignored.
		internal void Box(out Vector3 lo, out Vector3 hi)
		{
			Vector3 c = transform.TransformPoint(Centre), s = transform.lossyScale;
			Vector3 h = Half(new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			lo = c - h;
			hi = c + h;
		}

		internal bool Solid { get { return enabled && !isTrigger; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Vector3 Centre { get { return center; } }

		internal override Vector3 Half(Vector3 s)
		{
			return new Vector3(size.x * s.x, size.y * s.y, size.z * s.z) * 0.5f;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Vector3 Centre { get { return center; } }

		internal override Vector3 Half(Vector3 s)
		{
			return Vector3.one * (radius * Mathf.Max(Mathf.Max(s.x, s.y), s.z));
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;

		internal override Vector3 Centre { get { return center; } }

		internal override Vector3 Half(Vector3 s)
		{
			float r = radius * Mathf.Max(s.x, s.z);
			return new Vector3(r, Mathf.Max(height * s.y * 0.5f, r), r);
		}
	}

	public class Rigidbody : Component
	{
		public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{
			hitInfo = new RaycastHit();
			foreach (RaycastHit hit in SweepTestAll(direction, maxDistance))
			{
				if (hitInfo.collider == null || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
				}
			}
			return hitInfo.collider != null;
		}

		// Every solid collider of another body the own solid boxes would touch within maxDistance, in no order (as in the engine).
		public RaycastHit[] SweepTestAll(Vector3 direction, float maxDistance = float.PositiveInfinity)
		{
			List<Collider> own = new List<Collider>();
			foreach (Collider c in GetComponentsInChildren<Collider>())
			{
				if (c.Solid && c.attachedRigidbody == this)
				{
					own.Add(c);
				}
			}
			float[] d = Physics.F(direction.normalized);
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider o in FindObjectsOfType<Collider>())
			{
				if (!o.Solid || o.attachedRigidbody == this)
				{
					continue;
				}
				Vector3 lo, hi;
				o.Box(out lo, out hi);
				float[] b0 = Physics.F(lo), b1 = Physics.F(hi);
				RaycastHit best = new RaycastHit { distance = maxDistance };
				foreach (Collider c in own)
				{
					c.Box(out lo, out hi);
					float[] a0 = Physics.F(lo), a1 = Physics.F(hi);
					float t;
					int i;
					if (!Physics.Sweep(a0, a1, b0, b1, d, out t, out i) || t > best.distance)
					{
						continue;
					}
					// On the face hit: its plane on axis i, the middle of the touching area on the others.
					float[] n = new float[3], p = new float[3];
					for (int k = 0; k < 3; k++)
					{
						p[k] = (Mathf.Max(a0[k] + t * d[k], b0[k]) + Mathf.Min(a1[k] + t * d[k], b1[k])) * 0.5f;
					}
					n[i] = d[i] > 0 ? -1 : 1;
					p[i] = d[i] > 0 ? b0[i] : b1[i];
					best = new RaycastHit { distance = t, collider = o, normal = new Vector3(n[0], n[1], n[2]), point = new Vector3(p[0], p[1], p[2]) };
				}
				if (best.collider != null)
				{
					hits.Add(best);
				}
			}
			return hits.ToArray();
		}
	}

	public static class Physics
	{
		// Trigger pairs overlapping at the last step, by the two colliders' instance ids.
		static Dictionary<long, Collider[]> pairs = new Dictionary<long, Collider[]>();

		internal static float[] F(Vector3 v)
		{
			return new float[] { v.x, v.y, v.z };
		}

		// Slab test of box a moving along d against box b: t is the travel until contact, i the axis of the face hit.
		// A box already overlapping at the start, or only grazing, is no hit.
		internal static bool Sweep(float[] a0, float[] a1, float[] b0, float[] b1, float[] d, out float t, out int i)
		{
			t = float.NegativeInfinity;
			i = -1;
			float exit = float.PositiveInfinity;
			for (int k = 0; k < 3; k++)
			{
				float lo = b0[k] - a1[k], hi = b1[k] - a0[k];
				if (d[k] == 0)
				{
					if (lo >= 0 || hi <= 0)
					{
						return false;
					}
					continue;
				}
				float t1 = lo / d[k], t2 = hi / d[k];
				if (t1 > t2)
				{
					float s = t1;
					t1 = t2;
					t2 = s;
				}
				if (t1 > t)
				{
					t = t1;
					i = k;
				}
				exit = Mathf.Min(exit, t2);
			}
			return i >= 0 && t >= 0 && t < exit;
		}

		internal static void HostStep()
		{
			List<Collider> live = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c.enabled)
				{
					live.Add(c);
				}
			}
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			for (int i = 0; i < live.Count; i++)
			{
				Collider a = live[i];
				Vector3 alo, ahi;
				a.Box(out alo, out ahi);
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider b = live[j];
					// Equal when neither has a body or both share one: no messages then.
					if ((!a.isTrigger && !b.isTrigger) || a.attachedRigidbody == b.attachedRigidbody)
					{
						continue;
					}
					Vector3 blo, bhi;
					b.Box(out blo, out bhi);
					if (alo.x < bhi.x && blo.x < ahi.x && alo.y < bhi.y && blo.y < ahi.y && alo.z < bhi.z && blo.z < ahi.z)
					{
						int x = a.GetInstanceID(), y = b.GetInstanceID();
						now[((long)System.Math.Min(x, y) << 32) | (uint)System.Math.Max(x, y)] = new Collider[] { a, b };
					}
				}
			}
			Dictionary<long, Collider[]> old = pairs;
			pairs = now;
			foreach (KeyValuePair<long, Collider[]> e in now)
			{
				Send(old.ContainsKey(e.Key) ? "OnTriggerStay" : "OnTriggerEnter", e.Value[0], e.Value[1]);
			}
			foreach (KeyValuePair<long, Collider[]> e in old)
			{
				if (!now.ContainsKey(e.Key))
				{
					Send("OnTriggerExit", e.Value[0], e.Value[1]);
				}
			}
		}

		// To both sides still alive, each told the other collider.
		static void Send(string message, Collider a, Collider b)
		{
			if (a)
			{
				a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
			}
			if (b)
			{
				b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal static void HostReset()
		{
			pairs.Clear();
		}
	}
}
