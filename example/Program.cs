// Does the engine's part for the app's scripts: builds the one scene in code, runs its frames and passes typed
// clicks to it. Usage: dotnet run --project example -- [voice.wav] < session.txt
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// The optional WAV path becomes the microphone input before Load, and Engine.Reset leaves that
// input alone. Recordings made from the typed lines therefore hear it from engine time 0.
if (args.Length > 0)
	Microphone.input = Scene.ReadWav(args[0]);
Scene.Load();
string line;
// Each stdin line is one command, read until the input ends. The only frames that run are those a
// command runs itself: one after a click, or 60 a second for wait.
while ((line = Console.ReadLine()) != null)
	Scene.Command(line);

/// <summary>
/// The one scene, wired as the scripts' fields and look-ups need, and the lines that drive it.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Builds the whole scene and fills every public field and cross-reference the scripts read. It
	/// then runs one frame, so Awake, OnEnable and Start first fire with all the wiring already in
	/// place.
	/// </summary>
	public static void Load()
	{
		// Reset clears loaded, so nothing added below wakes on AddComponent or SetActive; the
		// single Frame at the end wakes every active component at once.
		Engine.Reset();
		TrailerManager trailer = Add<TrailerManager>("TrailerManager", null);
		trailer.gameObject.AddComponent<Admob>();
		Recorder recorder = Add<Recorder>("Recorder", null);
		recorder.aud = recorder.gameObject.AddComponent<AudioSource>();
		Manager manager = Add<Manager>("Manager", null);
		manager.track = manager.gameObject.AddComponent<AudioSource>();
		// The manager's words and the recorder's aud are one and the same AudioSource, so the
		// manager plays whatever the recorder last recorded.
		manager.words = recorder.aud;
		trailer.yourName = Add<AudioSource>("yourName", null);
		trailer.friendName = Add<AudioSource>("friendName", null);
		trailer.number = Add<AudioSource>("number", null);
		trailer.bodyPart = Add<AudioSource>("bodyPart", null);

		// The chained assignment gives TrailerManager and Manager the same main page object.
		GameObject main = trailer.main = manager.main = New("main", null, true);
		LocalizeText title = Add<Text>("title", main).gameObject.AddComponent<LocalizeText>();
		title.engText = "Make your trailer";
		title.ruText = "Сделай свой трейлер";
		LocalizeImage logo = Add<Image>("logo", main).gameObject.AddComponent<LocalizeImage>();
		logo.engSprite = new Sprite { name = "logo_en" };
		logo.ruSprite = new Sprite { name = "logo_ru" };
		LocalizeAudio narration = Add<AudioSource>("narration", main).gameObject.AddComponent<LocalizeAudio>();
		narration.engSprite = Silence("narration_en", 1, 1);
		narration.ruSprite = Silence("narration_ru", 2, 1);
		Namer namer = Add<Namer>("namer", main);
		namer.nameLabel = namer.gameObject.AddComponent<TextMesh>();
		manager.logoEq = Enumerable.Range(0, 16).Select(i => Add<Image>("logo" + i, main)).ToArray();

		// Theme t records its first t + 2 items; each item has a voice player in the theme's trailer.
		trailer.recordersList = new GameObject[3];
		trailer.makeButton = new GameObject[3];
		trailer.trailerPlayer = new GameObject[3];
		// players[i] collects item i's voice from each theme that has an item i. For example,
		// index 0 gets three voices (themes 0 to 2), 1 gets three, 2 gets two (themes 1 and 2) and
		// 3 gets one (theme 2).
		List<AudioSource>[] players = Enumerable.Range(0, 4).Select(i => new List<AudioSource>()).ToArray();
		for (int t = 0; t < 3; t++)
		{
			GameObject page = trailer.recordersList[t] = New("recorders_" + t, null, true);
			trailer.makeButton[t] = New("make_" + t, page, true);
			OutputRecorder output = Add<OutputRecorder>("trailer_" + t, null);
			trailer.trailerPlayer[t] = output.gameObject;
			// Before the first frame this only stores activeSelf, so the trailer page and its
			// children are not woken by the load frame.
			output.gameObject.SetActive(false);
			output.slider = Add<Slider>("slider_" + t, output.gameObject);
			output.recordTimer = Add<Text>("timer_" + t, output.gameObject);
			output.playBtn = New("play_" + t, output.gameObject, true);
			output.recBtn = New("rec_" + t, output.gameObject, true);
			output.sBtn = New("share_" + t, output.gameObject, true);
			output.stuff = New("stuff_" + t, output.gameObject, false);
			output.track = Add<AudioSource>("track_" + t, output.stuff);
			// With playOnAwake, this track and the voices below start each time stuff_t is shown,
			// because showing wakes and enables the whole shown subtree.
			output.track.playOnAwake = true;
			output.track.clip = Silence("trailer_" + t, 3, 2);
			for (int i = 0; i < t + 2; i++)
			{
				ItemPlayback item = Add<ItemPlayback>("item_" + t + "_" + i, page);
				// The item's position on the page, cast to ItemType, picks its type, so item i of
				// every theme has the same type.
				item.type = (ItemPlayback.ItemType)i;
				item.progress = Add<Image>("pb_" + t + "_" + i, item.gameObject);
				AudioSource voice = Add<AudioSource>("voice_" + t + "_" + i, output.stuff);
				voice.playOnAwake = true;
				players[i].Add(voice);
			}
		}
		trailer.yourNamePlayers = players[0].ToArray();
		trailer.friendNamePlayers = players[1].ToArray();
		trailer.numberPlayers = players[2].ToArray();
		trailer.bodyPartPlayers = players[3].ToArray();

		GameObject recorderPage = trailer.recorder = New("recorder", null, false);
		recorder.recBtn = trailer.recBtn = New("recBtn", recorderPage, true);
		recorder.recordSlider = Add<Slider>("recSlider", recorderPage);
		recorder.recordTimer = trailer.recordTimer = Add<Text>("recTimer", recorderPage);
		recorder.eq = Enumerable.Range(0, 32).Select(i => Add<Image>("eq" + i, recorderPage)).ToArray();

		manager.songs = New("songs", null, false);
		manager.record = New("record", null, false);
		manager.recordButton = Add<Button>("recordButton", manager.record);
		manager.playback = New("playback", null, false);
		manager.buttons = New("buttons", null, false);
		manager.wait = New("wait", null, false);
		manager.saved = New("saved", null, true);
		manager.saved.AddComponent<Animator>();
		// Four silent 3 s stereo clips, indexed 0 to 3 in this order.
		manager.clips = new[] { "pop", "electro", "dubstep", "hipHop" }.Select(song => Silence(song, 3, 2)).ToArray();
		Engine.Frame();
	}

	/// <summary>
	/// The parent is set before SetActive so that, after load, activeInHierarchy already reflects
	/// the parent when the change is applied.
	/// </summary>
	static GameObject New(string name, GameObject parent, bool active)
	{
		GameObject o = new GameObject(name);
		if (parent != null)
			o.transform.parent = parent.transform;
		o.SetActive(active);
		return o;
	}

	static T Add<T>(string name, GameObject parent) where T : Component, new()
	{
		return New(name, parent, true).AddComponent<T>();
	}

	static AudioClip Silence(string name, int seconds, int channels)
	{
		// 44100 sample frames per second per channel; for example, 3 s stereo gives 132300 frames
		// and 264600 floats.
		return AudioClip.Create(name, seconds * 44100, channels, 44100, false);
	}

	/// <summary>
	/// Runs one line: "&lt;object&gt; &lt;Method&gt; [int]", "wait &lt;seconds&gt;" or "show".
	/// </summary>
	public static void Command(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		// wait parses its seconds with the invariant culture, so 3.1 reads the same under any UI
		// culture the tests set. Other lines are an object, a method and optional integer
		// arguments.
		if (words[0] == "wait")
			Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
		else if (words[0] == "show")
			Show();
		else
			Click(words[0], words[1], words.Skip(2).Select(w => (object)int.Parse(w)).ToArray());
	}

	/// <summary>
	/// Calls the public method on the named active object's behaviour, as its button would, then runs a frame.
	/// </summary>
	public static void Click(string target, string method, params object[] args)
	{
		// The argument types choose the overload: integer arguments match a method with int
		// parameters, and none matches a parameterless method.
		Type[] types = args.Select(a => a.GetType()).ToArray();
		// GameObject.Find only sees active objects. The first behaviour on the object with a
		// matching public method is called, and First throws when no behaviour has one.
		var call = GameObject.Find(target).components.OfType<MonoBehaviour>().Select(b => (b, m: b.GetType().GetMethod(method, types))).First(c => c.m != null);
		// DoNotWrapExceptions lets the script's own exception surface instead of a
		// TargetInvocationException.
		call.m.Invoke(call.b, BindingFlags.DoNotWrapExceptions, null, args, null);
		Engine.Frame();
	}

	public static void Wait(float seconds)
	{
		// 60 frames per simulated second, rounded; for example, wait 3.1 runs 186 frames.
		for (int i = 0; i < Math.Round(seconds * 60); i++)
			Engine.Frame();
	}

	static void Show()
	{
		// Active objects are listed in creation order, each with its visible value if any.
		foreach (GameObject o in Engine.objects.Where(o => o.activeInHierarchy))
		{
			Text text = o.GetComponent<Text>();
			TextMesh mesh = o.GetComponent<TextMesh>();
			Slider slider = o.GetComponent<Slider>();
			// An enabled Text wins, then a TextMesh, then a slider's value. A disabled Text falls
			// through to the other two.
			string shown = text != null && text.enabled ? " \"" + text.text + "\"" : mesh != null ? " \"" + mesh.text + "\"" : slider != null ? " " + slider.value : "";
			Console.Write(o.name + shown + "; ");
		}
		Console.WriteLine();
	}

	/// <summary>
	/// The samples of a 16-bit mono WAV file, as the microphone hears them.
	/// </summary>
	public static float[] ReadWav(string path)
	{
		byte[] bytes = File.ReadAllBytes(path);
		// The 12-byte RIFF/WAVE header is skipped. Each chunk after it is a 4-byte id, a 4-byte
		// little-endian size and its body, and chunks are skipped until the one named data.
		int at = 12;
		while (Encoding.ASCII.GetString(bytes, at, 4) != "data")
			at += 8 + BitConverter.ToInt32(bytes, at + 4);
		// The count is the smaller of the declared data size and the bytes actually present,
		// halved for 16-bit samples. Samples stay in file order, so a stereo file yields
		// interleaved left and right values.
		float[] samples = new float[Math.Min(BitConverter.ToInt32(bytes, at + 4), bytes.Length - at - 8) / 2];
		for (int i = 0; i < samples.Length; i++)
			samples[i] = BitConverter.ToInt16(bytes, at + 8 + 2 * i) / 32768f;
		return samples;
	}
}
