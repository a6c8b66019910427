// Stand-in for UnityEngine's assets and state-only components (Unity 3): Texture/Texture2D,
// TextAsset, AudioClip, Material, Renderer (Mesh/SkinnedMesh), Camera, Animation, AudioSource,
// Collider/BoxCollider and Physics.Raycast. Nothing is drawn or heard; they keep state only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Matrix4x4> m_Matrices = new Dictionary<string, Matrix4x4>();
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
		public Material() { }
		public Material(Material source) { name = source.name; mainTexture = source.mainTexture; color = source.color; }

		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { m_Matrices[propertyName] = matrix; }
		public Matrix4x4 GetMatrix(string propertyName) { Matrix4x4 m; return m_Matrices.TryGetValue(propertyName, out m) ? m : Matrix4x4.identity; }
	}

	public class Renderer : Component
	{
		Material[] m_Materials;
		public bool enabled { get; set; } = true;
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

	// Camera.main / Camera.mainCamera: the first enabled Camera on an active scene object.
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (GameObject g in Engine.LiveObjects())
					if (g.m_Active) { Camera c = g.GetComponent<Camera>(); if (c != null && c.enabled) return c; }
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
		public void Stop(string animation) { if (m_Playing == animation) m_Playing = null; }
		public bool isPlaying { get { return m_Playing != null && m_GameObject.m_Active && Engine.s_Time < m_End - 1e-6; } }
		public bool IsPlaying(string animation) { return isPlaying && m_Playing == animation; }
	}

	// Plays for clip.length (1 s without a clip) of simulated time, or until Stop when looping.
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool ignoreListenerVolume { get; set; }
		bool m_Playing;
		double m_End;

		public void Play() { m_Playing = true; m_End = Engine.s_Time + ((object)clip != null ? clip.length : 1f); }
		public void Stop() { m_Playing = false; }
		public bool isPlaying { get { return m_Playing && m_GameObject.m_Active && (loop || Engine.s_Time < m_End - 1e-6); } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return (object)collider == null ? null : collider.transform; } }
	}

	// Rays are tested against enabled BoxColliders of active scene objects: an axis-aligned box
	// at transform.position + center of the given size (scale and rotation ignored); the layer
	// mask tests gameObject.layer; a box that holds the ray's origin is not hit (as in Unity).
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, distance, layerMask);
		}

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
					if (box == null || !box.enabled) continue;
					Vector3 mid = g.m_Transform.position + box.center, half = box.size * 0.5f;
					float t;
					if (Enter(origin, d, mid - half, mid + half, out t) && t <= best)
					{
						best = t; found = true;
						hitInfo = new RaycastHit { collider = box, point = origin + d * t, distance = t };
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
