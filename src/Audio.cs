/*
 * Plays sound effects by looking up a clip for an Effect and adding a fresh AudioSource per sound
 * to the shared object, so overlapping effects don't cut each other off. Instance must be called
 * first: it finds the scene object named Audio, caches its Audio and EffectDict components for
 * PlayEffect and keeps it across scene loads.
 */
using UnityEngine;
using System.Collections;

public enum Effect {
	CLICK,
	MOVE_FAIL,
	MOVE_SUCCESS,
	NEW_BATCH,
	BRICK_EXPLODE_1,
	BRICK_EXPLODE_23,
	BRICK_EXPLODE_4,
	BRICK_EXPLODE_5,
	GAMEOVER,
	GAMEOVER_HISCORE,
	NEW_RECORD,
	PLAY_BTN
}

public class Audio : MonoBehaviour 
{
	private static GameObject _container = null;
	private static Audio _instance = null;
	private static EffectDict _effectDict = null;

	public static Audio Instance() 
	{
		if (_instance == null) {
			_container = GameObject.Find("Audio");
			_instance = _container.GetComponent<Audio>();
			_effectDict = _container.GetComponent<EffectDict>();
			
			_container.name = typeof(Audio).ToString();
			
			DontDestroyOnLoad(_container);
		}
		
		return _instance;
	}
	
	void Start () 
	{
	}

	public void PlayEffect(Effect i_effect)
	{
		// Nothing plays while SettingsPanel.SND_ENABLED is false.
		if (SettingsPanel.SND_ENABLED) {
			AudioClip clip = _effectDict.GetClip (i_effect);

			if (clip != null) {
				StartCoroutine(PlayAndDestroyRoutine(clip));
			}
		}
	}

	IEnumerator PlayAndDestroyRoutine(AudioClip i_clip) 
	{
		AudioSource audio = _container.AddComponent<AudioSource>();

		audio.clip = i_clip;
		audio.dopplerLevel = 0.0f;
		audio.spatialBlend = 0.0f;
		audio.spread = 360;
		audio.minDistance = 0f;
		audio.maxDistance = 1000f;
		audio.rolloffMode = AudioRolloffMode.Custom;

		audio.Play ();

		// Waits at least one frame before checking isPlaying, then destroys only this sound's
		// source.
		do {
			yield return null;
		} while (audio.isPlaying);

		Destroy (audio);
	}
}
