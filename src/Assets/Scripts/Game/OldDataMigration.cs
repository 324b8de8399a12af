/*
 * Copies progress left in PlayerPrefs by an older build into the current game services, then
 * deletes each old key so it is read only once. CheckMigration is the single entry point: it
 * returns false at once if the database flag is already set. Otherwise it moves best score, theme,
 * ad removal and sound, rebuilds any saved board and pending pieces into fresh game data, and
 * starts the UI (and a game when a board was restored). It then copies the promotion values, sets
 * the flag and returns true. The three private helpers turn a saved color (an old color name or a
 * hex color) into an old color name, old color names into piece types, and character patterns into
 * 5x5 piece grids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Data;
using BrataRen.Framework.Util;
using UnityEngine;
using InitialBlock = Assets.Scripts.Game.Data.InitialBlock;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

namespace Assets.Scripts.Game
{
    public static class OldDataMigration
    {
        /// <summary>
        /// Database key whose true value marks the migration as done; it is written only at the
        /// very end of CheckMigration, so a run that throws before that point repeats on the next
        /// launch.
        /// </summary>
        private const string IS_OLD_DATA_MIGRATED = "is_old_data_migrated";

        static Dictionary<string, int> lookup;


        /// <summary>
        /// Maps the old save's color names to piece types; any unknown name, including a hex string
        /// left unmatched by the red-channel table in OldColorName, falls back to Piece_1x1.
        /// </summary>
        private static Type OldColorToType(string cubeColor)
        {
            switch (cubeColor)
            {
                case "COLOR0":
                    return Type.Piece_5x1;
                case "COLOR1":
                    return Type.Piece_4x1;
                case "COLOR2":
                    return Type.Piece_3x1;
                case "COLOR3":
                    return Type.Piece_2x1;
                case "COLOR4":
                    return Type.Piece_ShortCorner;
                case "COLOR5":
                    return Type.Piece_1x1;
                case "COLOR6":
                    return Type.Piece_2x2;
                case "COLOR7":
                    return Type.Piece_3x3;
                case "COLOR8": 
                    return Type.Piece_LongCorner;
                default:
                    return Type.Piece_1x1;
            }
        }
        
        /// <summary>
        /// The old color name of one saved color, as board cells and tray pieces both hold it.
        /// </summary>
        private static string OldColorName(string cell)
        {
            string blockColor;
            // A cell holds either an old color name or a hex color.
            // Substring(0, 5) throws on a non-empty cell shorter than five
            // characters, which ends the load through the catch.
            if (cell.Substring(0, 5) == "COLOR")
            {
                blockColor = cell;
            }
            else
            {
                // Hex colors are matched only by their red channel rounded
                // to three places; white, or a red value not in the table,
                // keeps the raw string, which OldColorToType then turns
                // into Piece_1x1.
                var parseColor = Util.HexToColor(cell);
                if (parseColor != Color.white)
                {
                    if (Math.Round(parseColor.r, 3) == 0.361)
                        blockColor = "COLOR8";
                    else if (Math.Round(parseColor.r, 3)==0.302)
                        blockColor = "COLOR7";
                    else if (Math.Round(parseColor.r, 3)==0.929)
                        blockColor = "COLOR2";
                    else if (Math.Round(parseColor.r, 3)==0.596)
                        blockColor = "COLOR6";
                    else if (Math.Round(parseColor.r, 3)==0.863)
                        blockColor = "COLOR0";
                    else if (Math.Round(parseColor.r, 3)==1)
                        blockColor = "COLOR3";
                    else if (Math.Round(parseColor.r, 3)==0.906)
                        blockColor = "COLOR1";
                    else if (Math.Round(parseColor.r, 3)==0.349)
                        blockColor = "COLOR4";
                    else if (Math.Round(parseColor.r, 3)==0.494)
                        blockColor = "COLOR5";
                    else
                        blockColor = cell;
                }
                else
                {
                    blockColor = cell;
                }
            }
            return blockColor;
        }

        /// <summary>
        /// Reads the pattern five characters per row, '1' meaning a filled cell, and fills rows
        /// from index 4 down to 0, so the first five characters become map[4]. Example: "11000"
        /// followed by twenty '0' characters puts type at map[4][0] and map[4][1] and Empty
        /// everywhere else. A row array is created only when that row's first character is reached,
        /// so a pattern shorter than 25 characters leaves the remaining rows null.
        /// </summary>
        private static Type[][] GetBlockFromCharacterArray(Type type, string pattern)
        {
            var items = pattern.ToCharArray();
            var map = new Type[5][];
            for (int i = 0; i < items.Length; ++i)
            {
                // i = 0..4 gives y = 4 and i = 20..24 gives y = 0, which flips the top-down string
                // into bottom-up rows.
                var y = 4 - i / 5;
                if(i%5==0)
                    map[y] = new Type[5];

                map[y][i%5] = items[i] == '1' ? type : Type.Empty;
            }

            return map;
        }
        
        
        /// <summary>
        /// Returns true only on the run that performs the migration; when the flag is already set
        /// it returns false without calling InitUi.
        /// </summary>
        public static bool CheckMigration()
        {
			Debug.Log("^^^^^ check migration "+BrataRen.Framework.Services.GameServices.GetDB().GetBool(IS_OLD_DATA_MIGRATED, false));
            if (BrataRen.Framework.Services.GameServices.GetDB().GetBool(IS_OLD_DATA_MIGRATED, false))
                return false;
            
            if(PlayerPrefs.HasKey("bestScore"))
            {
                var highScore = PlayerPrefs.GetInt("bestScore", 0);
                // The old best score replaces the current one only when it is higher, so a score
                // already earned in the new storage is never lowered; the old key is deleted
                // either way.
                if(highScore>BrataRen.Framework.Services.GameServices.GetHighScore().GetHighScore())
                    BrataRen.Framework.Services.GameServices.GetHighScore().NewScore(highScore);
                PlayerPrefs.DeleteKey("bestScore");
            }
            
            if(PlayerPrefs.HasKey("selectedTheme"))
            {
                var theme = PlayerPrefs.GetInt("selectedTheme", 0);
                // Only the value 1 switches to the night theme; any other stored value leaves the
                // current theme setting unchanged.
                if(theme == 1)
                {
                    BrataRen.Framework.Services.GameServices.GetSettings().SetSetting(SettingsType.THEME,
                        BrataRen.Framework.Services.Theme.Theme.NIGHT);
                }
                PlayerPrefs.DeleteKey("selectedTheme");
            }

            if (PlayerPrefs.HasKey("adsDeleted"))
            {
                var adsEnabled = PlayerPrefs.GetInt("adsDeleted", 0);
                if (adsEnabled == 1)
                {
                    // Ad removal is recorded in two places: a database flag and the ADS_ENABLED
                    // setting.
                    BrataRen.Framework.Services.GameServices.GetDB().SetBool("removed_ads_key", true, true);
                    BrataRen.Framework.Services.GameServices.GetSettings().SetSetting(SettingsType.ADS_ENABLED, false);
                }
                PlayerPrefs.DeleteKey("adsDeleted");
            }

            if (PlayerPrefs.HasKey("sndEnabled"))
            {
                // A missing value reads as 1, so only an explicit 0 turns sound effects off.
                var sndEnabled = PlayerPrefs.GetInt("sndEnabled", 1);
                if (sndEnabled == 0)
                    BrataRen.Framework.Services.GameServices.GetSettings().SetSetting(SettingsType.SFX, false);
                PlayerPrefs.DeleteKey("sndEnabled");
            }
            
            // The old save is one string: the score, then after a '|' 100 comma-separated cells,
            // then one further '|'-separated entry for each pending piece.
            if (PlayerPrefs.HasKey("saved.game"))
            {
                var loadedSuccessfully = false;
                // Starts from the default game data so any field the old save lacks keeps its
                // default value.
                var gameData = BrataRen.Framework.Services.GameServices.GetGameSettings().GetDefaultGameData();
                List<InitialBlock> initialBlocks = new List<InitialBlock>();
                // Three slots for pending pieces; a slot with no matching entry stays null.
                var currentPieces = new Type[3][][];
                
                // Any parse failure here, such as a bad number, too few cells or a short cell
                // string, lands in the catch and discards the whole board.
                try
                {
                    var gameString = PlayerPrefs.GetString("saved.game", String.Empty);
                    
                    // An empty or whitespace-only string leaves loadedSuccessfully false, so no
                    // game is started from it.
                    if (gameString.Trim().Length > 0)
                    {
                        var parts = gameString.Split('|');
                        gameData.StartingScore = Int32.Parse(parts[0]);
                        var blocks = parts[1].Split(',');
                        int k = 0;
                        // Cells are read row by row: k = i * 10 + j, so cell 23 becomes row 2,
                        // column 3. Empty cells add no block but still advance k.
                        for (int i = 0; i < 10; i++)
                        {
                            for (int j = 0; j < 10; j++)
                            {
                                if (!blocks[k].Equals(string.Empty))
                                {
                                    initialBlocks.Add(new InitialBlock(OldColorToType(OldColorName(blocks[k])),i,j));
                                }

                                k++;
                            }
                        }

                        for(int i=2;i<parts.Length;++i)
                        {
                            // Each entry has the form "patterns&color:index:count": the part
                            // before the first ':' splits on '&' into comma-separated patterns and
                            // a saved color (an old color name or a hex color).
                            var piece = parts[i].Split(':');
                            var patternsAndColor = piece[0].Split('&');
                            var type = OldColorToType(OldColorName(patternsAndColor[1]));
                            var blockMaps = patternsAndColor[0].Split(',');

                            // Uses the pattern at position piece[1] when it is in range, otherwise
                            // the first one; with three patterns and piece[1] = 5 the first
                            // pattern is used.
                            string selectedMap = blockMaps.Length>0? blockMaps[0]:null;
                            if (blockMaps.Length > int.Parse(piece[1]))
                                selectedMap = blockMaps[int.Parse(piece[1])];

                            if (selectedMap != null)
                            {
                                var index = 0;
                                var moveCount = float.Parse(piece[2]);
                                // The count picks the slot: 0 or less gives slot 0, above 0 and
                                // below 4 gives slot 1, 4 or more gives slot 2; for example 2.5
                                // lands in slot 1. Two entries that pick the same slot leave only
                                // the later one.
                                if (moveCount > 0 && moveCount < 4)
                                    index = 1;
                                else if(moveCount>=4)
                                    index = 2;

                                currentPieces[index] = GetBlockFromCharacterArray(type, selectedMap);
                            }
                        }
                        
                        loadedSuccessfully = true;
                    }
                }
                catch (System.Exception)
                {
                    loadedSuccessfully = false;
                }

                // The old key is removed whether or not parsing worked, so a save that fails to
                // parse is dropped rather than retried.
                PlayerPrefs.DeleteKey("saved.game");
                if (loadedSuccessfully)
                {
                    // ClearSave runs before the restored blocks and pieces are placed into
                    // gameData and passed to StartGame.
                    BrataRen.Framework.Services.GameServices.GetGameSettings().ClearSave();
                    gameData.InitialBlocks = initialBlocks.ToArray();
                    gameData.CurrentPieces = currentPieces;
                    // InitUi(true) is used only when a board is restored and is followed by
                    // StartGame with the migrated data; both other branches call InitUi(false) and
                    // start nothing.
                    Game.GetInstance().InitUi(true);
					Debug.Log("^^^^^ check migration InitUi  ");
                    Game.GetInstance().StartGame(null, gameData, false);
                }
                else
                {
                    Game.GetInstance().InitUi(false);
					Debug.Log("^^^^^ check migration loadedSuccessfully false  ");
                }
            }
            else
            {
                Game.GetInstance().InitUi(false);
				Debug.Log("^^^^^ check migration saved game false  ");
            }
            
            //promomanager prefs
            if (PlayerPrefs.HasKey("promoVersion"))
                PromoManager.Version = PlayerPrefs.GetInt("promoVersion");

            if (PlayerPrefs.HasKey("promoCurrentVersion"))
                PromoManager.CurrentVersion = PlayerPrefs.GetInt("promoCurrentVersion");

            if (PlayerPrefs.HasKey("currentDecoration"))
                PromoManager.CurrentDecoration = PlayerPrefs.GetInt("currentDecoration");

            if (PlayerPrefs.HasKey("lastWelcome"))
                PromoManager.LastWelcomeMessage = PlayerPrefs.GetString("lastWelcome");

            if (PlayerPrefs.HasKey("promoIOSURL"))
                PromoManager.IOSURL = PlayerPrefs.GetString("promoIOSURL");

            if (PlayerPrefs.HasKey("promoAndroidURL"))
                PromoManager.AndroidURL = PlayerPrefs.GetString("promoAndroidURL");

            if (PlayerPrefs.HasKey("promoIconURL"))
                PromoManager.IconURL = PlayerPrefs.GetString("promoIconURL");

            if (PlayerPrefs.HasKey("promoPictureURL"))
                PromoManager.PictureURL = PlayerPrefs.GetString("promoPictureURL");

            
            // Every promotion key is deleted, whether or not it was present, after each present
            // one has been copied into PromoManager.
            PlayerPrefs.DeleteKey("promoVersion");
            PlayerPrefs.DeleteKey("promoCurrentVersion");
            PlayerPrefs.DeleteKey("currentDecoration");
            PlayerPrefs.DeleteKey("lastWelcome");
            PlayerPrefs.DeleteKey("promoIOSURL");
            PlayerPrefs.DeleteKey("promoAndroidURL");
            PlayerPrefs.DeleteKey("promoIconURL");
            PlayerPrefs.DeleteKey("promoPictureURL");
            
            Debug.Log("^^^^^ check migration set true ");
            // The flag is set last, so a completed run is never repeated on later launches.
            BrataRen.Framework.Services.GameServices.GetDB().SetBool(IS_OLD_DATA_MIGRATED, true, true);
            return true;
        }
        
    }
}
