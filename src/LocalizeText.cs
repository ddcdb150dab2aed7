/*
 * At Awake, sets the Text to the English string only when the system language is English, and to
 * the other string otherwise.
 */
using UnityEngine;

public class LocalizeText : MonoBehaviour {

	public string engText;
	public string ruText;
	
	void Awake () {
		if (Application.systemLanguage.ToString() == "English")
		{
			GetComponent<UnityEngine.UI.Text>().text = engText;
		}
		else 
		{
			GetComponent<UnityEngine.UI.Text>().text = ruText;
		}
	}
	
	void Update () {
	
	}
}
