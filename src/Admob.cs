/*
 * Unity component with a GameOver method that TrailerManager calls periodically.
 */
using UnityEngine;

public class Admob : MonoBehaviour {

	public void GameOver() {
	}
}
