/*
 * Maps effect names to audio clips assigned on a prefab. The first lookup loads that prefab from
 * Resources, instantiates it and caches its AudioDict component. Later lookups reuse the cached
 * instance.
 */
using UnityEngine;

namespace BrataRen.Framework.Services.AudioService.Dictionary
{
    internal class AudioDict : MonoBehaviour
    {
        /// <summary>
        /// Holds the lazily created dictionary and stays null until the first GetEffectClip call.
        /// </summary>
        private static AudioDict instance;

        /// <summary>
        /// Explosion variants: each lookup picks one clip from the array at random, so each array
        /// needs at least one clip.
        /// </summary>
        public AudioClip[] BRICK_EXPLODE_1;

        public AudioClip[] BRICK_EXPLODE_23;

        public AudioClip[] BRICK_EXPLODE_4;

        public AudioClip BRICK_EXPLODE_5;

        public AudioClip CLICK;

        public AudioClip GAMEOVER;

        public AudioClip GAMEOVER_HISCORE;

        public AudioClip MOVE_FAIL;

        public AudioClip MOVE_SUCCESS;

        public AudioClip NEW_BATCH;

        public AudioClip NEW_RECORD;

        public AudioClip PLAY_BTN;

        public static AudioClip GetEffectClip(string effect)
        {
            // The case strings are the values of the constants in Effect, so callers should pass
            // those constants.
            switch (effect)
            {
                case "click":
                    return GetInstance().CLICK;
                case "move_fail":
                    return GetInstance().MOVE_FAIL;
                case "move_success":
                    return GetInstance().MOVE_SUCCESS;
                case "new_batch":
                    return GetInstance().NEW_BATCH;
                case "brick_explode_1":
                    // Random.Range with integer bounds excludes the upper bound, so for three
                    // clips it returns 0, 1 or 2.
                    return GetInstance().BRICK_EXPLODE_1[Random.Range(0, GetInstance().BRICK_EXPLODE_1.Length)];
                case "brick_explode23":
                    return GetInstance().BRICK_EXPLODE_23[Random.Range(0, GetInstance().BRICK_EXPLODE_23.Length)];
                case "brick_explode_4":
                    return GetInstance().BRICK_EXPLODE_4[Random.Range(0, GetInstance().BRICK_EXPLODE_4.Length)];
                case "brick_explode_5":
                    return GetInstance().BRICK_EXPLODE_5;
                case "gameover":
                    return GetInstance().GAMEOVER;
                case "gameover_highscore":
                    return GetInstance().GAMEOVER_HISCORE;
                case "new_record":
                    return GetInstance().NEW_RECORD;
                case "play_btn":
                    return GetInstance().PLAY_BTN;
                // An unknown name logs an error and returns null, and EffectPlayer then plays
                // nothing.
                default:
                    Debug.LogError("Effect not matched with a clip.");
                    return null;
            }
        }

        private static AudioDict GetInstance()
        {
            if (instance != null)
            {
                return instance;
            }

            // The loaded prefab must carry an AudioDict component for the cached instance to be
            // set.
            GameObject go = Object.Instantiate(Resources.Load("Services/Audio/AudioDict"), Vector3.zero, Quaternion.identity) as GameObject;
            go.name = "AudioDictionary";
            instance = go.GetComponent<AudioDict>();
            return instance;
        }
    }
}
