// Stand-in for the Unity engine API (UnityEngine): colliders as boxes, raycasts and trigger entry, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		Collider hitCollider;
		Vector3 hitPoint;
		float hitDistance;

		internal RaycastHit(Collider collider, Vector3 point, float distance)
		{
			hitCollider = collider;
			hitPoint = point;
			hitDistance = distance;
		}

		public Collider collider { get { return hitCollider; } }
		public Vector3 point { get { return hitPoint; } }
		public float distance { get { return hitDistance; } }
		public Transform transform { get { return hitCollider != null ? hitCollider.transform : null; } }
	}

	public class Collider : Component
	{
		bool on = true;

		public bool enabled { get { return on; } set { on = value; } }
		public bool isTrigger { get; set; }

		// The collider's box in the object's local space.
		internal virtual bool LocalBox(out Bounds box) { box = new Bounds(); return false; }

		internal bool Live { get { return on && !destroyed && !go.asset && go.activeInHierarchy; } }

		public Bounds bounds
		{
			get
			{
				Bounds local;
				if (!LocalBox(out local)) return new Bounds(transform.position, Vector3.zero);
				Vector3 lo = local.min, hi = local.max;
				Bounds b = new Bounds(transform.TransformPoint(lo), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
				return b;
			}
		}

		// The ray is taken into local space, so the box is oriented and scaled with the transform.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Bounds local;
			if (!Live || !LocalBox(out local)) return false;
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Ray localRay = new Ray(o, transform.InverseTransformPoint(ray.origin + ray.direction) - o);
			float t;
			if (!local.IntersectRay(localRay, out t) || t < 0f) return false;
			Vector3 point = transform.TransformPoint(localRay.GetPoint(t));
			float distance = Vector3.Distance(ray.origin, point);
			if (distance > maxDistance) return false;
			hitInfo = new RaycastHit(this, point, distance);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool LocalBox(out Bounds box) { box = new Bounds(center, size); return true; }

		// Added at run time, it wraps the mesh of the object, as Unity does.
		internal override void Added()
		{
			Renderer r = go.GetComponent<Renderer>();
			if (r == null) return;
			center = r.localBounds.center;
			size = r.localBounds.size;
		}
	}

	public class MeshCollider : Collider
	{
		/// <summary>
		/// Uses the renderer's local box, not the mesh's triangles as Unity does, so rays and
		/// triggers meet the whole box; with no renderer it never hits.
		/// </summary>
		internal override bool LocalBox(out Bounds box)
		{
			Renderer r = go.GetComponent<Renderer>();
			box = r != null ? r.localBounds : new Bounds();
			return r != null;
		}
	}

	public sealed class Physics
	{
		static HashSet<long> touching = new HashSet<long>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			bool hit = false;
			foreach (Component c in Engine.components)
			{
				Collider col = c as Collider;
				RaycastHit h;
				if (col != null && col.Raycast(ray, out h, maxDistance) && (!hit || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					hit = true;
				}
			}
			return hit;
		}

		// Once a frame: pairs with a trigger whose world boxes start to overlap get OnTriggerEnter on both sides.
		internal static void CheckTriggers()
		{
			var colliders = new List<Collider>();
			bool anyTrigger = false;
			foreach (Component c in Engine.components)
			{
				Collider col = c as Collider;
				Bounds unused;
				if (col == null || !col.Live || !col.LocalBox(out unused)) continue;
				colliders.Add(col);
				anyTrigger |= col.isTrigger;
			}
			if (!anyTrigger) colliders.Clear();
			var boxes = colliders.ConvertAll(col => col.bounds);
			var now = new HashSet<long>();
			var entered = new List<Collider>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					// Unlike Unity, no Rigidbody is needed on either side, and only OnTriggerEnter
					// is sent: there is no OnTriggerStay or OnTriggerExit.
					if (!(a.isTrigger || b.isTrigger) || a.go == b.go || !boxes[i].Intersects(boxes[j])) continue;
					long key = ((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID();
					now.Add(key);
					if (!touching.Contains(key)) { entered.Add(a); entered.Add(b); }
				}
			touching = now;
			for (int i = 0; i < entered.Count; i += 2)
			{
				Engine.SendToAll(entered[i].go, "OnTriggerEnter", entered[i + 1]);
				Engine.SendToAll(entered[i + 1].go, "OnTriggerEnter", entered[i]);
			}
		}
	}
}
