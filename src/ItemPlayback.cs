/*
 * Binds a UI item to one of TrailerManager's four audio sources, chosen by its type. It shows that
 * source's playback position on a fill image, and sets TrailerManager.type before forwarding play
 * and record requests.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPlayback : MonoBehaviour {

	public enum ItemType
	{
		yourName,
		friendName,
		nuber,
		bodyPart
	}

	public ItemType	type;
	public Image	progress;

	private AudioSource aud;

	void Start () {
		TrailerManager trailer = FindObjectOfType<TrailerManager>();
		switch (type)
		{
		case ItemType.yourName:
			aud = trailer.yourName;
			break;

		case ItemType.friendName:
			aud = trailer.friendName;
			break;

		case ItemType.nuber:
			aud = trailer.number;
			break;

		case ItemType.bodyPart:
			aud = trailer.bodyPart;
			break;
		}
	}
	
	void Update () {
		if (aud.clip != null)
		{
			// Fraction played: 1.5 s into a 3 s clip gives 0.5.
			progress.fillAmount = aud.time / aud.clip.length;
		}
	}

	public void Play ()
	{
		TrailerManager trailer = FindObjectOfType<TrailerManager>();
		trailer.type = type;
		trailer.Play();
	}

	public void Record ()
	{
		TrailerManager trailer = FindObjectOfType<TrailerManager>();
		trailer.type = type;
		trailer.ShowRecorder();
	}
}
