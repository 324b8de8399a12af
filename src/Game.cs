/*
 * Runs one play session of a block-placement puzzle. Each frame it reads touch or mouse input,
 * picks a brick on layer 9, eases it toward the pointer, and on release asks the grid to merge it.
 * A merged brick leaves the tray of three. An empty tray deals a fresh random batch, and if no
 * remaining brick fits anywhere the game ends. Score is added at once but shown through a tween
 * that ends in setScore, which also stores the best score. After each placement that does not end
 * the game, the score, grid and tray are written as one string under "saved.game", which restart
 * reloads when present.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Game : MonoBehaviour {

	/// <summary>
	/// When true, Update takes no new input, and a brick already held is placed as if it were
	/// released.
	/// </summary>
	public static bool UI_ENABLED = false;
	private static float gridWidth = 10;
	private static float gridHeight = 10;
	/// <summary>
	/// Scale applied to tray bricks; restart shrinks it when three five-cube bricks plus two gaps
	/// would be wider than the screen.
	/// </summary>
	public static float BRICKSCALE = .7f;
	/// <summary>
	/// Lerp rate for the dragged brick; Awake replaces the initial value with 25.
	/// </summary>
	private static float dragSpeed = 15f;

	/// <summary>
	/// Assigned in Awake; Grid reaches the running game through it to add score.
	/// </summary>
	public static Game current;
	Vector3 dragStart = Vector3.zero;
	/// <summary>
	/// Subtracted from the pointer's world point while dragging; its z is recomputed from each
	/// brick's size when the brick is picked.
	/// </summary>
	Vector3 dragOffset = new Vector3(0,0,-1.75f);

	public Material[] brickMaterials;

	private List<Brick> bricks;

	bool isTouched;
	Vector3 touchPos;
	Vector3 projectedPos;
	Brick draggedBrick;
	Ray ray;
	RaycastHit hit;
		
	Grid grid;
	int score;
	int maxScore;
	Rect screen;
	/// <summary>
	/// World width of a five-cube brick and of the whole three-slot tray; restart multiplies both
	/// by BRICKSCALE.
	/// </summary>
	private float maxBrickWidth,bricksWidth;

	bool recordTrigger;

	/// <summary>
	/// The running score animation; addScore cancels it before starting a new one.
	/// </summary>
	LTDescr scoreTween;
	int targetScore;
	/// <summary>
	/// Value the label animation starts from; it changes only in setScore.
	/// </summary>
	int tweeningScore;

	bool gameOver;

	/// <summary>
	/// Lets the first batch after clearBoard deal without the new-batch sound.
	/// </summary>
	bool firstBatchSkipped;

	void Awake(){
		Application.targetFrameRate = 30;
		current = this;
		dragSpeed = 25f;
	}

	internal void end(){
		if(!gameOver){
			endGameEvent();
			gameOver = true;
			BannerManager.triggerGameEnd();
		}
	}

	/// <summary>
	/// The real score grows at once, while the label tweens from tweeningScore. Duration scales
	/// with points, so placing 4 cubes takes 0.2 s, and line clears use a fixed 0.57 s. Cancelling
	/// first means rapid calls restart from the last settled value and end on the newest total.
	/// </summary>
	internal void addScore(int score, bool hasExplosion=false) {
		this.score += score;
		targetScore = this.score;

		// cancel original tween
		if(scoreTween != null){
			scoreTween.cancel();
		}

		// create score update tween
		scoreTween = LeanTween.value(gameObject, onScoreUpdate, (float)tweeningScore, (float)targetScore, hasExplosion ? 0.57f : 0.05f * score).setDelay(.1f).setEase(LeanTweenType.easeOutQuad);
		scoreTween.setOnComplete(onScoreTweenComplete);
	}

	private void onScoreUpdate(float score){
		if(UIManager.Instance){
			UIManager.Instance.lblScore.text = Mathf.RoundToInt(score) + "";
		}
	}

	private void onScoreTweenComplete(){
		setScore(targetScore);
	}

	/// <summary>
	/// The record sound plays at most once per game and not when the stored best was 0. maxScore is
	/// not raised here, so the best label and postHighScore keep comparing against the best read at
	/// restart.
	/// </summary>
	internal void setScore(int score){
		tweeningScore = score;

		if(score > maxScore){
			if(!recordTrigger && maxScore != 0){
				recordTrigger = true;
				Audio.Instance().PlayEffect(Effect.NEW_RECORD);
			}
			PlayerPrefs.SetInt("bestScore", score);
			PlayerPrefs.Save();
		}
		this.score = score;
		if(UIManager.Instance){
			UIManager.Instance.lblScore.text = score + "";
			UIManager.Instance.lblMaxScore.text = maxScore + "";
		}
	}

	internal int getLastScore(){
		return score;
	}

	internal void restart(){
		gameOver = false;

		BannerManager.triggerGameStart();
		NotificationManager.setPlaying(true);
		clearBoard();

		recordTrigger = false;

		// Layout is worked out only on the first restart; later restarts reuse the grid and tray
		// metrics.
		if(grid == null){
			screen = BrataRen.Utility.Tool.getScreen(camera ,25f);
			maxBrickWidth = Brick.CUBESIZE * 5;
			// Three five-cube slots plus two one-cube gaps; with CUBESIZE 1 that is 5*3+2 = 17
			// units before scaling.
			bricksWidth = maxBrickWidth * 3 + Brick.CUBESIZE * 2;

			// The shrink targets 90% of the screen width, for example 17 units on a 10-unit-wide
			// screen gives BRICKSCALE 9/17.
			if(bricksWidth * BRICKSCALE > screen.width){
				BRICKSCALE = screen.width * .9f / bricksWidth;
			}


			maxBrickWidth *= BRICKSCALE;
			bricksWidth *= BRICKSCALE;

			Vector2 gridSize = new Vector2( Grid.gridSize * gridWidth,Grid.gridSize * gridHeight);
			Vector3 gridPos = Vector3.zero;
			gridPos.x = screen.x + (screen.width - gridSize.x) / 2;
			float topZ = screen.y  -  screen.height / 10;
			float bottomZ = screen.height - screen.height / 10 - Brick.CUBESIZE * 7 * BRICKSCALE;
			// Grid depth comes from the top margin and the room left above the tray, which is
			// seven scaled cubes plus a tenth of the screen height.
			gridPos.z = topZ - (bottomZ - gridSize.y) * .7f;
			grid = Grid.generate(gridWidth,gridHeight, gridPos);
		}

		// Read before loading so setScore compares new scores against the stored best.
		maxScore = PlayerPrefs.GetInt("bestScore", 0);
		if(DB.has("saved.game")){
			loadSavedGame();
		}else{
			setScore(0);
			generateNextBlocks();
		}
		draggedBrick = null;

		AnalyticsManager.TrackTimedEvent(AnalyticsManager.TimedEvent.game, null);
	}

	internal void clearBoard() {
		gameOver = false;
		firstBatchSkipped = false;
		if(bricks != null){
			foreach(Brick brick in bricks) {
				brick.destroy();
			}
			bricks.Clear();
		}
		if(grid != null){
			grid.clear();
		}
	}

	internal void onGameOver() {
		end();
		endGameEvent();
		clearSavedGame();
		NotificationManager.setPlaying(false);

		postHighScore();
		if(recordTrigger){
			Audio.Instance().PlayEffect(Effect.GAMEOVER_HISCORE);
		}else{
			Audio.Instance().PlayEffect(Effect.GAMEOVER);
		}
		if(UIManager.Instance){
			UIManager.Instance.EndGame();
		}
	}

	private void endGameEvent(){
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		// Rounds up to a multiple of 250 for analytics, for example 1010 becomes 1250 and 0 stays
		// 0.
		double cleansedScore = Math.Ceiling((float)score / 250) * 250;
		parameters.Add("score", cleansedScore.ToString());
		
		AnalyticsManager.EndTimedEvent(AnalyticsManager.TimedEvent.game, parameters);
	}

	internal void postHighScore() {
		if(score > maxScore) {
			FBManager.setMyScore(score);
			GCManager.postScore(score);
		}
	}

	void Update() {
		// On mobile, input counts as held while any touch is neither ended nor cancelled; the
		// position is taken from the first touch.
		if( Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android ){
			int validTouch = 0;
			foreach (Touch touch in Input.touches) {
				if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
					validTouch++;
				}
			}
			
			if (validTouch > 0) {
				isTouched = true;
				touchPos = Input.touches[0].position;
				
			} else {
				isTouched = false;
			}
			
		} 
		else {
			isTouched = Input.GetMouseButton(0);
			touchPos = Input.mousePosition;
		}
		
		if(isTouched && !UI_ENABLED){
			if(draggedBrick){

				projectedPos = touchPos;
				// A fixed depth of 20 turns the screen point into the world point the brick eases
				// toward.
				projectedPos.z = 20f;
				draggedBrick.transform.position = Vector3.Lerp(draggedBrick.transform.position,Camera.main.ScreenToWorldPoint(projectedPos) - dragOffset,Time.deltaTime * dragSpeed);

			}else{
				ray = Camera.main.ScreenPointToRay(touchPos);
				// Only layer 9 is hit-tested within 100 units, and the hit object is expected to
				// carry a Brick.
				if(dragStart == Vector3.zero && Physics.Raycast(ray, out hit, 100.0f, 1 << 9)) {
					Brick brick = hit.transform.gameObject.GetComponent<Brick>();
					draggedBrick = brick;
					// Taller bricks get a larger offset from the pointer.
					dragOffset.z = -draggedBrick.size.y / 2 - 1.5f;
					draggedBrick.startDragging();
				}
			}
		}else if(draggedBrick){
			placeBrick(draggedBrick);
			draggedBrick = null;
		}
	}

	/// <summary>
	/// On success the brick leaves the tray, an empty tray is refilled, and every remaining brick
	/// is tested for any free spot. If none fits the game ends, otherwise the state is saved. On
	/// failure stopDragging hands the brick back.
	/// </summary>
	void placeBrick(Brick draggedBrick){
		bool success = grid.mergeBrick(draggedBrick);
		if(success){
			bricks.Remove(draggedBrick);
			draggedBrick.terminate();
			if(bricks.Count == 0){
				generateNextBlocks();
			}
			bool gameover = true;
			foreach(Brick brick in bricks){
				if(grid.hasSpace(brick)){
					gameover = false;
				}
			}

			if(gameover){
				onGameOver();
			}else{
				saveGame();
			}
		}else{
			draggedBrick.stopDragging();
		}
	}

	internal void clearSavedGame() {
		DB.clear("saved.game");
	}

	internal List<Brick> getBricks() {
		return bricks;
	}

	/// <summary>
	/// Parses the saveGame format score|grid|brick|brick and so on. Each brick entry splits on ':'
	/// into a '&amp;'-joined data pair, a rotation and x, y, z. Any parse error drops the save and
	/// calls onBackClick.
	/// </summary>
	void loadSavedGame(){

		try{
			string str = DB.getString("saved.game");
			string[] strs = str.Split('|');
			setScore(int.Parse(strs[0]));
			grid.load(strs[1]);

			bricks = new List<Brick>();
			for(int i = 2; i < strs.Length; i++){
				string[] data = strs[i].Split(':');
				string[] cDataStrs = data[0].Split('&');
				BrickData cData = new BrickData(1,cDataStrs[1],cDataStrs[0]);
				Vector3 pos = new Vector3(float.Parse(data[2]),float.Parse(data[3]),float.Parse(data[4]));
				Brick brick = Brick.generate(cData, pos, Convert.ToInt32(data[1]));
				brick.transform.localScale = Vector3.one * BRICKSCALE;
				bricks.Add(brick);
			}

		}catch(Exception e){
			Debug.LogError(e);
			DB.clear("saved.game");
			GameOverPanel.Instance.onBackClick();
		}
	}

	/// <summary>
	/// Its layout must match what loadSavedGame parses and depends on Grid.ToString and the Brick
	/// string form.
	/// </summary>
	void saveGame() {
		string str = string.Empty;

		str += score;
		str += "|" + grid.ToString();
		foreach(Brick brick in bricks){
			str += "|" + brick;
		}
		DB.setString("saved.game", str);
	}

	internal void removeBrick(Brick brick) {
		bricks.Remove(brick);
	}

	internal Grid getGrid() {
		return grid;
	}

	/// <summary>
	/// Deals three random bricks from left to right. Each starts at x 20 and tweens to its slot in
	/// 0.35 s, and slots step by one brick width plus one scaled cube. The state is saved right
	/// away.
	/// </summary>
	void generateNextBlocks() {
		if(firstBatchSkipped){
			Audio.Instance().PlayEffect(Effect.NEW_BATCH);
		}else{
			firstBatchSkipped = true;
		}
		bricks = new List<Brick>();
		Vector3 pos = Vector3.zero;
		pos.x = screen.x + (screen.width - bricksWidth) / 2;
		pos.x += maxBrickWidth / 2;
		pos.z = screen.y - screen.height + Brick.CUBESIZE * BRICKSCALE + maxBrickWidth / 2;

		for(int i=0; i<3; i++) {
			BrickData data = BrickManager.getRandomBrickData();
			Brick brick = Brick.generate(data, pos, data.getRandomRotation());
			brick.transform.localScale = Vector3.one * BRICKSCALE;
			brick.transform.position = new Vector3(20, pos.y, pos.z);
			bricks.Add(brick);
			LeanTween.move(brick.gameObject, pos, .35f).setEase(LeanTweenType.easeOutQuad);
			pos.x += maxBrickWidth + Brick.CUBESIZE * BRICKSCALE;
		}
		saveGame();
	}
}
