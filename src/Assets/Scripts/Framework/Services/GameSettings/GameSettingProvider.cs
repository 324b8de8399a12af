/*
 * Supplies the starting game setup and saves and restores the game in progress through the shared
 * key-value store. Awake builds the piece table from a bundled JSON resource, and that table
 * becomes the default game data. A boolean flag and a JSON string store the save; the flag decides
 * HasSavedGame when it exists.
 */
using Assets.Scripts.Framework.Util;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Data;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.GameSettings {
  internal class GameSettingProvider : GameSetting, Provider {
    const string SAVEGAME_KEY = "savegame_Savegame";
    const string UsingSavedGameKey = "useSavedGame";

    private PieceData[] _pieceDatas;

    public void Awake() {
      var pieceJson = Resources.Load<TextAsset>("Services/GameSettings/Pieces");

      // The resource must exist and parse, since its text and PieceDatas are used without checks.
      var pData = Json.Deserialize<PDataWrapper>(pieceJson.text);

      var pieceData = pData.PieceDatas;

      _pieceDatas = new PieceData[pieceData.Length];

      for (var i = 0; i < pieceData.Length; i++) {
        _pieceDatas[i] = new PieceData {
          Weight = pieceData[i].Weight,
          Piece = ParsePiece(pieceData[i].Piece),
        };
      }
    }

    public void Start() {
    }

    public void Destroy() {
    }

    public GameData GetDefaultGameData() {
      return new GameData {
        Pieces = _pieceDatas,
        InitialBlocks = new InitialBlock[0]
      };
    }

    public void SaveGame(GameData gameData, bool flush = true) {
      var json = Json.Serialize(gameData);

      ServiceLocator.GetDB().SetBool(UsingSavedGameKey, true, false);
      ServiceLocator.GetDB().SetString(SAVEGAME_KEY, json, flush);
    }

    public bool HasSavedGame() {
      // Once the flag has been written it alone decides, so after ClearSave this returns false;
      // only with no flag stored does it fall back to whether save data exists.
      if (ServiceLocator.GetDB().HasKey(UsingSavedGameKey)) {
        return ServiceLocator.GetDB().GetBool(UsingSavedGameKey);
      }

      return ServiceLocator.GetDB().HasKey(SAVEGAME_KEY);
    }

    public GameData GetSavedGameData() {
      var json = ServiceLocator.GetDB().GetString(SAVEGAME_KEY);

      // A missing save string gives fresh default data instead of null.
      return json == null ? GetDefaultGameData() : Json.Deserialize<GameData>(json);
    }

    public void ClearSave() {
      ServiceLocator.GetDB().SetBool(UsingSavedGameKey, false, false);
      ServiceLocator.GetDB().Remove(SAVEGAME_KEY);
    }

    // converts a string to a piece
    private static Type[][] ParsePiece(string piece) {
      // Tokens fill a 5-wide grid row by row: "1,0,0,0,0,1,1" gives row 0 as 1,0,0,0,0 and row 1
      // as 1,1 followed by default values, with rows 2 to 4 left null.
      var types = piece.Split(',');
      var pieceTypes = new Type[5][];

      for (var i = 0; i < types.Length; i++) {
        if (i%5 == 0) {
          pieceTypes[i/5] = new Type[5];
        }
        // Each number is cast to the Type enum with no range check, so an out-of-range number
        // keeps its numeric value.
        pieceTypes[i/5][i%5] = (Type) (int.Parse(types[i]));
      }

      return pieceTypes;
    }

    private class PDataWrapper {
      public PData[] PieceDatas;
    }

    private class PData {
      public string Piece;
      public int Weight;
    }
  }
}
