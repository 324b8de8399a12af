/*
 * Builds default game data from piece definitions in a JSON resource, and saves, loads and clears
 * one serialized game through the persistence service. Awake turns each piece string into a grid
 * of block types with its weight, and save state is kept as a flag key plus a JSON string key.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Data;
using BrataRen.Framework.Util;
using UnityEngine;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

namespace BrataRen.Framework.Services.GameSettings
{
    class GameSettingProvider : IGameSetting
    {
        private const string SAVEGAME_KEY = "savegame_Savegame";
        private const string USING_SAVEDGAME = "useSavedGame";
        /// <summary>
        /// Filled in Awake; every GetDefaultGameData result shares this same array.
        /// </summary>
        private PieceData[] _pieceDatas;

        public void Awake()
        {
            TextAsset piecesAsset = Resources.Load<TextAsset>("Services/GameSettings/Pieces");
            PDataWrapper wrapper = Json.Deserialize<PDataWrapper>(piecesAsset.text);

            PData[] pDatas = wrapper.PieceDatas;

            _pieceDatas = new PieceData[pDatas.Length];
            for (int i = 0; i < pDatas.Length; i++)
            {
                _pieceDatas[i] = new PieceData
                {
                    Weight = pDatas[i].Weight,
                    Piece = ParsePiece(pDatas[i].Piece),
                };
            }
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public GameData GetDefaultGameData()
        {
            return new GameData
            {
                Pieces = _pieceDatas,
                InitialBlocks = new InitialBlock[0],
                StartingScore = 0,
				UsedRvContinue = false,
            };
        }

        public void SaveGame(GameData gameData, bool flush = true)
        {
            string data = Json.Serialize(gameData);
            // The flag is set with false and the save string with the caller's flush value.
            GameServices.GetDB().SetBool(USING_SAVEDGAME, true, false);
            GameServices.GetDB().SetString(SAVEGAME_KEY, data, flush);
        }

        /// <summary>
        /// The flag decides when it exists, so after ClearSave no save is reported; without the
        /// flag, the presence of the save key decides.
        /// </summary>
        public bool HasSavedGame()
        {
            if (GameServices.GetDB().HasKey(USING_SAVEDGAME))
                return GameServices.GetDB().GetBool(USING_SAVEDGAME, false);
            return GameServices.GetDB().HasKey(SAVEGAME_KEY);
        }

        public GameData GetSavedGameData()
        {
            string data = GameServices.GetDB().GetString(SAVEGAME_KEY, null);
            // A missing save yields fresh default data instead of null.
            return data == null ? GetDefaultGameData() : Json.Deserialize<GameData>(data);
        }

        public void ClearSave()
        {
            GameServices.GetDB().SetBool(USING_SAVEDGAME, false, false);
            GameServices.GetDB().Remove(SAVEGAME_KEY);
        }

        /// <summary>
        /// Comma-separated integers fill the grid five to a row: token i goes to row i/5, column
        /// i%5, so token 7 lands at row 1, column 2. Rows no token reaches stay null.
        /// </summary>
        private static Type[][] ParsePiece(string piece)
        {
            string[] strToken = piece.Split(',');
            Type[][] parsed = new Type[5][];
            for (int i = 0; i < strToken.Length; i++)
            {
                // A new row array starts at each multiple of five.
                if (i % 5 == 0)
                    parsed[i / 5] = new Type[5];
                parsed[i / 5][i % 5] = (Type) int.Parse(strToken[i]);
            }
            return parsed;
        }

        private class PData
        {
            public string Piece;
            public int Weight;
        }

        private class PDataWrapper
        {
            public PData[] PieceDatas;
        }
    }
}
