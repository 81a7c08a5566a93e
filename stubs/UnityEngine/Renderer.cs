// Stand-in for UnityEngine.Renderer and its kinds (the Unity engine is not on these machines): nothing
// is drawn; they hold the material, the enabled flag, the sorting layer and what the scripts set.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public Material sharedMaterial;
		Material instance;

		// As in Unity, the first read gives the renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (sharedMaterial != null && sharedMaterial != instance)
				{
					instance = sharedMaterial = new Material(sharedMaterial);
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public float startWidth = 1f;
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name + " (Instance)";
			color = source.color;
			shader = source.shader;
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}

		public static void WarmupAllShaders()
		{
		}
	}
}
