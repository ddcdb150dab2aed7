/*
 * Plays or records for one track length while a slider and timer tick each second. In record mode
 * the output audio is captured and saved as a WAV, and the share button is shown. Play and
 * RecordAndPlay start RecordResult by name so Back can stop it by name, which skips the save and
 * the button reset.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class OutputRecorder : MonoBehaviour {

	public AudioSource	track;
	public Slider		slider;
	public Text			recordTimer;
	public GameObject	stuff;
	public GameObject	playBtn;
	public GameObject	recBtn;
	public GameObject	sBtn;

	public string		path;

	private bool		withRecord;
	private bool		isRecording;
	private AudioClip	ringtone;
	private int			offset;
	private float[]		captured;

	void OnEnable () {
		playBtn.SetActive(true);
		recordTimer.text = "0:00";
		slider.value = 0.0f;
		sBtn.SetActive(false);
		recBtn.SetActive(true);
	}
	
	public void Play () {
		withRecord = false;
		stuff.SetActive(true);
		StartCoroutine("RecordResult");
	}

	public void RecordAndPlay () {
		withRecord = true;
		stuff.SetActive(true);
		StartCoroutine("RecordResult");
	}

	public void Back () {
		stuff.SetActive(false);
		isRecording = false;
		StopCoroutine("RecordResult");
		FindObjectOfType<TrailerManager>().Back();
	}

	IEnumerator RecordResult () {
		if (withRecord)
		{
			// Twice the track's interleaved sample count; capture stops early if this fills.
			captured = new float[track.clip.samples * track.clip.channels * 2];
		}
		offset = 0;
		if (withRecord)
			ringtone = AudioClip.Create("ringtone", track.clip.samples * track.clip.channels, track.clip.channels, 44100, false);
		isRecording = true;
		playBtn.SetActive(false);
		recBtn.SetActive(false);
		sBtn.SetActive(false);

		slider.maxValue = track.clip.length;
		// One tick per second: a 10 s clip shows 0:00 to 0:10 and waits ten times, and the loop
		// ends early if isRecording is cleared.
		for (int i = 0; i <= track.clip.length && isRecording; i++)
		{
			slider.value = i;
			recordTimer.text = "0:" + i.ToString("00");
			if (i < track.clip.length && isRecording)
				yield return new WaitForSeconds(1);
		}

		isRecording = false;
		if (withRecord)
		{
			ringtone.SetData(captured, 0);
			// The suffix runs from 1 to 99998, as Random.Range excludes its int maximum.
			path = SavWav.Save("test" + Random.Range(1, 99999) + ".wav", ringtone);
		}
		stuff.SetActive(false);
		playBtn.SetActive(true);
		if (!withRecord)
			recBtn.SetActive(true);
		if (withRecord)
			sBtn.SetActive(true);
	}

	void OnAudioFilterRead (float[] data, int channels) {
		if (withRecord && isRecording)
		{
			for (int i = 0; i < data.Length; i++)
			{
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

	void Update () {
	}
}
