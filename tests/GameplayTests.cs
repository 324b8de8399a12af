using System.Linq;
using Assets.Scripts.Game.Component.Pieces;
using Assets.Scripts.Game.Data;
using BrataRen.Framework.Util;
using Xunit;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

[Collection("Engine")]
public class GameplayTests
{
    static Type[][] Piece(Type type, params string[] rows)
    {
        var piece = new Type[5][];
        for (int y = 0; y < 5; y++)
        {
            piece[y] = new Type[5];
            for (int x = 0; y < rows.Length && x < rows[y].Length; x++)
                piece[y][x] = rows[y][x] == '1' ? type : Type.Empty;
        }
        return piece;
    }

    // ---- the rules ----

    [Fact]
    public void GenerationFollowsTheWeights()
    {
        var catalogue = new[]
        {
            new PieceData { Piece = Piece(Type.Piece_1x1, "1"), Weight = 1 },
            new PieceData { Piece = Piece(Type.Piece_2x1, "11"), Weight = 0 },
            new PieceData { Piece = Piece(Type.Piece_3x3, "111", "111", "111"), Weight = 3 },
        };
        UnityEngine.Random.InitState(7);
        var generator = new PieceGenerator(catalogue);
        var drawn = Enumerable.Range(0, 4000).Select(_ => generator.GeneratePiece()).ToList();

        Assert.DoesNotContain(drawn, p => p == catalogue[1].Piece);
        int small = drawn.Count(p => p == catalogue[0].Piece), big = drawn.Count(p => p == catalogue[2].Piece);
        Assert.Equal(4000, small + big);
        Assert.InRange(big / (double)small, 2.6, 3.4);
    }

    [Fact]
    public void SaveFormatRoundTrips()
    {
        var data = new GameData
        {
            InitialBlocks = new[] { new InitialBlock(Type.Piece_LongCorner, 3, 7), new InitialBlock(Type.Piece_1x1, 0, 9) },
            Pieces = new[] { new PieceData { Piece = Piece(Type.Piece_2x2, "11", "11"), Weight = 3 } },
            CurrentPieces = new[] { Piece(Type.Piece_5x1, "11111"), null, Piece(Type.Piece_ShortCorner, "10", "11") },
            StartingScore = 1234,
            UsedRvContinue = true
        };

        string json = Json.Serialize(data);
        Assert.Contains("\"Type\":9", json);      // block kinds are kept as their numbers
        var back = Json.Deserialize<GameData>(json);

        Assert.Equal(new[] { (Type.Piece_LongCorner, 3, 7), (Type.Piece_1x1, 0, 9) }, back.InitialBlocks.Select(b => (b.Type, b.X, b.Y)));
        Assert.Equal(3, back.Pieces[0].Weight);
        Assert.Equal(data.Pieces[0].Piece, back.Pieces[0].Piece);
        Assert.Equal(3, back.CurrentPieces.Length);
        Assert.Equal(data.CurrentPieces[0], back.CurrentPieces[0]);
        Assert.Null(back.CurrentPieces[1]);
        Assert.Equal(data.CurrentPieces[2], back.CurrentPieces[2]);
        Assert.Equal(1234, back.StartingScore);
        Assert.True(back.UsedRvContinue);
    }
}
