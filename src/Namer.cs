using UnityEngine;

public class Namer : MonoBehaviour {

	public TextMesh nameLabel;

	private string	name;
	private Manager manager;

	/// <summary>
	/// Shows the Manager object's name, refreshing the label only when that name changes.
	/// </summary>
	void Start () {
		manager = FindObjectOfType<Manager>();
		name = manager.name;
		nameLabel.text = name;
	}
	
	void Update () {
		if (name != manager.name)
		{
			name = manager.name;
			nameLabel.text = name;
		}
	}
}
