/*
 * Extends UIPlaySound, loading its clip from AudioMngr by key on Awake.
 */
using UnityEngine;

public class MyPlaySound : UIPlaySound {

	public string key;
	void Awake () {
		if (!string.IsNullOrEmpty(key)) {
			audioClip = AudioMngr.GetInstance().GetAudio(key);
		}
	}
	

}
