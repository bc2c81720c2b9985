// Stand-in for UnityEngine.Texture, Texture2D, TextureFormat, Sprite, Mesh, CombineInstance, BoneWeight (Unity 5.x), headless: textures keep their pixels (EncodeToPNG writes real PNG via BigGustave), meshes keep their arrays.
using System;
using System.Collections.Generic;
using BigGustave;

namespace UnityEngine
{
	/// <summary>
	/// Headless imitation of Unity's texture, sprite and mesh types. Texture2D keeps its pixels in
	/// memory, rounded to 8-bit channels, and after Apply makes it unreadable every pixel read,
	/// write, pack or PNG encode throws. Mesh keeps copies of its arrays and merges instances in
	/// CombineMeshes.
	/// </summary>
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public int width => m_Width;
		public int height => m_Height;
	}

	// pixels are stored row by row from the bottom-left corner, as Unity's GetPixels gives them
	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		bool m_Readable = true;
		public TextureFormat format { get; }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			name = ""; this.format = format; Reshape(width, height);
		}
		public static Texture2D whiteTexture { get; } = White();
		static Texture2D White() { var t = new Texture2D(4, 4) { name = "UnityWhite" }; var px = new Color[16]; for (int i = 0; i < px.Length; i++) px[i] = Color.white; t.SetPixels(px); return t; }
		void Reshape(int w, int h) { m_Width = Math.Max(1, w); m_Height = Math.Max(1, h); m_Pixels = new Color[m_Width * m_Height]; }
		void CheckReadable() { if (!m_Readable) throw new InvalidOperationException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts."); }
		// 8-bit channels, as the formats store them
		Color Store(Color c)
		{
			float Q(float v) => Mathf.Round(Mathf.Clamp01(v) * 255f) / 255f;
			return new Color(Q(c.r), Q(c.g), Q(c.b), format == TextureFormat.RGB24 ? 1f : Q(c.a));
		}
		static int Wrap(int v, int n) => ((v % n) + n) % n;
		public Color GetPixel(int x, int y) { CheckReadable(); return m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)]; }
		public Color[] GetPixels() { CheckReadable(); return (Color[])m_Pixels.Clone(); }
		public void SetPixels(Color[] colors) => SetPixels(0, 0, m_Width, m_Height, colors);
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			CheckReadable();
			if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the array");
			if (x < 0 || y < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height) throw new ArgumentException("Texture2D.SetPixels: block outside the texture");
			for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) m_Pixels[(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i]);
		}
		// uploading to the GPU is rendering; what remains is that a texture can stop being readable
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { if (makeNoLongerReadable) m_Readable = false; }

		// shelf packing (tallest first) into the smallest power-of-two square that fits, up to maximumAtlasSize; textures are scaled down when they do not fit
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize = 2048, bool makeNoLongerReadable = false)
		{
			CheckReadable();
			int n = textures.Length; var rects = new Rect[n];
			var order = new int[n]; for (int i = 0; i < n; i++) order[i] = i;
			Array.Sort(order, (a, b) => textures[b].height != textures[a].height ? textures[b].height.CompareTo(textures[a].height) : a.CompareTo(b));
			int[] px = new int[n], py = new int[n], pw = new int[n], ph = new int[n];
			for (float scale = 1f; ; scale *= 0.5f)
			{
				for (int i = 0; i < n; i++) { pw[i] = Math.Max(1, (int)(textures[i].width * scale)); ph[i] = Math.Max(1, (int)(textures[i].height * scale)); }
				for (int size = 1; ; size = Math.Min(size * 2, maximumAtlasSize))
				{
					if (Shelf(order, pw, ph, px, py, padding, size))
					{
						Reshape(size, size);
						for (int i = 0; i < n; i++)
						{
							var t = textures[i]; t.CheckReadable();
							for (int y = 0; y < ph[i]; y++) for (int x = 0; x < pw[i]; x++)
								m_Pixels[(py[i] + y) * size + px[i] + x] = Store(t.m_Pixels[(y * t.m_Height / ph[i]) * t.m_Width + x * t.m_Width / pw[i]]);
							rects[i] = new Rect((float)px[i] / size, (float)py[i] / size, (float)pw[i] / size, (float)ph[i] / size);
						}
						Apply(true, makeNoLongerReadable);
						return rects;
					}
					if (size >= maximumAtlasSize) break;
				}
				if (scale < 1e-4f) return null;
			}
		}
		static bool Shelf(int[] order, int[] w, int[] h, int[] x, int[] y, int pad, int size)
		{
			int cx = 0, cy = 0, rowH = 0;
			foreach (int i in order)
			{
				if (cx > 0 && cx + w[i] > size) { cx = 0; cy += rowH + pad; rowH = 0; }
				if (cx + w[i] > size || cy + h[i] > size) return false;
				x[i] = cx; y[i] = cy; cx += w[i] + pad; rowH = Math.Max(rowH, h[i]);
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			CheckReadable();
			bool alpha = format != TextureFormat.RGB24;
			var png = PngBuilder.Create(m_Width, m_Height, alpha);
			byte B(float v) => (byte)Mathf.Round(Mathf.Clamp01(v) * 255f);
			for (int y = 0; y < m_Height; y++) for (int x = 0; x < m_Width; x++)
			{
				Color c = m_Pixels[y * m_Width + x];
				png.SetPixel(new Pixel(B(c.r), B(c.g), B(c.b), alpha ? B(c.a) : (byte)255, false), x, m_Height - 1 - y);
			}
			return png.Save(new PngBuilder.SaveOptions());
		}
	}

	public class Sprite : Object
	{
		/// <summary>
		/// Unity's Sprite.Create keeps the texture, rect, pivot and pixels-per-unit on the sprite
		/// it returns; this stub ignores all of its arguments and returns a sprite with only an
		/// empty name.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
			new Sprite { name = "" };
	}

	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	// array getters hand out copies, as Unity's do
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		BoneWeight[] m_BoneWeights = new BoneWeight[0];
		Matrix4x4[] m_Bindposes = new Matrix4x4[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
		static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
		public Mesh() { name = ""; }
		public Vector3[] vertices { get => Copy(m_Vertices); set => m_Vertices = Copy(value); }
		public Vector2[] uv { get => Copy(m_UV); set => m_UV = Copy(value); }
		public BoneWeight[] boneWeights { get => Copy(m_BoneWeights); set => m_BoneWeights = Copy(value); }
		public Matrix4x4[] bindposes { get => Copy(m_Bindposes); set => m_Bindposes = Copy(value); }
		public int vertexCount => m_Vertices.Length;
		public Bounds bounds { get; set; }
		public int subMeshCount
		{
			get => m_SubMeshes.Count;
			set { while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]); if (value >= 0 && value < m_SubMeshes.Count) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value); }
		}
		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = default(Bounds); return; }
			var b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (var v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}

		// vertex arrays of every instance are appended (moved by its matrix when useMatrices), its submesh's triangles get the index offset
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			var v = new List<Vector3>(); var nrm = new List<Vector3>(); var uv = new List<Vector2>(); var bw = new List<BoneWeight>(); var subs = new List<int[]>();
			bool hasN = false, hasUV = false, hasBW = false;
			foreach (var ci in combine) if (ci.mesh != null) { int c = ci.mesh.vertexCount; hasN |= ci.mesh.m_Normals.Length == c && c > 0; hasUV |= ci.mesh.m_UV.Length == c && c > 0; hasBW |= ci.mesh.m_BoneWeights.Length == c && c > 0; }
			foreach (var ci in combine)
			{
				var m = ci.mesh; if (m == null) continue;
				int off = v.Count, c = m.vertexCount;
				Matrix4x4 nm = ci.transform.inverse.transpose;
				for (int i = 0; i < c; i++)
				{
					v.Add(useMatrices ? ci.transform.MultiplyPoint(m.m_Vertices[i]) : m.m_Vertices[i]);
					if (hasN) { Vector3 n = m.m_Normals.Length == c ? m.m_Normals[i] : Vector3.zero; nrm.Add(useMatrices ? nm.MultiplyVector(n).normalized : n); }
					if (hasUV) uv.Add(m.m_UV.Length == c ? m.m_UV[i] : Vector2.zero);
					if (hasBW) bw.Add(m.m_BoneWeights.Length == c ? m.m_BoneWeights[i] : default(BoneWeight));
				}
				int[] src = ci.subMeshIndex >= 0 && ci.subMeshIndex < m.m_SubMeshes.Count ? m.m_SubMeshes[ci.subMeshIndex] : new int[0];
				var t = new int[src.Length]; for (int i = 0; i < t.Length; i++) t[i] = src[i] + off;
				subs.Add(t);
			}
			m_Vertices = v.ToArray(); m_Normals = nrm.ToArray(); m_UV = uv.ToArray(); m_BoneWeights = bw.ToArray(); m_Bindposes = new Matrix4x4[0];
			if (mergeSubMeshes) { var all = new List<int>(); foreach (var s in subs) all.AddRange(s); m_SubMeshes = new List<int[]> { all.ToArray() }; }
			else m_SubMeshes = subs.Count > 0 ? subs : new List<int[]> { new int[0] };
			RecalculateBounds();
		}
	}
}
