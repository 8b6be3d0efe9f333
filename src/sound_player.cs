/*
 * Plays sfx by clip name through the shared sound manager.
 */
using UnityEngine;

public class sound_player : MonoBehaviour {

	public AudioClip sfx;

	public void Play_Sfx(){
		sound.ins.Play_Sfx(sfx.name);
	}

	/// <summary>
	/// The parameter hides the field, and playback again goes through the name lookup.
	/// </summary>
	public void Play_Sfx_Clip(AudioClip sfx){
		sound.ins.Play_Sfx(sfx.name);
	}
}
