/*
 * Drives the main screen flow: switching panels, choosing a backing track, playing it with the
 * recorded words, and capturing the mixed output so it can be saved as a WAV and shared. Done
 * starts playback and the RecordResult coroutine, which turns capture on for one track length
 * while OnAudioFilterRead fills the buffer. Saver later writes that buffer into a clip and a file,
 * and Share uses the file's path. Update animates the logo bars from the track's spectrum.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Manager : MonoBehaviour {

	public GameObject	main;
	public GameObject	songs;
	public GameObject	record;
	public GameObject	playback;
	public GameObject	buttons;
	public Button		recordButton;
	public GameObject	wait;
	public GameObject	saved;

	public static Manager instance;

	public AudioSource	track;
	public AudioSource	words;

	public AudioClip[]	clips;
	public Image[]		logoEq;

	private bool		isRecording;
	private AudioClip	ringtone;
	private string		path;
	private int			offset;
	private float[]		captured;
	/// <summary>
	/// Rotation direction for each bar, -1 or 1, picked at Start.
	/// </summary>
	private int[]		dirs = new int[16];

	private float[] volume = new float[64];
	private bool printed = false;
	
	void Start () 
	{
		Application.targetFrameRate = 60;

		Microphone.Start(null, false, 1, 44100);
		Microphone.End(null);

		instance = this;
		for (int i = 0; i < 16; i++)
		{
			dirs[i] = Random.Range(0, 2);
			if (dirs[i] == 0)
				dirs[i] = -1;
		}
	}

	void Update()
	{
		track.GetSpectrumData(volume, 0, FFTWindow.Blackman);

		for (int i = 0; i < 16; i++)
		{
			// Each bar averages four spectrum bins starting at its own index, so the bars use bins
			// 0 to 18 of the 64.
			float sc = (volume[i] + volume[i + 1] + volume[i + 2] + volume[i + 3]) / 4.0f;
			logoEq[i].transform.localScale = (1.0f + sc) * Vector3.one;
			logoEq[i].transform.Rotate(Vector3.forward, dirs[i] * 10.0f * sc);
		}
	}

	private int GetNextId (string key) {
		// The first call for a key gives 0, since the default is -1; a stored 2 gives 3. The value
		// is saved at once so the counter survives restarts.
		int id = PlayerPrefs.GetInt(key, -1) + 1;
		PlayerPrefs.SetInt(key, id);
		PlayerPrefs.Save();
		return id;
	}

	public void ShowMain () {
		main.SetActive(true);
		songs.SetActive(false);
		record.SetActive(false);
		playback.SetActive(false);

		Recorder.instance.Cancel();
	}

	public void ShowSongs () {
		track.Stop();
		words.Stop();
		main.SetActive(false);
		songs.SetActive(true);
		record.SetActive(false);
		playback.SetActive(false);
		buttons.SetActive(false);
	}

	public void PickSong (int songId) {
		songs.SetActive(false);
		record.SetActive(true);

		// Ids outside 0 to 3 leave the name empty, and clips must hold an entry for the id.
		string song = string.Empty;
		if (songId == 0)
			song = "pop";
		if (songId == 1)
			song = "electro";
		if (songId == 2)
			song = "dubstep";
		if (songId == 3)
			song = "hipHop";

		Recorder.instance.currentSong = song;
		track.clip = clips[songId];
	}

	public void Record () {
		recordButton.interactable = false;
	}

	public void Done () {
		recordButton.interactable = true;

		record.SetActive(false);
		playback.SetActive(true);
		track.Play();
		words.Play();
		StartCoroutine(RecordResult());
	}

	IEnumerator RecordResult () {
		captured = new float[track.clip.samples * track.clip.channels];
		offset = 0;
		ringtone = AudioClip.Create("ringtone", track.clip.samples * track.clip.channels, track.clip.channels, 44100, false);
		isRecording = true;

		Debug.Log(track.clip.length);
		yield return new WaitForSeconds(track.clip.length);

		isRecording = false;
		buttons.SetActive(true);
	}

	public void Save () {
		StartCoroutine(Saver());
	}

	IEnumerator Saver () {
		wait.SetActive(true);
		// The short wait lets the wait overlay show before saving; the file is named from the song
		// and its counter, e.g. pop0.
		yield return new WaitForSeconds(0.1f);
		ringtone.SetData(captured, 0);
		string song = Recorder.instance.currentSong;
		path = SavWav.Save(song + GetNextId(song), ringtone);
		yield return new WaitForSeconds(0.1f);
		wait.SetActive(false);

		saved.GetComponent<Animator>().Play("Saved", 0, 0.0f);
	}

	public void Share () {
		ShareBunch.GetInstance().ShareAudio(path);
	}

	void OnAudioFilterRead (float[] data, int channels) {
		if (isRecording)
		{
			for (int i = 0; i < data.Length; i++)
			{
				// Capture stops once the buffer is full; isRecording also drops when
				// RecordResult's wait ends.
				if (i + offset >= captured.Length)
				{
					isRecording = false;
					break;
				}
				captured[i + offset] = data[i];
			}
			offset += data.Length;
		}
	}

	public void Replay () {
		track.Play();
		words.Play();
	}

	public void More () {
		Application.OpenURL("market://search?q=pub:DaltaDor+Apps");
	}

	public void Rate () {
		Application.OpenURL("market://details?id=com.daltador.istar");
	}
}
