/*
 * Maps each Effect value to an AudioClip assigned on a prefab. The AudioDict component is loaded
 * from Resources on first use and kept in a static field, so every later lookup reuses that one
 * instance.
 */
using UnityEngine;

namespace Assets.Scripts.Framework.Services.AudioService.Dictionary
{
    enum Effect
    {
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

    internal class AudioDict : MonoBehaviour
    {
        /// <summary>
        /// Set by GetInstance on the first lookup and null until an effect is requested.
        /// </summary>
        private static AudioDict instance;

        #region Gamemode
        /// <summary>
        /// The three explode arrays hold clip variants. GetEffectClip picks one at random, so each
        /// array needs at least one clip.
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
        #endregion

        public static AudioClip GetEffectClip(Effect effect)
        {
            switch (effect)
            {
                case Effect.CLICK:
                    return GetInstance().CLICK;
                case Effect.MOVE_FAIL:
                    return GetInstance().MOVE_FAIL;
                case Effect.MOVE_SUCCESS:
                    return GetInstance().MOVE_SUCCESS;
                case Effect.NEW_BATCH:
                    return GetInstance().NEW_BATCH;

                case Effect.BRICK_EXPLODE_1:
                    // Random.Range with int bounds excludes the upper bound, so for a three-clip
                    // array the index is 0, 1 or 2.
                    return GetInstance().BRICK_EXPLODE_1[Random.Range(0, GetInstance().BRICK_EXPLODE_1.Length)];
                case Effect.BRICK_EXPLODE_23:
                    return GetInstance().BRICK_EXPLODE_23[Random.Range(0, GetInstance().BRICK_EXPLODE_23.Length)];
                case Effect.BRICK_EXPLODE_4:
                    return GetInstance().BRICK_EXPLODE_4[Random.Range(0, GetInstance().BRICK_EXPLODE_4.Length)];
                case Effect.BRICK_EXPLODE_5:
                    return GetInstance().BRICK_EXPLODE_5;

                case Effect.GAMEOVER:
                    return GetInstance().GAMEOVER;
                case Effect.GAMEOVER_HISCORE:
                    return GetInstance().GAMEOVER_HISCORE;
                case Effect.NEW_RECORD:
                    return GetInstance().NEW_RECORD;

                case Effect.PLAY_BTN:
                    return GetInstance().PLAY_BTN;

                default:
                    // Logs and returns null. EffectPlayer skips null clips, so an unmapped effect
                    // plays nothing.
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

            // Clones the prefab at Resources path "Services/Audio/AudioDict", renames the clone
            // "AudioDictionary" and takes its AudioDict component.
            GameObject go = Instantiate(Resources.Load("Services/Audio/AudioDict"), Vector3.zero, Quaternion.identity) as GameObject;
            go.name = "AudioDictionary";
            instance = go.GetComponent<AudioDict>();
            return instance;
        }
    }
}
