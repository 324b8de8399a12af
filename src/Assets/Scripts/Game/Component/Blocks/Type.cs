namespace Assets.Scripts.Game.Component.Blocks
{
    // The kind of a block: the piece it came from picks its sprite. Empty (0) is no block, so new
    // arrays read as empty; the piece catalogue and saved games hold these values as numbers.
    public enum Type
    {
        Empty = 0,
        Piece_1x1 = 1,
        Piece_2x1 = 2,
        Piece_3x1 = 3,
        Piece_4x1 = 4,
        Piece_5x1 = 5,
        Piece_2x2 = 6,
        Piece_3x3 = 7,
        Piece_ShortCorner = 8,
        Piece_LongCorner = 9
    }
}
