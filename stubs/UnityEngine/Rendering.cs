// Stand-in for the Unity engine: renderers, materials, animation, particles, camera and GUI elements keep state and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = { new Material(Shader.Find("Standard")) };
		[System.NonSerialized] Material[] instances;

		// like the engine: the first read gives this renderer its own copies of the shared materials
		public Material[] materials
		{
			get
			{
				if (instances == null)
				{
					instances = System.Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m));
				}
				return instances;
			}
			set { sharedMaterials = instances = value; }
		}

		public Bounds bounds
		{
			get
			{
				// Bounds here are a unit box at the transform's position, sized by the absolute
				// lossy scale, ignoring the mesh and rotation; the engine bounds the rendered mesh
				// in world space.
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class Shader : Object
	{
		/// <summary>
		/// Any name yields a new shader here, whereas the engine's Shader.Find gives null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = new Color(1, 1, 1, 1);

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }

		public void CopyPropertiesFromMaterial(Material mat) { color = mat.color; }
	}

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
	}

	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly HashSet<string> triggers = new HashSet<string>();

		// a newer trigger stands for the state the controller moved to: the older ones count as used up
		public void SetTrigger(string name) { triggers.Clear(); triggers.Add(name); }
		public void SetBool(string name, bool value) { values[name] = value; }
		public void SetInteger(string name, int value) { values[name] = value; }
		public bool GetBool(string name) { return triggers.Contains(name) || values.TryGetValue(name, out object v) && v is bool b && b; }
		public int GetInteger(string name) { return values.TryGetValue(name, out object v) && v is int i ? i : 0; }
	}

	public class AnimationState
	{
		public float speed = 1.0f;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		[field: System.NonSerialized] public string HostLastCrossFade { get; private set; }

		public AnimationState this[string name]
		{
			// An unknown name creates a state here, whereas the engine's indexer gives null.
			get
			{
				if (!states.TryGetValue(name, out AnimationState s))
				{
					states[name] = s = new AnimationState();
				}
				return s;
			}
		}

		public void CrossFade(string animation, float fadeLength = 0.3f) { HostLastCrossFade = animation; }
	}

	public class ParticleSystem : Component
	{
		public float duration = 5.0f;

		public MainModule main { get { return new MainModule(this); } }

		public struct MainModule
		{
			readonly ParticleSystem system;
			internal MainModule(ParticleSystem system) { this.system = system; }
			public float duration { get { return system.duration; } set { system.duration = value; } }
		}
	}

	public class Camera : Behaviour
	{
		public Matrix4x4 projectionMatrix = Matrix4x4.identity;
	}

	public class Canvas : Behaviour { }

	public class GUIText : Behaviour
	{
		public string text = "";
		public Color color = new Color(1, 1, 1, 1);
	}

	public class GUIStyle
	{
		public string name;
	}

	public class GUISkin : Object
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		public GUIStyle GetStyle(string styleName)
		{
			if (!styles.TryGetValue(styleName, out GUIStyle s))
			{
				styles[styleName] = s = new GUIStyle { name = styleName };
			}
			return s;
		}
	}
}
