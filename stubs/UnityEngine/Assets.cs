// Stand-in for UnityEngine's assets and state-only components (Unity 3): Texture/Texture2D,
// TextAsset, Material, Renderer (Mesh/SkinnedMesh), Camera, Animation, AudioSource,
// Collider/BoxCollider and Physics.Raycast. Nothing is drawn or heard; they keep state only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }

	public class Texture2D : Texture { }

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		public Texture mainTexture { get; set; }
		public Material() { }
		public Material(Material source) { name = source.name; mainTexture = source.mainTexture; }

		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { }
	}

	public class Renderer : Component
	{
		Material[] m_Materials;
		// Each renderer owns its materials (Unity instantiates them on first access).
		public Material[] materials
		{
			get { if (m_Materials == null) m_Materials = new Material[] { new Material() }; return m_Materials; }
			set { m_Materials = value; }
		}
		public Material material { get { return materials[0]; } set { materials[0] = value; } }
		internal override void OnCloned()
		{
			if (m_Materials != null) m_Materials = Array.ConvertAll(m_Materials, m => m == null ? null : new Material(m));
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	// Camera.main / Camera.mainCamera: the first Camera on an active scene object.
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (GameObject g in Engine.LiveObjects())
					if (g.m_Active) { Camera c = g.GetComponent<Camera>(); if (c != null) return c; }
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
	}

	// A played clip stays playing for its length of simulated time: `length` (default 1 s), or the
	// entry of `clipLengths` at the clip's index in `clipNames` (prefab fields). Play() plays
	// clipNames[0] (or an unnamed clip). Stops when its object is inactive.
	public class Animation : Behaviour
	{
		public float length = 1f;
		public string[] clipNames;
		public float[] clipLengths;
		string m_Playing;
		double m_End;

		public bool Play() { return Play(clipNames != null && clipNames.Length > 0 ? clipNames[0] : ""); }
		public bool Play(string animation)
		{
			int i = clipNames == null ? -1 : Array.IndexOf(clipNames, animation);
			float len = i >= 0 && clipLengths != null && i < clipLengths.Length ? clipLengths[i] : length;
			m_Playing = animation;
			m_End = Engine.s_Time + len;
			return true;
		}
		public void Stop() { m_Playing = null; }
		public bool isPlaying { get { return m_Playing != null && m_GameObject.m_Active && Engine.s_Time < m_End - 1e-6; } }
	}

	// Keeps its volume; Play and Stop are accepted, nothing is heard.
	public class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1f;
		public bool ignoreListenerVolume { get; set; }

		public void Play() { }
		public void Stop() { }
	}

	public class Collider : Component { }

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
	}

	// Rays are tested against BoxColliders of active scene objects: an axis-aligned box
	// at transform.position + center of the given size (scale and rotation ignored); the layer
	// mask tests gameObject.layer; a box that holds the ray's origin is not hit (as in Unity).
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return false;
			float best = distance;
			bool found = false;
			foreach (GameObject g in Engine.LiveObjects())
			{
				if (!g.m_Active || (layerMask & (1 << g.layer)) == 0) continue;
				foreach (Component c in g.m_Components)
				{
					BoxCollider box = c as BoxCollider;
					if (box == null) continue;
					Vector3 mid = g.m_Transform.position + box.center, half = box.size * 0.5f;
					float t;
					if (Enter(origin, d, mid - half, mid + half, out t) && t <= best)
					{
						best = t; found = true;
						hitInfo = new RaycastHit { collider = box };
					}
				}
			}
			return found;
		}

		static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter)
		{
			float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (ds[i] == 0) { if (os[i] < mins[i] || os[i] > maxs[i]) { tEnter = 0; return false; } continue; }
				float a = (mins[i] - os[i]) / ds[i], b = (maxs[i] - os[i]) / ds[i];
				t0 = Math.Max(t0, Math.Min(a, b)); t1 = Math.Min(t1, Math.Max(a, b));
			}
			tEnter = t0;
			return t0 <= t1 && t0 > 0;
		}
	}
}
