/*
 * Listens on the bus for BlockKill and DestroyLine and sends each event to its handler by topic.
 * The line handler reads the "strings" list of completed rows and columns that Grid publishes and
 * branches on how many there were.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;

namespace Assets.Scripts.Game.Component.Controllers
{
    internal class AchievementsController : Subscriber
    {
        private readonly MessageBus _messageBus;

        public AchievementsController(MessageBus messageBus)
        {
            _messageBus = messageBus;
            _messageBus.Subscribe(Topic.DestroyLine, this);
            _messageBus.Subscribe(Topic.BlockKill, this);
        }

        public void OnEvent(Event anEvent)
        {
            switch (anEvent.Topic)
            {
                case Topic.BlockKill:
                    OnBlockDestroy(anEvent);
                    break;
                case Topic.DestroyLine:
                    OnLineDestroy(anEvent);
                    break;
            }
        }

        private void OnBlockDestroy(Event anEvent)
        {
        }

        private void OnLineDestroy(Event anEvent)
        {
            // The cast matches the List<List<GridBlock>> that Grid.HitBlocks puts under this key.
            var rows = (List<List<GridBlock>>) anEvent.Data["strings"];

            switch (rows.Count)
            {
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
            }
        }
    }
}
