/*
 * Plays the clip once each time the object is enabled.
 */
using UnityEngine;

public class sound_onEnable : MonoBehaviour {

	public AudioClip clip;

	private void OnEnable() {
		// The clip is looked up by name, so it plays only if it was loaded from
		// Resources/Res/sound.
		sound.ins.Play_Sfx(clip.name);
	}
}
