/*
 * Keeps the running score from bus events. Placed pieces add one point per block, cleared lines
 * add a growing combo bonus, and AddScore events add any given amount. Every change goes through
 * AddScore, which publishes the new total as ScoreUpdate. The first time the score reaches 1000,
 * AddScore also stores a flag and reports a game event through the board.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;
using BrataRen.Framework.Services;

namespace Assets.Scripts.Game.Component.Controllers
{
    internal class ScoreController : Subscriber
    {
        private const string PASS_1000_SCORE_TRACKED = "Pass1000ScoreTracked";

        private readonly MessageBus _messageBus;

        private int _score;
        /// <summary>
        /// Loaded from the DB, so the 1000-point event fires once across all sessions, not once per
        /// game.
        /// </summary>
        private bool pass1000ScoreTracked;

        Board board;

        public ScoreController(MessageBus messageBus, int startingScore, Board board)
        {
            _messageBus = messageBus;
            _messageBus.Subscribe(Topic.BlocksPlace, this);
            _messageBus.Subscribe(Topic.BlockKill, this);
            _messageBus.Subscribe(Topic.DestroyLine, this);
            _messageBus.Subscribe(Topic.AddScore, this);
            // board must be assigned before AddScore, since a starting score of 1000 or more
            // reports through it at once. Even a starting score of zero publishes a ScoreUpdate.
            this.board = board;
            pass1000ScoreTracked = GameServices.GetDB().GetBool(PASS_1000_SCORE_TRACKED);

            AddScore(startingScore);
        }


        public void OnEvent(Event anEvent)
        {
            switch (anEvent.Topic)
            {
                case Topic.BlocksPlace:
                    OnBlocksPlace(anEvent);
                    break;
                case Topic.BlockKill:
                    OnBlockDestroy(anEvent);
                    break;
                case Topic.DestroyLine:
                    OnLineDestroy(anEvent);
                    break;
                case Topic.AddScore:
                    OnAddScore(anEvent);
                    break;
            }
        }


        public int GetScore()
        {
            return _score;
        }


        private void OnLineDestroy(Event anEvent)
        {
            var rows = (List<List<GridBlock>>) anEvent.Data["strings"];
            var combo = 0;
            // Each cleared line is worth 10 plus 10 for every line before it: 3 lines give 30 + 0
            // + 10 + 20 = 60.
            var points = rows.Count * 10;

            foreach (var row in rows)
            {
                points += combo * 10;
                combo += 1;
            }

            AddScore(points);
        }

        private void OnBlocksPlace(Event anEvent)
        {
            var blocks = anEvent.Data["blocks"] as Block[];
            // One point per block of the placed piece; the event data must hold a Block[] under
            // "blocks".
            AddScore(blocks.Length);
        }

        private void OnBlockDestroy(Event anEvent)
        {
        }

        private void OnAddScore(Event anEvent)
        {
            AddScore((int) anEvent.Data["score"]);
        }


        private void AddScore(int points)
        {
            _score += points;
            IDictionary<string, object> args = new Dictionary<string, object>();
            args.Add("score", _score);
            _messageBus.Publish(new Event(Topic.ScoreUpdate, this, args));

            if (_score >= 1000 && !pass1000ScoreTracked)
            {
                pass1000ScoreTracked = true;
                GameServices.GetDB().SetBool(PASS_1000_SCORE_TRACKED, true);

                board.SendGameEvent("1000_score_reached", board.durationManager.GetTotalGameDuration());
            }
        }
    }
}
