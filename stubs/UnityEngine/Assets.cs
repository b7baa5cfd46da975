// Stand-in for Unity's rendering, sound and animation holders: they keep their state, nothing is drawn or heard
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here. Unity's Shader.Find gives null for a name it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture2D : Object
	{
		/// <summary>
		/// Width and height are ignored and not kept, unlike Unity, where the texture keeps its
		/// size.
		/// </summary>
		public Texture2D(int width, int height) { }
	}

	// Named properties, readable back
	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material(Shader shader) { name = shader.name; }
		public Material(Material source)
		{
			name = source.name;
			properties = new Dictionary<string, object>(source.properties);
		}

		T Get<T>(string key) { return properties.TryGetValue(key, out object v) ? (T)v : default(T); }
		public void SetFloat(string key, float value) { properties[key] = value; }
		public float GetFloat(string key) { return Get<float>(key); }
		public void SetColor(string key, Color value) { properties[key] = value; }
		public Color GetColor(string key) { return Get<Color>(key); }
		public void SetTexture(string key, Texture2D value) { properties[key] = value; }
		public Texture2D GetTexture(string key) { return Get<Texture2D>(key); }
		public void SetTextureOffset(string key, Vector2 value) { properties[key + "_ST"] = value; }
		public Vector2 GetTextureOffset(string key) { return Get<Vector2>(key + "_ST"); }
	}

	public class Mesh : Object
	{
		int[] triangles = new int[0];
		public Vector3[] normals = new Vector3[0];
		public int[] GetTriangles(int submesh) { return (int[])triangles.Clone(); }
		public void SetTriangles(int[] triangles, int submesh) { this.triangles = (int[])triangles.Clone(); }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class MeshRenderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		bool instanced;

		// The renderer's own copy of its material, made on first use
		public Material material
		{
			get
			{
				if (!instanced && sharedMaterial != null)
					sharedMaterial = new Material(sharedMaterial);
				instanced = true;
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = true; }
		}
	}

	public class AudioClip : Object
	{
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			// Only the name is kept; the length, channels and frequency are ignored.
			return new AudioClip { name = name };
		}
	}

	public static class AudioListener
	{
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool ignoreListenerPause;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		bool playing, paused;
		internal readonly List<AudioClip> oneShots = new List<AudioClip>();

		public bool isPlaying { get { return playing && !paused; } }
		public void Play() { playing = true; paused = false; }
		/// <summary>
		/// The delay is ignored and the source plays at once. Unity starts it after the given
		/// number of seconds.
		/// </summary>
		public void PlayDelayed(float delay) { Play(); }
		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }
		public void Stop() { playing = false; paused = false; }
		public void PlayOneShot(AudioClip oneShot) { oneShots.Add(oneShot); }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		internal int particles;
		public void Play() { isPlaying = true; particles++; }
		public void Stop() { isPlaying = false; }
		public void Clear() { particles = 0; }
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time;
		public float speed = 1f;
		internal bool playing;
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return time / length; } set { time = value * length; } }
	}

	// Plays one state at a time; its time moves by speed each frame and it stops past either end of the clip
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		readonly List<AnimationState> states = new List<AnimationState>();

		public void AddClip(AnimationClip newClip, string newName)
		{
			states.Add(new AnimationState { name = newName, clip = newClip });
			if (clip == null)
				clip = newClip;
		}

		public AnimationState this[string stateName] { get { return states.FirstOrDefault(s => s.name == stateName); } }
		public AnimationClip GetClip(string stateName) { AnimationState s = this[stateName]; return s == null ? null : s.clip; }
		public IEnumerator GetEnumerator() { return states.GetEnumerator(); }

		public bool Play() { return Play(clip.name); }
		public bool Play(string stateName)
		{
			AnimationState state = this[stateName];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + stateName + " could not be played because it couldn't be found!");
				return false;
			}
			states.ForEach(s => s.playing = false);
			state.playing = true;
			return true;
		}

		public bool isPlaying { get { return states.Any(s => s.playing); } }
		public bool IsPlaying(string stateName) { AnimationState s = this[stateName]; return s != null && s.playing; }

		internal void Advance(float deltaTime)
		{
			foreach (AnimationState s in states.Where(s => s.playing))
			{
				s.time += s.speed * deltaTime;
				if (s.time > s.length || s.time < 0)
				{
					s.time = Mathf.Clamp(s.time, 0, s.length);
					s.playing = false;
				}
			}
		}
	}

	// Parameters set and read back
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		T Get<T>(string key) { return parameters.TryGetValue(key, out object v) ? (T)v : default(T); }
		public void SetBool(string key, bool value) { parameters[key] = value; }
		public bool GetBool(string key) { return Get<bool>(key); }
		public void SetInteger(string key, int value) { parameters[key] = value; }
		public int GetInteger(string key) { return Get<int>(key); }
		public void SetFloat(string key, float value) { parameters[key] = value; }
		public float GetFloat(string key) { return Get<float>(key); }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }

	// Exposed float parameters
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
		public AudioMixer(params string[] exposedParameters)
		{
			foreach (string p in exposedParameters)
				exposed[p] = 0f;
		}
		public bool SetFloat(string key, float value)
		{
			if (!exposed.ContainsKey(key))
				return false;
			exposed[key] = value;
			return true;
		}
		public bool GetFloat(string key, out float value) { return exposed.TryGetValue(key, out value); }
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Slider : Behaviour
	{
		public float value;
	}

	public class Image : Behaviour
	{
		public float fillAmount = 1f;
	}
}

namespace UnityEngine.Assertions
{
	// Nothing in Assert is called; the scripts only name the namespace
	public static class Assert { }
}
