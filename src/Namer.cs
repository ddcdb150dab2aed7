/*
 * Copies the name of the found Manager's object onto a TextMesh, rewriting the label only when
 * that name changes.
 */
using UnityEngine;

public class Namer : MonoBehaviour {

	public TextMesh nameLabel;

	private string	shownName;
	private Manager manager;

	void Start () {
		manager = FindObjectOfType<Manager>();
		shownName = manager.name;
		nameLabel.text = shownName;
	}
	
	void Update () {
		if (shownName != manager.name)
		{
			shownName = manager.name;
			nameLabel.text = shownName;
		}
	}
}
