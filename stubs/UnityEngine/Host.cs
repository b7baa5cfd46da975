// The host's part of the engine stand-in (not Unity API): scenes in build order, the frame step,
// touches, the PlayerPrefs file and a reset between tests. Only the example and the tests call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static int pendingScene = -1;
		internal static int frame;
		static bool loading;
		static HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();
		static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Registers a scene in build order; its builder creates the scene's objects
		public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

		public static void LoadFirstScene() { LoadScene(0, false); }

		public static void SetTouches(params Touch[] touches) { Input.touches = touches; }

		// The file PlayerPrefs are read from now and saved to; null keeps them in memory only
		public static string PlayerPrefsFile { get { return PlayerPrefs.file; } set { PlayerPrefs.Load(value); } }

		// One frame: Start for new behaviours, Update, coroutines, animations, trigger overlaps, then a pending scene load
		public static void Step(float deltaTime)
		{
			frame++;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			foreach (MonoBehaviour b in Live<MonoBehaviour>())
			{
				if (!b.started && b.enabled && b)
				{
					b.started = true;
					Send(b, "Start");
				}
			}
			foreach (MonoBehaviour b in Live<MonoBehaviour>())
			{
				if (b.started && b.enabled && b.gameObject.activeInHierarchy)
					Send(b, "Update");
			}
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (!co.owner || !co.owner.gameObject.activeInHierarchy)
					coroutines.Remove(co);
				else if (co.startFrame < frame && co.Ready() && !co.Advance())
					coroutines.Remove(co);
			}
			foreach (Animation a in Live<Animation>())
				a.Advance(Time.deltaTime);
			CheckTriggers();
			if (pendingScene >= 0)
			{
				int scene = pendingScene;
				pendingScene = -1;
				LoadScene(scene, true);
			}
		}

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				DestroyObject(go);
			scenes.Clear();
			coroutines.Clear();
			overlapping.Clear();
			pendingScene = -1;
			frame = 0;
			Time.timeScale = 1f;
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0;
			Application.loadedLevel = 0;
			AudioListener.pause = false;
			Input.touches = new Touch[0];
			PlayerPrefs.Load(null);
			// The generator is reseeded with a fixed seed, so each run draws the same numbers.
			// Unity's generator is not seeded the same on every run.
			Random.generator = new System.Random(1);
			Social.Active = null;
		}

		internal static T[] Live<T>() { return components.Where(c => !c.destroyed && c.gameObject.activeInHierarchy).OfType<T>().ToArray(); }

		static void LoadScene(int index, bool announce)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null && !go.keepOnLoad)
					DestroyObject(go);
			}
			Application.loadedLevel = index;
			loading = true;
			scenes[index].Value();
			loading = false;
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null)
					Wake(go);
			}
			if (announce)
			{
				foreach (MonoBehaviour b in Live<MonoBehaviour>())
					Send(b, "OnLevelWasLoaded", index);
			}
		}

		// Awake, once, for every behaviour that is now active in the hierarchy (deferred while a scene is built)
		internal static void Wake(GameObject go)
		{
			if (loading || !go.activeInHierarchy)
				return;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour && !c.awoken && !c.destroyed)
				{
					c.awoken = true;
					Send(c, "Awake");
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				Wake(child.gameObject);
		}

		static void CheckTriggers()
		{
			Collider[] colliders = Live<Collider>().Where(c => c.enabled).ToArray();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Length; i++)
			{
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					// A pair counts if either collider is a trigger and their boxes overlap. No
					// Rigidbody is required, unlike Unity. Only OnTriggerEnter is sent; Unity also
					// sends OnTriggerStay and OnTriggerExit.
					if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !Overlap(a, b))
						continue;
					now.Add((a, b));
					if (!overlapping.Contains((a, b)))
					{
						SendAll(a.gameObject, "OnTriggerEnter", b);
						SendAll(b.gameObject, "OnTriggerEnter", a);
					}
				}
			}
			overlapping = now;
		}

		static bool Overlap(Collider a, Collider b)
		{
			a.Bounds(out Vector3 aMin, out Vector3 aMax);
			b.Bounds(out Vector3 bMin, out Vector3 bMax);
			for (int i = 0; i < 3; i++)
			{
				if (aMax[i] <= bMin[i] || bMax[i] <= aMin[i])
					return false;
			}
			return true;
		}

		static void SendAll(GameObject go, string method, params object[] args)
		{
			foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
			{
				if (b)
					Send(b, method, args);
			}
		}

		// Calls the script's own message method, if it has one; a script's exception is thrown on to the host
		static void Send(Component target, string method, params object[] args)
		{
			Type type = target.GetType();
			if (!Methods.TryGetValue((type, method), out MethodInfo info))
			{
				// The search stops at MonoBehaviour, so methods declared on the engine base types
				// are never called as messages.
				for (Type t = type; info == null && t != typeof(MonoBehaviour); t = t.BaseType)
					info = t.GetMethods(Members).FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
				Methods[(type, method)] = info;
			}
			try
			{
				if (info != null)
					info.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Host).Assembly; }

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Members))
				{
					bool serialized = IsEngineType(t) ? !f.IsInitOnly : (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized;
					if (serialized)
						yield return f;
				}
			}
		}

		// Unity's serializer leaves a script's strings, arrays and lists empty, not null
		internal static void FillSerializedDefaults(Component c)
		{
			if (IsEngineType(c.GetType()))
				return;
			foreach (FieldInfo f in SerializedFields(c.GetType()))
			{
				if (f.GetValue(c) != null)
					continue;
				if (f.FieldType == typeof(string))
					f.SetValue(c, "");
				else if (f.FieldType.IsArray)
					f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					f.SetValue(c, Activator.CreateInstance(f.FieldType));
			}
		}

		// Clones the whole hierarchy; references inside it point at the cloned parts
		internal static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original is Component comp ? comp.gameObject : original as GameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasLoading = loading;
			loading = true;
			GameObject clone = CloneTree(source, null, map);
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
			{
				if (pair.Key is Component from && !(from is Transform))
				{
					foreach (FieldInfo f in SerializedFields(from.GetType()))
						f.SetValue(pair.Value, Remap(f.GetValue(from), map));
				}
			}
			clone.transform.localPosition = source.transform.position;
			clone.transform.localRotation = source.transform.rotation;
			loading = wasLoading;
			Wake(clone);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(parent == null ? source.name + "(Clone)" : source.name) { tag = source.tag, layer = source.layer, isStatic = source.isStatic };
			go.SetActive(source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			if (parent != null)
			{
				go.transform.parentTransform = parent;
				parent.children.Add(go.transform);
			}
			foreach (Component c in source.components.Where(c => !(c is Transform) && !c.destroyed))
				map[c] = go.AddComponent(c.GetType());
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o && map.TryGetValue(o, out Object mapped))
				return mapped;
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}

		// Destroys the object, its components and its children at once
		internal static void DestroyObject(GameObject go)
		{
			if (go.destroyed)
				return;
			foreach (Transform child in go.transform.children.ToArray())
				DestroyObject(child.gameObject);
			foreach (Component c in go.components)
				c.destroyed = true;
			components.RemoveAll(c => c.gameObject == (object)go);
			go.destroyed = true;
			objects.Remove(go);
			if (go.transform.parentTransform != null)
				go.transform.parentTransform.children.Remove(go.transform);
		}

		internal static void DestroyComponent(Component c)
		{
			c.destroyed = true;
			c.gameObject.components.Remove(c);
			components.Remove(c);
		}
	}
}
