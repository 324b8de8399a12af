/*
 * Names every sound effect as a string constant; these are the exact keys AudioDict.GetEffectClip
 * accepts, so a value changed here must be changed there too.
 */
namespace BrataRen.Framework.Services.AudioService.Dictionary
{
    public class Effect
    {
        public const string CLICK = "click";

        public const string MOVE_FAIL = "move_fail";

        public const string MOVE_SUCCESS = "move_success";

        public const string NEW_BATCH = "new_batch";

        public const string BRICK_EXPLODE_1 = "brick_explode_1";

        /// <summary>
        /// This value has no underscore before 23, matching the case label in AudioDict.
        /// </summary>
        public const string BRICK_EXPLODE_23 = "brick_explode23";

        public const string BRICK_EXPLODE_4 = "brick_explode_4";

        public const string BRICK_EXPLODE_5 = "brick_explode_5";

        public const string GAMEOVER = "gameover";

        public const string GAMEOVER_HISCORE = "gameover_highscore";

        public const string NEW_RECORD = "new_record";

        public const string PLAY_BTN = "play_btn";
    }
}
