// Stand-in for UnityEngine renderers (Renderer, MeshRenderer, SpriteRenderer, LineRenderer, TrailRenderer, SkinnedMeshRenderer), LODGroup, Light, ParticleSystem, Material, Shader, Gizmos, Camera and UnityEngine.Rendering.LightProbeUsage (Unity 5.x), headless: no drawing, they hold their values; Camera is a real pinhole projection.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum LightProbeUsage { Off = 0, BlendProbes = 1 }
}

namespace UnityEngine
{
	public static partial class Engine
	{
		static partial void GraphicsReset() { Shader.Forget(); }
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material m_Material;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get => m_Material; set => m_Material = value; }
		// reading material gives this renderer its own copy of the shared material (once), as Unity does
		public Material material
		{
			get
			{
				var m = m_Material;
				if (m == null || m.instanceOwner == this) return m;
				m_Material = new Material(m) { name = m.name + " (Instance)" }; m_Material.instanceOwner = this;
				return m_Material;
			}
			set => m_Material = value;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
	}

	public class TrailRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[2];
		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			m_Positions[index] = position;
		}
		public Vector3 GetPosition(int index) => index >= 0 && index < m_Positions.Length ? m_Positions[index] : Vector3.zero;
		// fills at most positionCount entries; the count itself is set by positionCount
		public void SetPositions(Vector3[] positions) { if (positions != null) Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length)); }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class SkinnedMeshRenderer : Renderer
	{
		Transform[] m_Bones = new Transform[0];
		public Transform[] bones { get => (Transform[])m_Bones.Clone(); set => m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
		public Mesh sharedMesh { get; set; }
	}

	public struct LOD
	{
		public float screenRelativeTransitionHeight, fadeTransitionWidth;
		public Renderer[] renderers;
		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers) { this.screenRelativeTransitionHeight = screenRelativeTransitionHeight; this.renderers = renderers; fadeTransitionWidth = 0f; }
	}

	public class LODGroup : Component
	{
		bool m_Enabled = true;
		// kept as plain arrays so that Instantiate points the copy's LODs at the copy's renderers
		float[] m_Heights = new float[0], m_Fades = new float[0];
		Renderer[][] m_Renderers = new Renderer[0][];
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public LOD[] GetLODs()
		{
			var r = new LOD[m_Heights.Length];
			for (int i = 0; i < r.Length; i++) r[i] = new LOD(m_Heights[i], (Renderer[])m_Renderers[i].Clone()) { fadeTransitionWidth = m_Fades[i] };
			return r;
		}
		public void SetLODs(LOD[] lods)
		{
			int n = lods == null ? 0 : lods.Length; m_Heights = new float[n]; m_Fades = new float[n]; m_Renderers = new Renderer[n][];
			for (int i = 0; i < n; i++) { m_Heights[i] = lods[i].screenRelativeTransitionHeight; m_Fades[i] = lods[i].fadeTransitionWidth; m_Renderers[i] = lods[i].renderers == null ? new Renderer[0] : (Renderer[])lods[i].renderers.Clone(); }
		}
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	// Unity's particle defaults; time runs while it plays, a non-looping system ends after duration + startLifetime
	public class ParticleSystem : Component
	{
		bool m_Playing;
		float m_Time;
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float startRotation { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying => m_Playing;
		IEnumerable<ParticleSystem> Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		public void Play() => Play(true);
		public void Play(bool withChildren) { foreach (var p in Tree(withChildren)) { if (!p.m_Playing) p.m_Time = 0f; p.m_Playing = true; } }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) { foreach (var p in Tree(withChildren)) p.m_Playing = false; }
		void OnEnable() { if (playOnAwake) Play(false); }
		void OnDisable() { m_Playing = false; }
		void Update()
		{
			if (!isPlaying) return;
			m_Time += Time.deltaTime;
			if (!loop && m_Time >= duration + startLifetime) m_Playing = false;
		}
	}

	public class Material : Object
	{
		static readonly int ColorId = Shader.PropertyToID("_Color"), MainTexId = Shader.PropertyToID("_MainTex");
		Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
		Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();
		Dictionary<int, Vector2> m_Offsets = new Dictionary<int, Vector2>();
		internal Renderer instanceOwner;
		/// <summary>
		/// Only _Color is seeded, to white, whereas Unity takes each property's starting value from
		/// the shader, so any other property reads as default until it is set.
		/// </summary>
		public Material(Shader shader) { this.shader = shader; name = ""; m_Colors[ColorId] = Color.white; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name;
			m_Colors = new Dictionary<int, Color>(source.m_Colors);
			m_Textures = new Dictionary<int, Texture>(source.m_Textures); m_Offsets = new Dictionary<int, Vector2>(source.m_Offsets);
		}
		public Shader shader { get; set; }
		public Texture mainTexture { get => GetTexture(MainTexId); set => SetTexture(MainTexId, value); }
		public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
		public Color GetColor(int nameID) => m_Colors.TryGetValue(nameID, out var c) ? c : default(Color);
		public void SetColor(string name, Color color) => SetColor(Shader.PropertyToID(name), color);
		public void SetColor(int nameID, Color color) => m_Colors[nameID] = color;
		public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
		public Texture GetTexture(int nameID) => m_Textures.TryGetValue(nameID, out var t) ? t : null;
		public void SetTexture(int nameID, Texture texture) => m_Textures[nameID] = texture;
		public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
		public Vector2 GetTextureOffset(int nameID) => m_Offsets.TryGetValue(nameID, out var o) ? o : Vector2.zero;
		public void SetTextureOffset(string name, Vector2 offset) => SetTextureOffset(Shader.PropertyToID(name), offset);
		public void SetTextureOffset(int nameID, Vector2 offset) => m_Offsets[nameID] = offset;
	}

	// every shader name is "built in": Find gives one Shader object per name
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		internal static void Forget() { lock (found) found.Clear(); }
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			lock (found) { if (!found.TryGetValue(name, out var s) || s == null) found[name] = s = new Shader { name = name }; return s; }
		}
		public static int PropertyToID(string name) => Animator.Crc(name);
	}

	// gizmos are drawn only by the editor's scene view
	public static class Gizmos
	{
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// A value of zero or below means no fixed aspect, so aspect follows the screen ratio;
		/// setting such a value is the only way back, since this stub has no ResetAspect as Unity's
		/// Camera does.
		/// </summary>
		float m_Aspect = -1f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		/// <summary>
		/// The pixel size is always the whole screen here, because the stub has no viewport rect;
		/// Unity scales it by the camera's rect.
		/// </summary>
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect { get => m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; set => m_Aspect = value; }
		public static Camera main
		{
			get { foreach (var c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c; return null; }
		}
		// camera space: x right, y up, z along the view (scale of the transform is ignored, as Unity does)
		float HalfHeight(float z) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
		Vector3 WorldToViewport(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(v.z);
			return new Vector3(0.5f + 0.5f * v.x / (h * aspect), 0.5f + 0.5f * v.y / h, v.z);
		}
		Vector3 ViewportToWorld(Vector3 vp)
		{
			float h = HalfHeight(vp.z);
			return transform.position + transform.rotation * new Vector3((vp.x * 2f - 1f) * h * aspect, (vp.y * 2f - 1f) * h, vp.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { var v = WorldToViewport(position); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorld(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 a = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), b = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(a, b - a);
		}
	}
}
