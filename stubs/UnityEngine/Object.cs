// Stand-in for Unity's scene objects (Object, GameObject, Component, Transform and the components the game
// uses): plain objects in memory, no rendering, physics, audio or assets. A world position is the parents'
// local positions added up.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		
		internal bool destroyed;
		
		static List<Object> destroyQueue = new List<Object>();
		
		/// <summary>
		/// Copies a GameObject with its children and components, field values kept. The copy's
		/// MonoBehaviours are awakened.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject copy = Copy((GameObject)original, null);
			foreach (MonoBehaviour b in copy.GetComponentsInChildren<MonoBehaviour>())
			{
				PlayerLoop.Call(b, "Awake");
			}
			return copy;
		}
		
		static GameObject Copy(GameObject original, Transform parent)
		{
			GameObject copy = (GameObject)original.MemberwiseClone();
			copy.components = new List<Component>();
			GameObject.all.Add(copy);
			
			foreach (Component c in original.components)
			{
				Component cc = (Component)c.MemberwiseClone();
				cc.gameObject = copy;
				copy.components.Add(cc);
				
				if (cc is MonoBehaviour)
				{
					((MonoBehaviour)cc).started = false;
				}
			}
			
			copy.transform = copy.GetComponent<Transform>();
			copy.transform.children = new List<Transform>();
			copy.transform.parentTransform = null;
			copy.transform.parent = parent;
			
			foreach (Transform child in original.transform.children)
			{
				Copy(child.gameObject, copy.transform);
			}
			return copy;
		}
		
		/// <summary>
		/// Removes a GameObject, with its children and components, or one component, at the end of
		/// the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			destroyQueue.Add(obj);
		}
		
		internal static void DestroyQueued()
		{
			List<Object> queued = new List<Object>(destroyQueue);
			destroyQueue.Clear();
			foreach (Object obj in queued)
			{
				DestroyNow(obj);
			}
		}
		
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
				{
					DestroyNow(child.gameObject);
				}
				go.transform.parent = null;
				foreach (Component c in go.components.ToArray())
				{
					DestroyNow(c);
				}
				GameObject.all.Remove(go);
			}
			else
			{
				Component c = (Component)obj;
				if (c is MonoBehaviour)
				{
					PlayerLoop.Call((MonoBehaviour)c, "OnDestroy");
				}
				c.gameObject.components.Remove(c);
			}
			obj.destroyed = true;
		}
		
		// A destroyed object compares equal to null and converts to false.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return (object)a == (object)b;
		}
		
		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}
		
		public static implicit operator bool(Object obj)
		{
			return obj != null;
		}
		
		public override bool Equals(object other)
		{
			return this == other as Object;
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
	
	public class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		
		internal List<Component> components = new List<Component>();
		
		public Transform transform;
		public int layer;
		public bool activeSelf = true;
		
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			all.Add(this);
			transform = AddComponent<Transform>();
			foreach (Type type in components)
			{
				Add((Component)Activator.CreateInstance(type));
			}
		}
		
		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		
		public void SetActive(bool value)
		{
			activeSelf = value;
		}
		
		/// <summary>
		/// Adds a component; a MonoBehaviour is awakened at once.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			return (T)Add(new T());
		}
		
		Component Add(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour)
			{
				PlayerLoop.Call((MonoBehaviour)c, "Awake");
			}
			return c;
		}
		
		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
			{
				if (c is T)
					return (T)c;
			}
			return null;
		}
		
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : null;
		}
		
		/// <summary>
		/// The components of type T on this object and all below it, this object's first.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (c is T)
					found.Add((T)c);
			}
			foreach (Transform child in transform.children)
			{
				found.AddRange(child.gameObject.GetComponentsInChildren<T>());
			}
			return found.ToArray();
		}
	}
	
	public class Component : Object
	{
		public GameObject gameObject;
		
		public Transform transform
		{
			get { return gameObject.transform; }
		}
		
		public Renderer renderer
		{
			get { return gameObject.GetComponent<Renderer>(); }
		}
	}
	
	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 localScale = Vector3.one;
		
		/// <summary>
		/// Setting it moves this transform from its old parent's children to the new one's; the
		/// local position is kept.
		/// </summary>
		public Transform parent
		{
			get { return parentTransform; }
			set {
				if ((object)parentTransform != null)
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if ((object)value != null)
				{
					value.children.Add(this);
				}
			}
		}
		
		public int childCount
		{
			get { return children.Count; }
		}
		
		public Transform GetChild(int index)
		{
			return children[index];
		}
		
		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}
		
		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}
		
		public void Translate(Vector3 translation)
		{
			localPosition = localPosition + translation;
		}
	}
	
	public class MonoBehaviour : Component
	{
		internal bool started;
		
		public static void print(object message)
		{
			Console.WriteLine(message);
		}
		
		/// <summary>
		/// Runs the routine to its first yield now; the player loop steps it once a frame after that.
		/// </summary>
		public void StartCoroutine(System.Collections.IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				PlayerLoop.coroutines.Add(new KeyValuePair<MonoBehaviour, System.Collections.IEnumerator>(this, routine));
			}
		}
	}
	
	public class Material
	{
		public Color color;
	}
	
	public class Renderer : Component
	{
		public Material material = new Material();
	}
	
	public class MeshRenderer : Renderer
	{
	}
	
	public class TextMesh : Component
	{
		public string text;
	}
	
	public class ParticleSystem : Component
	{
		// Nothing is drawn here, so there are no particles to emit.
		public void Play()
		{
		}
	}
	
	public class Camera : Component
	{
		/// <summary>
		/// The first camera in the scene.
		/// </summary>
		public static Camera main
		{
			get {
				foreach (GameObject go in GameObject.all)
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null)
						return c;
				}
				return null;
			}
		}
	}
	
	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max)
		{
		}
	}
}
