/*
 * Publishes the camera behaviour as a static instance and holds its current mode.
 */
using UnityEngine;

public class cam : MonoBehaviour {

	public static cam ins;

	public enum mode {
		none,
		preview,
		cutscene
	}

	public mode mode_now;

	private void Awake() {
		ins = this;
	}
}
