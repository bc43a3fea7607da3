// Stand-in for Unity's rendering types (UnityEngine): cameras, renderers, materials, textures; plain state, nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (Object o in UnityHost.AllOfType(typeof(Camera), false))
					if (((Camera)o).CompareTag("MainCamera")) return (Camera)o;
				return null;
			}
		}

		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;
		public float depth;
		public float nearClipPlane = 0.3f;
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0, 0, 1, 1);
		/// <summary>
		/// Setting aspect is ignored here, so it always follows the screen size; Unity keeps a set
		/// ratio until ResetAspect.
		/// </summary>
		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } set { } }
		/// <summary>
		/// This is the full screen size whatever rect or targetTexture hold, unlike Unity, where it
		/// is the pixel size of the camera's viewport.
		/// </summary>
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		// Orthographic projection around the camera: enough for the code's screen/world conversions.
		float HalfHeight(float z) { return orthographic ? orthographicSize : Math.Max(z, nearClipPlane) * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z), w = h * aspect;
			return transform.TransformPoint(new Vector3((v.x * 2f - 1f) * w, (v.y * 2f - 1f) * h, v.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p);
			float h = HalfHeight(l.z), w = h * aspect;
			return new Vector3(w == 0 ? 0.5f : (l.x / w + 1f) * 0.5f, h == 0 ? 0.5f : (l.y / h + 1f) * 0.5f, l.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Math.Max(1, pixelWidth), p.y / Math.Max(1, pixelHeight), p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
		public Ray ViewportPointToRay(Vector3 p)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}
	}

	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		public bool receiveShadows { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public bool useLightProbes { get; set; }
		public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { m_Materials = new[] { value }; } }
		public Material[] sharedMaterials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
		public Material material
		{
			// This returns the shared material itself, so a change reaches every renderer that
			// uses it; Unity's getter first makes a copy for this renderer.
			get { if (m_Materials.Length == 0) m_Materials = new[] { new Material((Shader)null) }; return m_Materials[0]; }
			set { sharedMaterial = value; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
		public bool updateWhenOffscreen;
	}
	public class ParticleSystemRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }
	public class MeshFilter : Component
	{
	}

	public class Shader : Object
	{
		/// <summary>
		/// This always gives a new shader of that name, while Unity returns null when no shader has
		/// that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? string.Empty; }
		public Material(Material source) { shader = source.shader; name = source.name; renderQueue = source.renderQueue; m_Props = new Dictionary<string, object>(source.m_Props); }
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public bool HasProperty(string propertyName) { return m_Props.ContainsKey(propertyName) || propertyName == "_Color" || propertyName == "_MainTex"; }
		public Color GetColor(string propertyName) { return m_Props.TryGetValue(propertyName, out object v) ? (Color)v : Color.white; }
		public void SetColor(string propertyName, Color color) { m_Props[propertyName] = color; }
		public Texture GetTexture(string propertyName) { return m_Props.TryGetValue(propertyName, out object v) ? (Texture)v : null; }
		public void SetTexture(string propertyName, Texture value) { m_Props[propertyName] = value; }
		public bool SetPass(int pass) { return true; }
	}


	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public byte[] EncodeToPNG() { return new byte[0]; }
	}
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public void Release() { }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
