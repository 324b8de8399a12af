/*
 * Logs game events into a session file and later replays them in a replay scene, capturing
 * screenshots into an animated GIF. During play, OnMessageBusEvent turns each bus event into a
 * coroutine that appends one JSON entry to the shared static writer. Score updates are held back
 * and written just before the next block or line entry, or at Destroy. RecordGIF reads the file
 * back, redraws each action with short animations, captures frames, then encodes them through
 * GIFGenerator. The static writer, score queue, GIF instance and cancel flag are shared by all
 * these calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;
using Assets.Scripts.Game.Component.Pieces;
using Assets.Scripts.Game.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Event = Assets.Scripts.Game.Component.MBus.Event;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

public class TenTenReplay
{

	private static StreamWriter Writer;

	private static string SessionPath = Path.Combine(Application.persistentDataPath, "replay.json");

	private static GIFGenerator GIF;

	private static bool CancelRecord;

	/// <summary>
	/// These numeric values are written to the session file and parsed back by RecordGIF, so
	/// changing them breaks files written earlier.
	/// </summary>
	private enum ActionType
	{
		NONE = 0,
		SCORE = 1,
		ADD_BLOCKS = 2,
		REMOVE_LINE = 3,
		PIECE_TRAY_NEW = 4,
		PIECE_TRAY_REMOVE = 5
	}

	private enum RemoveLineDirection
	{
		NONE = 0,
		HORIZONTAL = 1,
		VERTICAL = 2
	}

	/// <summary>
	/// Holds the newest score until CheckScoreQueue writes it; if the score changes from 10 to 25
	/// between placements, only 25 is recorded.
	/// </summary>
	private static int LastScore = 0;

	private static bool ScoreQueued = false;

	private class BlockGroup
	{
		public Type Type;

		public List<int[]> Positions = new List<int[]>();
	}
	
	/// <summary>
	/// Opens the session file in append mode, so a writer lazily reopened here continues the
	/// existing session instead of replacing it.
	/// </summary>
	private static void Init()
	{
		if (Writer == null)
		{
			Writer = new StreamWriter(SessionPath, true, Encoding.UTF8);
			Writer.AutoFlush = false;
		}
	}

	private static void AppendData(ActionType type, object data)
	{
		Init();
		// Each entry is a two-item JSON array followed by a comma, for example [1,25], so the file
		// is a list of entries without the outer brackets.
		Writer.Write($"{JsonConvert.SerializeObject(new object[2] { (int)type, data })},");
		Writer.Flush();
	}

	/// <summary>
	/// Each handler runs as a coroutine on the Game instance.
	/// </summary>
	public static void OnMessageBusEvent(Event e)
	{
		Init();
		switch (e.Topic)
		{
		case Topic.PieceTrayNew:
			Game.GetInstance().StartCoroutine(PieceTrayNew((PieceTray)e.Origin));
			break;
		case Topic.PieceTrayRemove:
			Game.GetInstance().StartCoroutine(PieceTrayRemove((int)e.Data["index"]));
			break;
		case Topic.BlocksPlace:
			Game.GetInstance().StartCoroutine(AddBlocks(e.Data["blocks"] as Block[]));
			break;
		case Topic.DestroyLine:
			Game.GetInstance().StartCoroutine(RemoveLines(e.Data["strings"] as List<List<GridBlock>>));
			break;
		case Topic.ScoreUpdate:
			Game.GetInstance().StartCoroutine(UpdateScore((int)e.Data["score"]));
			break;
		}
	}

	/// <summary>
	/// Init guarantees a writer exists, so the old one is always flushed, closed and its file
	/// deleted before a fresh file is created in overwrite mode. Score state and the GIF are reset
	/// with it.
	/// </summary>
	public static IEnumerator NewSession()
	{
		Init();
		if (Writer != null)
		{
			Writer.Flush();
			Writer.Dispose();
			Writer.Close();
			File.Delete(SessionPath);
		}
		
		Writer = new StreamWriter(SessionPath, false, Encoding.UTF8);
		Writer.AutoFlush = false;
		LastScore = 0;
		ScoreQueued = false;
		GIF = null;
		yield return null;
	}

	private static IEnumerator PieceTrayNew(PieceTray pieceTray)
	{
		List<object[]> data = new List<object[]>();
		Piece[] pieces = pieceTray.GetCurrentPieceObjects();
		foreach (Piece piece in pieces)
		{
			if (piece != null)
			{
				Block[] blocks = piece.GetBlocks();
				// The type of the first block stands for the whole piece. A missing piece is
				// written as null so each entry keeps the index of its tray slot, which the replay
				// uses as the slot index.
				Type blockType = blocks[0].GetBlockType();
				List<int[]> positions = new List<int[]>();
				foreach (Block block in blocks)
				{
					positions.Add(new int[2] { block.GetX(), block.GetY() });
				}
				data.Add(new object[2] { (int)blockType, positions });
			}
			else
			{
				data.Add(null);
			}
		}
		AppendData(ActionType.PIECE_TRAY_NEW, data);
		yield return null;
	}
	
	private static IEnumerator PieceTrayRemove(int index)
	{
		AppendData(ActionType.PIECE_TRAY_REMOVE, index);
		yield return null;
	}

	private static IEnumerator AddBlocks(Block[] blocks)
	{
		Init();
		// Flushing the queued score first keeps it ahead of this placement in the file.
		yield return Game.GetInstance().StartCoroutine(CheckScoreQueue());

		Type type = blocks[0].GetBlockType();
		List<int[]> positions = new List<int[]>();
		foreach (Block block in blocks)
		{
			positions.Add(new int[2] { block.GetX(), block.GetY() });
		}
		AppendData(ActionType.ADD_BLOCKS, new object[2] { (int)type, positions });
		yield return null;
	}

	private static IEnumerator RemoveLines(List<List<GridBlock>> strings)
	{
		Init();
		yield return Game.GetInstance().StartCoroutine(CheckScoreQueue());

		foreach (List<GridBlock> line in strings)
		{
			RemoveLineDirection direction = RemoveLineDirection.NONE;
			int lineIndex = 0;
			// Compares the first two blocks, so each line needs at least two. Equal X means a
			// column and records X; equal Y means a row and records Y. When both match, the later
			// check makes it horizontal.
			if (line[0].GetX() == line[1].GetX())
			{
				direction = RemoveLineDirection.VERTICAL;
				lineIndex = line[0].GetX();
			}
			if (line[0].GetY() == line[1].GetY())
			{
				direction = RemoveLineDirection.HORIZONTAL;
				lineIndex = line[0].GetY();
			}
			if (direction != RemoveLineDirection.NONE)
			{
				AppendData(ActionType.REMOVE_LINE, new object[2] { lineIndex, (int)direction });
			}
		}
		yield return null;
	}

	private static IEnumerator UpdateScore(int score)
	{
		Init();
		LastScore = score;
		ScoreQueued = true;
		yield return null;
	}

	/// <summary>
	/// Writes at most one SCORE entry per queued value and clears the flag, so repeated calls add
	/// nothing until UpdateScore runs again.
	/// </summary>
	private static IEnumerator CheckScoreQueue()
	{
		Init();
		if (!ScoreQueued)
		{
			yield break;
		}
		ScoreQueued = false;
		AppendData(ActionType.SCORE, LastScore);
		yield return null;
	}

	public static IEnumerator Destroy()
	{
		if (Writer != null)
		{
			// Writes any score still queued before the writer is closed and cleared.
			yield return Game.GetInstance().StartCoroutine(CheckScoreQueue());
			Writer.Flush();
			Writer.Dispose();
			Writer.Close();
			Writer = null;
		}
		yield return null;
	}

	public static Texture2D[] GetFrames()
	{
		if (GIF == null)
		{
			return new Texture2D[0];
		}

		return GIF.GetFrames();
	}

	public static void ReleaseFrames()
	{
		if (GIF == null)
		{
			return;
		}
		GIF.Destroy();
	}

	public static IEnumerator CancelRecording()
	{
		CancelRecord = true;
		yield return null;
	}

	/// <summary>
	/// Stops the GIF file first, then closes the session writer through Destroy.
	/// </summary>
	private static IEnumerator CanceledRecording()
	{
		if (GIF != null)
		{
			yield return Game.GetInstance().StartCoroutine(GIF.Cancel());
		}
		yield return Game.GetInstance().StartCoroutine(Destroy());
		yield return null;
	}

	public static IEnumerator RecordGIF(Action<float> OnProgress, Action<int, Texture2D, bool> OnFrameReady, Action<bool, string> OnComplete)
	{
		CancelRecord = false;
		string replayData = File.ReadAllText(SessionPath);
		// Strips the trailing comma and adds brackets: "[1,25],[3,[4,1]]," becomes
		// "[[1,25],[3,[4,1]]]".
		if (replayData.EndsWith(","))
		{
			replayData = replayData.Substring(0, replayData.Length - 1);
		}
		JArray actions = JArray.Parse("[" + replayData + "]");
		string path = Path.Combine(Application.persistentDataPath, "animation.gif");
		GIF = new GIFGenerator(path, 200, GIFGenerator.GIFRepeat.REPEAT);
		TenTenReplayScene.Create();
		// The scene is created invisible.
		TenTenReplayScene.Singleton.CanvasGroup.alpha = 0f;
		int framesCount = actions.Count;
		int frameIndex = 0;
		OnProgress(0f);
		yield return null;
		ActionType lastAction = ActionType.NONE;
		int skip = 0;
		IEnumerator<JToken> enumerator = actions.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				JArray action = (JArray)enumerator.Current;
				if (CancelRecord)
				{
					Game.GetInstance().StartCoroutine(CanceledRecording());
					yield break;
				}
				ActionType type = (ActionType)(int)action[0];
				// lastAction is only updated for processed entries, so after a REMOVE_LINE the
				// next three entries are skipped and the fourth is processed with skip reset.
				// Skipped entries do not advance frameIndex.
				if (lastAction == ActionType.REMOVE_LINE && skip < 3)
				{
					skip++;
					continue;
				}
				skip = 0;
				if (type == ActionType.PIECE_TRAY_NEW)
				{
					JArray data = (JArray)action[1];
					TenTenReplayScene scene = TenTenReplayScene.Singleton;
					for (int i = 0; i < data.Count; i++)
					{
						// Null tray slots are skipped while i still advances, keeping data indexes
						// matched to scene.Pieces.
						if (!(data[i] is JArray pieceData))
						{
							continue;
						}
						Piece piece = ((PieceInfo)scene.Pieces[i]).Piece;
						foreach (JArray position in (JArray)pieceData[1])
						{
							YieldInstruction waitForSeconds = new WaitForSeconds(0.03f);
							Block block = piece.AddBlock((Type)(int)pieceData[0], Color.white, false);
							block.SetPosition((int)position[0], (int)position[1]);
							// Each block is hidden, then shown after the wait, so it pops in one
							// at a time.
							block.SetVisible(false, true);
							yield return waitForSeconds;
							block.SetVisible(true, true);
						}
					}
					yield return Game.GetInstance().StartCoroutine(TakeScreenshot());
				}
				else if (type == ActionType.PIECE_TRAY_REMOVE)
				{
					int pieceIndex = (int)action[1];
					TenTenReplayScene scene = TenTenReplayScene.Singleton;
					scene.Pieces[pieceIndex].Clear();
					yield return Game.GetInstance().StartCoroutine(TakeScreenshot());
				}
				else if (type == ActionType.ADD_BLOCKS)
				{
					JArray data = (JArray)action[1];
					Type blockType = (Type)(int)data[0];
					foreach (JArray position in (JArray)data[1])
					{
						YieldInstruction waitForSeconds = new WaitForSeconds(0.05f);
						GridBlock gridBlock = TenTenReplayScene.Singleton.Grid.GetBlockXY((int)position[0], (int)position[1]);
						gridBlock.SetBackgroundVisible(true);
						gridBlock.SetType(blockType, Color.white, Explosion: false, 0f, Tween: true);
						gridBlock.SetVisibility(false);
						yield return null;
						gridBlock.SetVisibility(true);
						yield return waitForSeconds;
					}
					yield return Game.GetInstance().StartCoroutine(TakeScreenshot());
				}
				else if (type == ActionType.REMOVE_LINE)
				{
					int lineIndex = (int)((JArray)action[1])[0];
					RemoveLineDirection direction = (RemoveLineDirection)(int)((JArray)action[1])[1];
					// Horizontal clears row lineIndex across x 0 to 9 and vertical clears column
					// lineIndex across y 0 to 9, capturing a frame after each cell, so one line
					// gives ten frames.
					if (direction != RemoveLineDirection.VERTICAL)
					{
						if (direction == RemoveLineDirection.HORIZONTAL)
						{
							for (int x = 0; x < 10; x++)
							{
								GridBlock gridBlock = TenTenReplayScene.Singleton.Grid.GetBlockXY(x, lineIndex);
								if (gridBlock != null)
								{
									gridBlock.SetType(Type.NONE, Color.white, Explosion: false, 0f, Tween: false);
								}
								yield return Game.GetInstance().StartCoroutine(TakeScreenshot());
							}
						}
					}
					else
					{
						for (int y = 0; y < 10; y++)
						{
							GridBlock gridBlock = TenTenReplayScene.Singleton.Grid.GetBlockXY(lineIndex, y);
							if (gridBlock != null)
							{
								gridBlock.SetType(Type.NONE, Color.white, Explosion: false, 0f, Tween: false);
							}
							yield return Game.GetInstance().StartCoroutine(TakeScreenshot());
						}
					}
				}
				else if (type == ActionType.SCORE)
				{
					// Score entries change the statistics display without capturing a frame; the
					// new score appears in the next captured frame.
					int score = (int)action[1];
					TenTenReplayScene.Singleton.Statistics.UpdateScore(score);
				}
				frameIndex++;
				Texture2D[] frames = GIF.GetFrames();
				// Passes the latest captured texture, or null before any capture, and flags when
				// frameIndex reaches the entry count.
				OnFrameReady(frameIndex, (frames.Length > 0) ? frames[frames.Length - 1] : null, frameIndex == framesCount);
				// Replay covers the first 30 percent of progress: entry 5 of 10 reports 15.
				OnProgress(frameIndex * 30f / framesCount);
				yield return null;
				lastAction = type;
			}
			// The last frame is captured with a longer delay than the regular frames.
			yield return Game.GetInstance().StartCoroutine(TakeScreenshot(last: true));
			yield return Game.GetInstance().StartCoroutine(GIF.Finish(delegate(float progress)
			{
				if (CancelRecord)
				{
					Game.GetInstance().StartCoroutine(CanceledRecording());
				}
				else
				{
					// Maps encoding progress into the remaining 70 percent: encoder progress 50
					// reports 65.
					OnProgress(30f + 70f * progress / 100f);
				}
			}, delegate(bool error, string outputPath)
			{
				// The session file is kept when an error is reported, so it can be read again.
				if (!error)
				{
					File.Delete(SessionPath);
				}
				OnComplete(error, outputPath);
			}));
		}
		finally
		{
			if (enumerator != null)
			{
				enumerator.Dispose();
			}
		}
	}

	private static IEnumerator TakeScreenshot()
	{
		yield return Game.GetInstance().StartCoroutine(TakeScreenshot(last: false));
	}

	private static IEnumerator TakeScreenshot(bool last)
	{
		yield return Game.GetInstance().StartCoroutine(TenTenReplayScene.GetScreenshot(delegate(Texture2D texture)
		{
			GIF.AddFrame(texture, last ? 1500 : 200);
		}));
	}
}
