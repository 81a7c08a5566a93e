// Stand-in for UnityEngine.Component (the Unity engine is not on these machines): a part attached to a
// game object, with the lookups and Unity 4 shortcuts the scripts use.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectField;

		public GameObject gameObject
		{
			get { return gameObjectField; }
		}

		public Transform transform
		{
			get { return gameObjectField.transform; }
		}

		public override string name
		{
			get { return gameObjectField.name; }
			set { gameObjectField.name = value; }
		}

		public string tag
		{
			get { return gameObjectField.tag; }
			set { gameObjectField.tag = value; }
		}

		public Component GetComponent(System.Type type)
		{
			return gameObjectField.GetComponent(type);
		}

		public T GetComponent<T>()
		{
			return gameObjectField.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return gameObjectField.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return gameObjectField.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return gameObjectField.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObjectField.SendMessage(methodName, value, options);
		}

		// Unity 4's shortcuts to the first component of a kind.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return gameObjectField.collider; } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public AudioSource audio { get { return gameObjectField.audio; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}
}
