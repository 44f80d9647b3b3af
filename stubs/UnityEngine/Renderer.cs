// Stand-in for the Unity engine API (UnityEngine): renderers keeping materials and bounds, drawing nothing, not Unity's code.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
	public class Renderer : Component
	{
		// Replaced, never changed in place, so a copied component never shares slots with its original.
		Material[] mats = new Material[0];

		public bool enabled { get; set; } = true;
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;
		public bool useLightProbes { get; set; } = true;
		// Mesh bounds in local space; by default those of Unity's Plane primitive.
		public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, new Vector3(10f, 0f, 10f));

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set
			{
				Material[] m = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1];
				m[0] = value;
				mats = m;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])mats.Clone(); }
			set { mats = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// The first access makes this renderer's own copy "X (Instance)" of each shared material, as Unity does.
		public Material material
		{
			get { return mats.Length > 0 ? materials[0] : null; }
			set { sharedMaterial = Own(value); }
		}

		public Material[] materials
		{
			get
			{
				Material[] m = (Material[])mats.Clone();
				bool changed = false;
				for (int i = 0; i < m.Length; i++)
				{
					if (m[i] == null || m[i].owner == this) continue;
					m[i] = Own(new Material(m[i]) { name = m[i].name + " (Instance)" });
					changed = true;
				}
				if (changed) mats = m;
				return (Material[])m.Clone();
			}
			set
			{
				sharedMaterials = value;
				foreach (Material m in mats) Own(m);
			}
		}

		Material Own(Material m)
		{
			if (m != null && m.owner == null) m.owner = this;
			return m;
		}

		// World-space box around localBounds through the transform.
		public Bounds bounds
		{
			get
			{
				Vector3 lo = localBounds.min, hi = localBounds.max;
				Bounds b = new Bounds(transform.TransformPoint(lo), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}
}
