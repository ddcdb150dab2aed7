/*
 * At Start, sets the Image to the English sprite only when the system language is English, and to
 * the other sprite otherwise.
 */
using UnityEngine;

public class LocalizeImage : MonoBehaviour {

	public Sprite engSprite;
	public Sprite ruSprite;

	void Start () {
		if (Application.systemLanguage.ToString() == "English")
		{
			GetComponent<UnityEngine.UI.Image>().sprite = engSprite;
		}
		else 
		{
			GetComponent<UnityEngine.UI.Image>().sprite = ruSprite;
		}
	}
	
	void Update () {
	
	}
}
