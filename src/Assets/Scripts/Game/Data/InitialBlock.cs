/*
 * Holds one block type to preset at grid coordinates X and Y.
 */
using Assets.Scripts.Game.Component.Blocks;

namespace Assets.Scripts.Game.Data
{
    public class InitialBlock
    {
        public Type Type;
        public int X, Y;

        public InitialBlock(Type type, int x, int y)
        {
            Type = type;
            X = x;
            Y = y;
        }
    }
}
