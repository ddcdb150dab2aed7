// Stand-in for the Unity engine (UnityEngine): Unity is not on these machines. It holds only the members that
// src/ and the example call, and a plain player loop (Engine.Frame) that runs the scripts' messages, their
// coroutines and a 44.1 kHz stereo mix of the playing AudioSources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The player loop: Frame runs one fixed step of 1/60 s; Reset empties the scene, as a new start of the app.
	/// </summary>
	public static class Engine
	{
		public const int step = 735;
		public static List<GameObject> objects = new List<GameObject>();
		public static int frame;
		public static bool loaded;
		public static double time { get { return frame / 60.0; } }

		public static void Reset()
		{
			objects.Clear();
			frame = 0;
			loaded = false;
			Microphone.clip = null;
			PlayerPrefs.prefs = null;
		}

		public static void Frame()
		{
			foreach (Component c in Active<Component>())
				if (!c.awoken)
					Enable(c);
			loaded = true;
			// Start goes to every behaviour on an active object, even one whose enabled is false;
			// Unity calls Start only on enabled behaviours.
			foreach (MonoBehaviour m in Active<MonoBehaviour>())
				if (!m.started && m.gameObject.activeInHierarchy)
				{
					m.started = true;
					Send(m, "Start");
				}
			foreach (MonoBehaviour m in Active<MonoBehaviour>())
				if (m.started && m.enabled && m.gameObject.activeInHierarchy)
					Send(m, "Update");
			foreach (MonoBehaviour m in Active<MonoBehaviour>())
				m.Step();
			Microphone.Fill();
			float[] mix = new float[step * 2];
			foreach (AudioSource a in Active<AudioSource>())
				a.Mix(mix);
			// OnAudioFilterRead goes to every behaviour once per frame, on the main thread, with
			// that frame's 735 stereo samples. Unity calls it on the audio thread, in buffers of
			// its own size, and only for scripts beside an AudioSource or AudioListener.
			foreach (MonoBehaviour m in Active<MonoBehaviour>())
				Send(m, "OnAudioFilterRead", mix.Clone(), 2);
			frame++;
		}

		static List<T> Active<T>()
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToList();
		}

		internal static void Enable(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				Send(c, "Awake");
			}
			// OnEnable is sent even to behaviours whose enabled is false, whereas Unity sends it
			// only to enabled ones.
			Send(c, "OnEnable");
			AudioSource a = c as AudioSource;
			if (a != null && a.playOnAwake)
				a.Play();
		}

		/// <summary>
		/// Calls the named method, private ones too, where the object's class has it.
		/// </summary>
		internal static object Send(object target, string method, params object[] args)
		{
			MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m == null ? null : m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}

	public class Object
	{
		public virtual string name { get; set; }

		public static T FindObjectOfType<T>()
		{
			return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
		}
	}

	public class GameObject : Object
	{
		public List<Component> components = new List<Component>();
		public Transform transform;
		public bool activeSelf = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public static GameObject Find(string name)
		{
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (Engine.loaded && transform != null && activeInHierarchy)
				Engine.Enable(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Once the scene has loaded, wakes and enables what this shows, or ends what it hides.
		/// </summary>
		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			activeSelf = value;
			if (!Engine.loaded || was == activeInHierarchy)
				return;
			// Hiding stops audio and coroutines but sends no OnDisable message, which Unity would
			// send.
			foreach (GameObject o in Tree().ToList())
				foreach (Component c in o.components.ToList())
				{
					if (value)
						Engine.Enable(c);
					else
						c.Disable();
				}
		}

		IEnumerable<GameObject> Tree()
		{
			return new[] { this }.Concat(transform.children.Where(t => t.gameObject.activeSelf).SelectMany(t => t.gameObject.Tree()));
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool awoken;

		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		internal virtual void Disable()
		{
		}
	}

	public class Transform : Component
	{
		Transform parentTransform;
		public List<Transform> children = new List<Transform>();
		public Vector3 localScale = Vector3.one;
		public Vector3 eulerAngles;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				// A null parent throws here, whereas Unity accepts null to detach the object.
				value.children.Add(this);
			}
		}

		public void Rotate(Vector3 axis, float angle)
		{
			// Angles just accumulate, with no quaternion and no wrap into the 0 to 360 range that
			// Unity's eulerAngles reports.
			eulerAngles = eulerAngles + angle * axis;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// Runs coroutines at once up to their first yield, then each frame once their wait has passed.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		class Routine
		{
			public string name;
			public IEnumerator body;
			public int frame;
			public double at;
		}

		internal bool started;
		List<Routine> routines = new List<Routine>();

		public void StartCoroutine(IEnumerator routine)
		{
			Run(null, routine);
		}

		public void StartCoroutine(string methodName, object value = null)
		{
			Run(methodName, (IEnumerator)Engine.Send(this, methodName, value == null ? new object[0] : new[] { value }));
		}

		public void StopCoroutine(string methodName)
		{
			routines.RemoveAll(r => r.name == methodName);
		}

		void Run(string name, IEnumerator body)
		{
			Routine r = new Routine { name = name, body = body };
			routines.Add(r);
			Advance(r);
		}

		void Advance(Routine r)
		{
			if (!r.body.MoveNext())
			{
				routines.Remove(r);
				return;
			}
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.frame = Engine.frame;
			r.at = Engine.time + (wait == null ? 0 : wait.seconds);
		}

		internal void Step()
		{
			foreach (Routine r in routines.ToList())
				if (routines.Contains(r) && Engine.frame > r.frame && Engine.time >= r.at - 1e-6)
					Advance(r);
		}

		internal override void Disable()
		{
			routines.Clear();
		}
	}

	public class AudioClip : Object
	{
		public float[] data;
		public int samples;
		public int channels;
		public int frequency;

		public float length { get { return (float)samples / frequency; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
		}

		public bool SetData(float[] values, int offsetSamples)
		{
			Array.Copy(values, 0, data, offsetSamples * channels, Math.Min(values.Length, data.Length - offsetSamples * channels));
			return true;
		}

		public bool GetData(float[] values, int offsetSamples)
		{
			Array.Copy(data, offsetSamples * channels, values, 0, Math.Min(values.Length, data.Length - offsetSamples * channels));
			return true;
		}
	}

	public enum FFTWindow
	{
		Blackman
	}

	/// <summary>
	/// Plays its clip from timeSamples into the engine's mix, one frame's samples at a time.
	/// </summary>
	public class AudioSource : Behaviour
	{
		AudioClip current;
		public float volume = 1;
		public bool playOnAwake;
		public bool isPlaying;
		public int timeSamples;

		public AudioClip clip { get { return current; } set { Stop(); current = value; } }
		public float time { get { return current == null ? 0 : (float)timeSamples / current.frequency; } }

		public void Play()
		{
			isPlaying = current != null;
		}

		public void Stop()
		{
			isPlaying = false;
			timeSamples = 0;
		}

		internal override void Disable()
		{
			Stop();
		}

		internal void Mix(float[] mix)
		{
			if (!isPlaying)
				return;
			for (int i = 0; i < Engine.step && timeSamples < current.samples; i++, timeSamples++)
				for (int c = 0; c < 2; c++)
					mix[i * 2 + c] += volume * current.data[timeSamples * current.channels + Math.Min(c, current.channels - 1)];
			if (timeSamples >= current.samples)
				Stop();
		}

		/// <summary>
		/// The magnitudes of a Blackman-windowed DFT over the last 2 * samples.Length samples played, whatever the volume.
		/// </summary>
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			// Any array length works here; Unity requires a power of two from 64 to 8192.
			int n = samples.Length * 2;
			for (int k = 0; k < samples.Length; k++)
			{
				double re = 0, im = 0;
				for (int j = 0; isPlaying && j < n; j++)
				{
					int at = timeSamples - n + j;
					double w = 0.42 - 0.5 * Math.Cos(2 * Math.PI * j / (n - 1)) + 0.08 * Math.Cos(4 * Math.PI * j / (n - 1));
					double v = at < 0 ? 0 : w * current.data[at * current.channels + channel];
					re += v * Math.Cos(2 * Math.PI * k * j / n);
					im -= v * Math.Sin(2 * Math.PI * k * j / n);
				}
				samples[k] = (float)(Math.Sqrt(re * re + im * im) / n);
			}
		}
	}

	/// <summary>
	/// Records a mono clip that fills, as engine time passes, from input: the samples heard from engine time 0.
	/// </summary>
	public static class Microphone
	{
		public static float[] input = new float[0];
		internal static AudioClip clip;
		static double start;

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
			start = Engine.time;
			return clip;
		}

		public static int GetPosition(string deviceName)
		{
			return clip == null ? 0 : (int)Math.Min(Math.Round((Engine.time - start) * clip.frequency), clip.samples);
		}

		public static bool IsRecording(string deviceName)
		{
			// This stays true until End, even after a non-looping clip is full, where Unity stops
			// the recording.
			return clip != null;
		}

		public static void End(string deviceName)
		{
			Fill();
			clip = null;
		}

		internal static void Fill()
		{
			if (clip == null)
				return;
			int from = (int)Math.Round(start * clip.frequency);
			int count = Math.Min(GetPosition(null), input.Length - from);
			if (count > 0)
				Array.Copy(input, from, clip.data, 0, count);
		}
	}

	/// <summary>
	/// Keeps its values in a file in Application.persistentDataPath, read back at the next start.
	/// </summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, int> prefs;

		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, int> values
		{
			get
			{
				if (prefs == null)
					prefs = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
				return prefs;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}

		public static void Save()
		{
			File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
		}
	}

	public enum SystemLanguage
	{
		English,
		Korean,
		Russian,
		Unknown
	}

	public static class Application
	{
		public static int targetFrameRate;

		/// <summary>
		/// The process's working folder, where Unity gives a per-app data folder.
		/// </summary>
		public static string persistentDataPath { get { return Directory.GetCurrentDirectory(); } }

		/// <summary>
		/// The language of the OS's UI culture.
		/// </summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage language;
				string name = CultureInfo.GetCultureInfo(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName).EnglishName;
				return Enum.TryParse(name, out language) ? language : SystemLanguage.Unknown;
			}
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL " + url);
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z = 0)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public static Vector3 operator *(float d, Vector3 a)
		{
			return new Vector3(d * a.x, d * a.y, d * a.z);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}
	}

	public static class Mathf
	{
		public static float Log10(float f)
		{
			return (float)Math.Log10(f);
		}
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		public static int Range(int min, int max)
		{
			return random.Next(min, max);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public class Animator : Behaviour
	{
		public void Play(string stateName, int layer, float normalizedTime)
		{
			Console.WriteLine(name + " plays " + stateName);
		}
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class Sprite : Object
	{
	}
}
