// Stand-in for Unity's rendering, particles, animation and audio, and for Unity Ads: nothing is drawn or heard; components keep their
// values and the polled flags (ParticleSystem.isPlaying, AudioSource.isPlaying) turn false when the effect or clip ends.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class Sprite : Object { }
	public class Texture : Object { }
	public class Material : Object { }
	public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }

	public class Texture2D : Texture
	{
		public int width { get; private set; }
		public int height { get; private set; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
		/// <summary>
		/// Any non-empty array counts as a loaded image here and width and height stay as
		/// constructed, unlike Unity, which decodes PNG or JPG data, resizes the texture to the
		/// image and returns false for data it cannot decode.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
	}

	public class TextAsset : Object
	{
		readonly string content;
		readonly byte[] data;
		public TextAsset() : this("", new byte[0]) { }
		public TextAsset(string text) : this(text, System.Text.Encoding.UTF8.GetBytes(text)) { }
		internal TextAsset(string text, byte[] bytes) { content = text; data = bytes; }
		public string text { get { return content; } }
		public byte[] bytes { get { return data; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		public Vector3[] positions = new Vector3[0];
		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public int fontSize;
		public Color color = Color.white;
	}

	public enum ParticleSystemSimulationSpace { Local, World, Custom }

	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float startLifetime = 5f;
		public Color startColor = Color.white;
		public ParticleSystemSimulationSpace simulationSpace;
		bool playing;
		float startedAt;

		public bool isPlaying { get { return playing && gameObject.activeInHierarchy && (loop || Time.time - startedAt < duration); } }
		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			playing = true;
			startedAt = Time.time;
			if (withChildren) foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>()) if (child != this) child.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			playing = false;
			if (withChildren) foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>()) if (child != this) child.Stop(false);
		}
		internal override void OnActivated() { if (playOnAwake) Play(false); }
		internal override void OnDeactivated() { playing = false; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly HashSet<string> triggers = new HashSet<string>();
		public void SetBool(string name, bool value) { bools[name] = value; }
		public void SetTrigger(string name) { triggers.Add(name); }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Every clip lasts exactly one second in this stub, whereas Unity reports the clip's real
		/// duration, so the time AudioSource.isPlaying stays true differs.
		/// </summary>
		public float length { get { return 1f; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public AudioMixerGroup outputAudioMixerGroup;
		bool playing, paused;
		float startedAt, pausedAt;

		public bool isPlaying
		{
			get { return playing && !paused && clip != null && gameObject.activeInHierarchy && (loop || Time.unscaledTime - startedAt < clip.length); }
		}
		public void Play()
		{
			playing = true;
			paused = false;
			startedAt = Time.unscaledTime;
		}
		public void Stop() { playing = paused = false; }
		public void Pause()
		{
			if (!isPlaying) return;
			paused = true;
			pausedAt = Time.unscaledTime;
		}
		public void UnPause()
		{
			if (!paused) return;
			paused = false;
			startedAt += Time.unscaledTime - pausedAt;
		}
		internal override void OnActivated() { if (playOnAwake && clip != null) Play(); }
		internal override void OnDeactivated() { Stop(); }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }

	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();
		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value)
		{
			// Unknown names give 0 and true here, unlike Unity, which returns false for a
			// parameter the mixer does not expose.
			if (!values.TryGetValue(name, out value)) value = 0f;
			return true;
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public System.Action<ShowResult> resultCallback { get; set; }
	}

	// Unity Ads stand-in: once initialised with a game id an ad is ready; a shown ad is watched to the end on a later frame.
	public static class Advertisement
	{
		static string gameId;
		static bool isInitialized { get { return !string.IsNullOrEmpty(gameId); } }
		public static void Initialize(string id) { gameId = id; }
		public static bool IsReady() { return IsReady(null); }
		public static bool IsReady(string placementId) { return isInitialized && Application.internetReachability != NetworkReachability.NotReachable; }
		public static void Show() { Show(null, null); }
		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("Unity Ads: showing " + (placementId ?? "default"));
			if (options != null && options.resultCallback != null) AdRunner.Later(() => options.resultCallback(ShowResult.Finished));
		}
	}

	class AdRunner : MonoBehaviour
	{
		static AdRunner instance;
		internal static void Later(System.Action action)
		{
			if (instance == null)
			{
				GameObject go = new GameObject("UnityAds");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<AdRunner>();
			}
			instance.StartCoroutine(Run(action));
		}
		static System.Collections.IEnumerator Run(System.Action action)
		{
			yield return null;
			action();
		}
	}
}
