/*
 * Records three seconds from the default microphone into an item's audio source while drawing a
 * live equalizer. RecorderRoutine mutes aud, points it at the microphone clip and counts down.
 * Update starts aud playing behind the microphone's write position and scales the eq bars from its
 * spectrum. At the end the clip is trimmed of silence and given to the source, and TrailerManager
 * gets Recorded and then Back.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Recorder : MonoBehaviour {

	public static Recorder	instance;

	public AudioSource	aud;
	public string		currentSong;
	public GameObject	recBtn;
	public Slider		recordSlider;
	public Text			recordTimer;

	int timer;
	int lenght;
	ItemPlayback.ItemType what;
	int samplerate = 44100;

	public Image[]	eq;
	float[]	samples = new float[64];
	int length = 3;

	void Start () {
		instance = this;
		aud.GetComponent<AudioSource>();
	}

	void Update () {

		float delay = 0.03f;
	
		
		int position = Microphone.GetPosition(null);
		// position / samplerate is integer division, so this passes only once 44100 samples are
		// written; aud then starts 1323 samples behind the write head.
		if  (((position / samplerate) > delay) && !aud.isPlaying)
		{
			aud.timeSamples = (int)(position - delay * samplerate);
			aud.Play();
		}

		aud.GetSpectrumData(samples, 0, FFTWindow.Blackman);
		for (int i = 0; i < 32; i++)
		{
			// Log scale over two bins: an average of 0 gives 0.1. The next line halves the gap to
			// the current height each frame.
			float targetScale = 0.1f + 3.0f * Mathf.Log10(1 + 50.0f * (samples[i] + samples[i + 1]) / 2.0f);
			targetScale = (targetScale + eq[i].transform.localScale.y) / 2.0f;
			eq[i].transform.localScale = new Vector3(1.0f, targetScale);
		}
	}

	public void Record (AudioSource source, ItemPlayback.ItemType _what) {
		aud.Play();
		timer = length;
		what = _what;
		recordSlider.maxValue = length;
		StartCoroutine("RecorderRoutine", source);
	}

	public void Cancel () {
		StopCoroutine("RecorderRoutine");
		// A recording under way also gets the routine's ending, but not its Recorded and Back.
		if (Microphone.IsRecording(null))
		{
			recordTimer.enabled = false;
			recBtn.SetActive(true);
			Microphone.End(null);

			aud.Stop();
			aud.volume = 1;
		}
	}

	IEnumerator RecorderRoutine (AudioSource source) {
		aud.volume = 0;
		aud.clip = Microphone.Start(null, false, length, samplerate);
		recordTimer.enabled = true;
		recBtn.SetActive(false);
		for (int i = 0; i <= length; i++)
		{
			recordSlider.value = i;
			recordTimer.text = "0:" + (length - i).ToString("00");
			
			if (i < length)
				yield return new WaitForSeconds(1);
		}
		recordTimer.enabled = false;
		recBtn.SetActive(true);
		Microphone.End(null);

		aud.Stop();
		aud.volume = 1;

		source.clip = SavWav.TrimSilence(aud.clip, 0.05f);
		GameObject.FindObjectOfType<TrailerManager>().Recorded(what);
		GameObject.FindObjectOfType<TrailerManager>().Back();
	}
}
