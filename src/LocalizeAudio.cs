/*
 * Picks the English clip only when the system language is English, and the other clip otherwise;
 * Awake sets it before each OnEnable plays it.
 */
using UnityEngine;

public class LocalizeAudio : MonoBehaviour {

	public AudioClip engSprite;
	public AudioClip ruSprite;

	void Awake () {
		if (Application.systemLanguage.ToString() == "English")
		{
			GetComponent<AudioSource>().clip = engSprite;
		}
		else 
		{
			GetComponent<AudioSource>().clip = ruSprite;
		}
	}

	void OnEnable () {
		GetComponent<AudioSource>().Play();
	}
	
	void Update () {
	
	}
}
