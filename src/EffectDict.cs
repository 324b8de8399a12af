/*
 * Maps each Effect to a clip set in the inspector; the three brick-explosion effects hold arrays
 * and return a random entry on each call, so repeated explosions vary.
 */
using System;
using UnityEngine;

public class EffectDict : MonoBehaviour {
	public AudioClip CLICK;
	public AudioClip MOVE_FAIL;
	public AudioClip MOVE_SUCCESS;
	public AudioClip NEW_BATCH;
	public AudioClip[] BRICK_EXPLODE_1;
	public AudioClip[] BRICK_EXPLODE_23;
	public AudioClip[] BRICK_EXPLODE_4;
	public AudioClip BRICK_EXPLODE_5;
	public AudioClip GAMEOVER;
	public AudioClip GAMEOVER_HISCORE;
	public AudioClip NEW_RECORD;
	public AudioClip PLAY_BTN;

	public AudioClip GetClip(Effect i_effect) {
		switch(i_effect) {
		case Effect.CLICK:
			return CLICK;
		case Effect.MOVE_FAIL:
			return MOVE_FAIL;
		case Effect.MOVE_SUCCESS:
			return MOVE_SUCCESS;
		case Effect.NEW_BATCH:
			return NEW_BATCH;
		case Effect.BRICK_EXPLODE_1:
			// Integer Random.Range excludes its maximum, so a three-clip array yields index 0, 1
			// or 2; an empty array would throw.
			return BRICK_EXPLODE_1[UnityEngine.Random.Range(0, BRICK_EXPLODE_1.Length)];
		case Effect.BRICK_EXPLODE_23:
			return BRICK_EXPLODE_23[UnityEngine.Random.Range(0, BRICK_EXPLODE_23.Length)];
		case Effect.BRICK_EXPLODE_4:
			return BRICK_EXPLODE_4[UnityEngine.Random.Range(0, BRICK_EXPLODE_4.Length)];
		case Effect.BRICK_EXPLODE_5:
			return BRICK_EXPLODE_5;
		case Effect.GAMEOVER:
			return GAMEOVER;
		case Effect.GAMEOVER_HISCORE:
			return GAMEOVER_HISCORE;
		case Effect.NEW_RECORD:
			return NEW_RECORD;
		case Effect.PLAY_BTN:
			return PLAY_BTN;
		// Unlisted values return null, which PlayEffect treats as nothing to play.
		default:
			return null;
		}
	}
}
