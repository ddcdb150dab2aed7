/*
 * Drives the example scene through Scene.Command lines and checks what the scripts leave visible:
 * active pages, texts, audio state, saved WAV files and printed share, intent and store lines.
 * Before each test, the constructor gives it a new temporary working folder, an en-US UI culture,
 * captured console output, a synthetic microphone signal and a freshly loaded scene. These are all
 * process-wide statics, so tests are not run in parallel. RecordItem and RecordTrailer compose the
 * common click sequences, and every timing assumes the engine's 60 frames a second.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of ../shared/jobs.md, through the example's scene, then the rules they rest on.
/// </summary>
public class JobTests
{
	StringWriter output = new StringWriter();

	/// <summary>
	/// A fresh scene in a fresh folder; the microphone hears a 440 Hz tone from 0.5 s to 2 s of every 3 s.
	/// </summary>
	public JobTests()
	{
		// A fresh folder per test means PlayerPrefs.txt and saved WAVs from earlier tests are
		// never seen.
		Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
		// This fixes the system language as English for every test except T11.
		CultureInfo.CurrentUICulture = new CultureInfo("en-US");
		Console.SetOut(output);
		// 60 s of input at 44.1 kHz; 132300 samples is 3 s, and the tone runs from sample 22050 to
		// 88200 of each period. Its amplitude of 0.5 lets tests look for values above 0.4.
		Microphone.input = Enumerable.Range(0, 44100 * 60).Select(i => i % 132300 >= 22050 && i % 132300 < 88200 ? 0.5f * (float)Math.Sin(2 * Math.PI * 440 * i / 44100) : 0).ToArray();
		Scene.Load();
	}

	static GameObject Find(string name)
	{
		// Unlike GameObject.Find, this finds inactive objects too, so tests can check that a page
		// is hidden.
		return Engine.objects.First(o => o.name == name);
	}

	static T Get<T>(string name)
	{
		return Find(name).GetComponent<T>();
	}

	static void Run(string lines)
	{
		foreach (string line in lines.Split('\n'))
			Scene.Command(line);
	}

	static void RecordItem(int theme, int item)
	{
		// wait 3.1 lets a 3 s recording finish with six frames to spare.
		Run("item_" + theme + "_" + item + " Record\nTrailerManager Record\nwait 3.1");
	}

	static void RecordTrailer()
	{
		Run("TrailerManager ShowActionRecorders 0");
		RecordItem(0, 0);
		RecordItem(0, 1);
		Run("TrailerManager MakeTrailer");
	}

	[Fact]
	public void T1_StartFindsThePlayButtonsAndShowsMain()
	{
		TrailerManager trailer = Get<TrailerManager>("TrailerManager");
		Assert.Equal(1, TrailerManager.lang);
		Assert.True(Find("main").activeSelf);
		Assert.False(Find("recorders_2").activeSelf);
		Assert.NotNull(trailer.playButtons[2, 3]);
		Assert.Null(trailer.playButtons[1, 3]);
		Assert.False(Find("pb_2_3").activeSelf);
	}

	[Fact]
	public void T2_MakeButtonShowsOnceEveryItemIsRecordedAndSwitchingThemeClears()
	{
		Run("TrailerManager ShowActionRecorders 0");
		Assert.False(Find("make_0").activeSelf);
		RecordItem(0, 0);
		Assert.True(Find("pb_0_0").activeSelf);
		Assert.False(Find("make_0").activeSelf);
		RecordItem(0, 1);
		Assert.True(Find("make_0").activeSelf);
		Run("TrailerManager Back\nTrailerManager ShowActionRecorders 0");
		Assert.True(Find("make_0").activeSelf);
		Run("TrailerManager Back\nTrailerManager ShowActionRecorders 1");
		Assert.False(Find("pb_1_0").activeSelf);
		Assert.False(Find("make_1").activeSelf);
	}

	[Fact]
	public void T2_RecordedIgnoresATypeTheThemeLacks()
	{
		Run("TrailerManager ShowActionRecorders 0");
		RecordItem(0, 0);
		Get<TrailerManager>("TrailerManager").Recorded(ItemPlayback.ItemType.bodyPart);
		Assert.False(Find("make_0").activeSelf);
	}

	[Fact]
	public void T3_RecordTakesThreeSecondsOfTheMicrophoneTrimmed()
	{
		Run("TrailerManager ShowActionRecorders 0\nitem_0_1 Record");
		Assert.True(Find("recorder").activeSelf);
		Run("TrailerManager Record\nwait 1");
		// One second into a 3 s recording, the timer shows the 2 s that remain.
		Assert.Equal("0:02", Get<Text>("recTimer").text);
		Assert.False(Find("recBtn").activeSelf);
		Run("wait 2.1");
		AudioClip clip = Get<AudioSource>("friendName").clip;
		// Recording from near 0 s hears the tone from 0.5 to 2 s, and trimming at 0.05 leaves
		// roughly that 1.5 s. It is slightly less, because the near-zero sine values at both edges
		// fall under the threshold.
		Assert.InRange(clip.length, 1.4f, 1.5f);
		Assert.True(Math.Abs(clip.data[0]) >= 0.05f);
		Assert.True(Find("recorders_0").activeSelf);
		Assert.True(Find("pb_0_1").activeSelf);
	}

	[Fact]
	public void T4_EqFollowsTheMutedMicrophone()
	{
		Run("TrailerManager ShowActionRecorders 0\nitem_0_0 Record\nTrailerManager Record\nwait 1.5");
		AudioSource aud = Get<AudioSource>("Recorder");
		Assert.True(aud.isPlaying);
		Assert.Equal(0, aud.volume);
		Assert.Equal(Microphone.GetPosition(null) - 1323, aud.timeSamples);
		// The 440 Hz tone lifts a low band's bar above 1, while a high band's bar stays under 0.2.
		Assert.True(Find("eq1").transform.localScale.y > 1);
		Assert.True(Find("eq30").transform.localScale.y < 0.2f);
	}

	[Fact]
	public void T5_PlayFillsTheProgressWithThePlayedFraction()
	{
		Run("TrailerManager ShowActionRecorders 0");
		RecordItem(0, 0);
		Run("item_0_0 Play\nwait 0.5");
		Image progress = Get<Image>("pb_0_0");
		// After 0.5 s of a trimmed clip of roughly 1.5 s, the filled fraction is about a third.
		Assert.InRange(progress.fillAmount, 0.3f, 0.4f);
	}

	[Fact]
	public void T6_MakeTrailerOpensTheResetTrailerPage()
	{
		RecordTrailer();
		Assert.True(Find("trailer_0").activeSelf);
		Assert.Equal("0:00", Get<Text>("timer_0").text);
		Assert.True(Find("play_0").activeSelf);
		Assert.False(Find("share_0").activeSelf);
	}

	[Fact]
	public void T7_PlayTrailerTicksEachSecondWithTheRecordings()
	{
		RecordTrailer();
		Run("TrailerManager PlayTrailer");
		Assert.Same(Get<AudioSource>("friendName").clip, Get<AudioSource>("voice_0_1").clip);
		Assert.True(Get<AudioSource>("voice_0_1").isPlaying);
		Run("wait 1.1");
		Assert.Equal("0:01", Get<Text>("timer_0").text);
		Run("wait 2");
		// The slider ends at 3, the length in seconds of the trailer track, after which the stuff
		// holder is hidden again.
		Assert.Equal(3, Get<Slider>("slider_0").value);
		Assert.False(Find("stuff_0").activeSelf);
		Assert.True(Find("rec_0").activeSelf);
		Assert.False(Find("share_0").activeSelf);
	}

	[Fact]
	public void T8_RecordTrailerSavesWhatIsHeard()
	{
		RecordTrailer();
		Run("TrailerManager PlayRecTrailer\nwait 3.1");
		string path = Get<OutputRecorder>("trailer_0").path;
		Assert.True(Find("share_0").activeSelf);
		Assert.StartsWith("test", Path.GetFileName(path));
		byte[] wav = File.ReadAllBytes(path);
		Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
		Assert.Equal(2, BitConverter.ToInt16(wav, 22));
		Assert.Equal(44100, BitConverter.ToInt32(wav, 24));
		Assert.Equal(16, BitConverter.ToInt16(wav, 34));
		float[] heard = Scene.ReadWav(path);
		// ReadWav returns interleaved stereo values, so 44100 * 6 of them are the first 3 s. The
		// tone must appear there and nothing non-zero may follow.
		Assert.Contains(heard.Take(44100 * 6), s => Math.Abs(s) > 0.4f);
		Assert.DoesNotContain(heard.Skip(44100 * 6), s => s != 0);
	}

	[Fact]
	public void T9_ShareSendsTheSavedTrailer()
	{
		RecordTrailer();
		Run("TrailerManager PlayRecTrailer\nwait 3.1\nTrailerManager Share");
		string shared = output.ToString();
		Assert.Contains("startActivity(android.content.Intent {Action: ACTION_SEND, EXTRA_STREAM: android.net.Uri.parse(" + Get<OutputRecorder>("trailer_0").path + "), Type: audio/wav})", shared);
	}

	[Fact]
	public void T10_BackStopsThePlaybackAndNeverPopsMain()
	{
		RecordTrailer();
		Run("TrailerManager PlayRecTrailer\nwait 1\ntrailer_0 Back");
		Assert.False(Get<AudioSource>("track_0").isPlaying);
		Assert.True(Find("recorders_0").activeSelf);
		Run("wait 3");
		Assert.Null(Get<OutputRecorder>("trailer_0").path);
		Run("TrailerManager Back\nTrailerManager Back");
		Assert.True(Find("main").activeSelf);
		// Extra Back presses leave exactly one page on the stack, and main stays shown.
		Assert.Single(Get<TrailerManager>("TrailerManager").pagesStack);
	}

	/// <summary>
	/// The ko-KR case expects the Russian assets, so a system language other than English must
	/// select them.
	/// </summary>
	[Theory]
	[InlineData("en-GB", "Make your trailer", "logo_en", "narration_en")]
	[InlineData("ko-KR", "Сделай свой трейлер", "logo_ru", "narration_ru")]
	public void T11_LocaliseFollowsTheSystemLanguage(string culture, string text, string sprite, string clip)
	{
		CultureInfo.CurrentUICulture = new CultureInfo(culture);
		// Reloading reruns the scripts' Awake and Start under the new culture.
		Scene.Load();
		Assert.Equal(text, Get<Text>("title").text);
		Assert.Equal(sprite, Get<Image>("logo").sprite.name);
		AudioSource narration = Get<AudioSource>("narration");
		Assert.Equal(clip, narration.clip.name);
		Assert.True(narration.isPlaying);
		Run("Manager ShowSongs");
		Assert.False(narration.isPlaying);
		Run("Manager ShowMain");
		Assert.True(narration.isPlaying);
	}

	[Fact]
	public void R1_LogoBarsFollowTheSong()
	{
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(0, Microphone.GetPosition(null));
		Run("Manager ShowSongs\nManager PickSong 1");
		// Feeds the tone from its onset into song 1 as stereo: each mono sample is doubled, so
		// 44100 * 6 values make 3 s of frames.
		Get<Manager>("Manager").clips[1].SetData(Microphone.input.Skip(22050).SelectMany(s => new[] { s, s }).Take(44100 * 6).ToArray(), 0);
		Run("Manager Done\nwait 0.5");
		Assert.InRange(Find("logo0").transform.localScale.x, 1.001f, 2);
		Assert.NotEqual(0, Find("logo0").transform.eulerAngles.z);
		// A logo bar far along the array stays at scale 1 to three decimals while the first one
		// moves.
		Assert.Equal(1, Find("logo15").transform.localScale.x, 3);
	}

	[Fact]
	public void R2_ShowSongsStopsAndShowMainCancelsTheRecording()
	{
		Run("Manager ShowSongs\nManager PickSong 0\nManager Done\nManager ShowSongs");
		Assert.False(Get<AudioSource>("Manager").isPlaying);
		Assert.True(Find("songs").activeSelf);
		Assert.False(Find("main").activeSelf);
		// ShowMain in the middle of a recording must cancel it, so waiting past its 3 s stores no
		// clip and resets the microphone and recorder state.
		Run("TrailerManager ShowActionRecorders 0\nitem_0_0 Record\nTrailerManager Record\nManager ShowMain\nwait 3.1");
		Assert.True(Find("main").activeSelf);
		Assert.Null(Get<AudioSource>("yourName").clip);
		Assert.Equal(0, Microphone.GetPosition(null));
		Assert.Equal(1, Get<AudioSource>("Recorder").volume);
		Assert.True(Find("recBtn").activeSelf);
	}

	[Fact]
	public void R3_PickSongNamesTheSong()
	{
		Run("Manager ShowSongs\nManager PickSong 3");
		Assert.Equal("hipHop", Recorder.instance.currentSong);
		Assert.Same(Get<Manager>("Manager").clips[3], Get<AudioSource>("Manager").clip);
		Assert.True(Find("record").activeSelf);
	}

	[Fact]
	public void R4_DoneCapturesTheMixForTheSongsLength()
	{
		// A sample past whole frames: the capture hears one buffer more than the mix holds.
		Get<Manager>("Manager").clips[0] = AudioClip.Create("pop", 44100 * 3 + 1, 2, 44100, false);
		Run("Manager ShowSongs\nManager PickSong 0\nManager Record");
		Assert.False(Get<Button>("recordButton").interactable);
		Run("Manager Done");
		Assert.True(Get<Button>("recordButton").interactable);
		Assert.True(Find("playback").activeSelf);
		Assert.True(Get<AudioSource>("Manager").isPlaying);
		// The buttons appear only once the 3 s song has played: not at about 2.9 s, but by 3.1 s.
		Run("wait 2.9");
		Assert.False(Find("buttons").activeSelf);
		Run("wait 0.2");
		Assert.True(Find("buttons").activeSelf);
	}

	[Fact]
	public void R5_SaveNumbersTheRingtonesAcrossRestarts()
	{
		Run("TrailerManager ShowActionRecorders 0");
		RecordItem(0, 0);
		Run("Manager ShowSongs\nManager PickSong 0\nManager Done\nwait 3.1\nManager Save");
		// The wait page is shown while saving and hidden within 0.3 s.
		Assert.True(Find("wait").activeSelf);
		Run("wait 0.3");
		Assert.False(Find("wait").activeSelf);
		Assert.Contains("saved plays Saved", output.ToString());
		Assert.Contains(Scene.ReadWav("pop0.wav").Take(44100 * 6), s => Math.Abs(s) > 0.4f);
		// Reload empties PlayerPrefs in memory but keeps the folder, so the counter is read back
		// from PlayerPrefs.txt and the next save is named pop1.
		Scene.Load();
		Run("Manager ShowSongs\nManager PickSong 0\nManager Done\nwait 3.1\nManager Save\nwait 0.3");
		Assert.True(File.Exists("pop1.wav"));
	}

	[Fact]
	public void R6_ShareSharesTheSavedRingtone()
	{
		Run("Manager ShowSongs\nManager PickSong 2\nManager Done\nwait 3.1\nManager Save\nwait 0.3\nManager Share");
		// The path is absolute because persistentDataPath is the working folder here.
		Assert.Contains("ShareBunch shares " + Path.GetFullPath("dubstep0.wav"), output.ToString());
	}

	[Fact]
	public void R7_ReplayPlaysSongAndWordsAgain()
	{
		Run("Manager ShowSongs\nManager PickSong 0\nManager Done\nwait 3.1\nManager Replay");
		Assert.True(Get<AudioSource>("Manager").isPlaying);
	}

	[Fact]
	public void R8_MoreAndRateOpenTheStore()
	{
		Run("Manager More\nManager Rate");
		Assert.Contains("OpenURL market://search?q=pub:DaltaDor+Apps", output.ToString());
		Assert.Contains("OpenURL market://details?id=com.daltador.istar", output.ToString());
	}

	[Fact]
	public void R9_NamerFollowsTheManagersName()
	{
		Assert.Equal("Manager", Get<TextMesh>("namer").text);
		Find("Manager").name = "Ringtones";
		// One frame is enough for the namer to pick up the renamed Manager.
		Engine.Frame();
		Assert.Equal("Ringtones", Get<TextMesh>("namer").text);
	}

	[Fact]
	public void TrimSilenceCutsBothEndsUnderMin()
	{
		AudioClip clip = AudioClip.Create("c", 7, 1, 44100, false);
		clip.SetData(new[] { 0, 0.04f, -0.5f, 0, 0.6f, -0.049f, 0 }, 0);
		// Leading 0 and 0.04 and trailing 0 and -0.049 are all under 0.05 and are cut. The inner 0
		// lies between kept samples and stays.
		Assert.Equal(new[] { -0.5f, 0, 0.6f }, SavWav.TrimSilence(clip, 0.05f).data);
	}
}
