/*
 * Holds the board as a [column, row] array of cubes and converts between world, grid and screen
 * positions. mergeBrick checks a brick against the board, moves its cubes into cells, then
 * explodes every full row and column and adds score through Game.current. hasSpace tries each
 * anchor cell to tell whether a brick still fits. ToString and load turn the board into a
 * column-major, comma-separated colour list and back, with an empty entry for each empty cell.
 */
using UnityEngine;
using System.Collections;
using BrataRen.Utility;

public class Grid : MonoBehaviour {

	/// <summary>
	/// World size of one cell, used by every coordinate conversion and by Game's grid layout.
	/// </summary>
	public static float gridSize = 1.1245f;

	private float gridWidth, gridHeight;
	/// <summary>
	/// Row numbers grow toward negative z, so row 0 is the edge with the highest z.
	/// </summary>
	private Cube[,] board;
	Vector3 explosionCenter;

	ArrayList rows2Clear, cols2Clear;

	void Start(){}

	// Update is called once per frame
	void Update () {
	
	}

	public Cube[,] getBoard(){
		return board;
	}

	public float getGridWidth() {
		return gridWidth;
	}

	public float getGridHeight() {
		return gridHeight;
	}

	/// <summary>
	/// Expects gridWidth*gridHeight entries in the order ToString writes them. An empty entry
	/// leaves the cell null, and created cubes are placed in world space without a parent.
	/// </summary>
	internal void load(string str){

		string[] colors = str.Split(',');
		int colorIndex = 0;
		
		for(int c = 0; c < gridWidth; c++) {
			for(int r = 0; r < gridHeight; r++) {
				if(colors[colorIndex] != string.Empty) {
					Cube cube = ((GameObject)Instantiate(Resources.Load("Cube", typeof(GameObject)))).GetComponent<Cube>();
					cube.transform.position = gridToWorld(new Vector2(c, r));
					cube.color = BrataRen.Utility.Tool.HexToColor(colors[colorIndex]);
					cube.renderer.material = BrickData.getMaterial(colors[colorIndex]);

					board[c, r] = cube;
					
				}
				colorIndex++;
			}
		}
	}

	internal void clear(){
		for(int r = 0; r < gridHeight; r++) {
			for(int c = 0; c < gridHeight; c++) {
				if(board[c, r] != null){
					board[c, r].destroy();
					board[c, r] = null;
				}
			}
		}
	}

	/// <summary>
	/// Returns false and leaves the board unchanged when any cube would fall outside the board or
	/// onto a taken cell.
	/// </summary>
	internal bool mergeBrick(Brick brick){
		if(!isAtValidPosition(brick)){
			Audio.Instance().PlayEffect(Effect.MOVE_FAIL);
			return false;
		}else{
			Audio.Instance().PlayEffect(Effect.MOVE_SUCCESS);
		}

		ArrayList cubes = new ArrayList();
		foreach(Transform child in brick.transform){
			cubes.Add(child.gameObject.GetComponent<Cube>());
		}
		// One point per cube, so a 4-cube brick scores 4 before any line bonus.
		Game.current.addScore(cubes.Count);

		// getFirstCube
		Cube firstCube = ((Cube)cubes[0]);
		Vector2 destination = worldToGrid(firstCube.transform.position);
		Vector2 origin = new Vector2(firstCube.column, firstCube.row);

		foreach(Cube cube in cubes){
			cube.transform.parent = null;
			// Each cube goes to the first cube's cell shifted by its own column offset, with the
			// row offset subtracted, the same mapping isAtValidPosition checked.
			Vector2 node = new Vector2(destination.x + (cube.column - origin.x), destination.y - (cube.row - origin.y));
			board[(int)node.x, (int)node.y] = cube;

			Vector3 nodeWorldPos = gridToWorld(node);
			// Cubes are sent one unit above the board plane.
			nodeWorldPos.y += 1;
			cube.locate(nodeWorldPos);
		}

		// Full rows and columns are both collected before any cell is emptied, so a cube on a full
		// row and a full column counts toward both lines.
		rows2Clear = new ArrayList();
		for(int i = 0; i < gridHeight; i++){
			bool full = true;
			for(int j = 0; j < gridHeight; j++){
				if(board[j,i] == null){
					full = false;
				}
			}
			if(full){
				rows2Clear.Add(i);
			}
		}

		cols2Clear = new ArrayList();
		for(int i = 0; i < gridHeight; i++){
			bool full = true;
			for(int j = 0; j < gridHeight; j++){
				if(board[i,j] == null){
					full = false;
				}
			}
			if(full){
				cols2Clear.Add(i);
			}
		}
		if(rows2Clear.Count > 0 || cols2Clear.Count > 0){
			explosionCenter = brick.transform.position;
			int explCount = rows2Clear.Count + cols2Clear.Count;
			if(explCount == 1) {
				Audio.Instance().PlayEffect(Effect.BRICK_EXPLODE_1);
			} else if(explCount == 2 || explCount == 3) {
				Audio.Instance().PlayEffect(Effect.BRICK_EXPLODE_23);
			} else if(explCount == 4) {
				Audio.Instance().PlayEffect(Effect.BRICK_EXPLODE_4);
			} else {
				Audio.Instance().PlayEffect(Effect.BRICK_EXPLODE_5);
			}
		}

		// Each cleared line is worth more than the last: on a 10-wide board two rows score 10 then
		// 20, 30 in all, and rows are counted before columns.
		int clearedLines = 0;
		foreach(int index in rows2Clear){
			for(int i = 0; i < gridWidth; i++){
				if(board[i,index] != null){
					Cube cube = board[i,index];
					float distance = Vector3.Distance(cube.transform.position, explosionCenter);
					// The argument grows with distance from the brick, so a cube 12 units away
					// gets 0.5.
					cube.explode(distance / 24);
					board[i,index] = null;
				}
			}
			clearedLines++;
			Game.current.addScore((int)(clearedLines * gridWidth) , true);
		}
		foreach(int index in cols2Clear){
			for(int i = 0; i < gridHeight; i++){
				if(board[index,i] != null){
					Cube cube = board[index,i];
					float distance = Vector3.Distance(cube.transform.position, explosionCenter);
					cube.explode(distance / 24);
					board[index,i] = null;
				}
			}
			clearedLines++;
			Game.current.addScore((int)(clearedLines * gridHeight) , true);
		}
		return true;
	}

	/// <summary>
	/// Tries the brick's first cube at each cell and stops at the first fit.
	/// </summary>
	internal bool hasSpace(Brick brick){
		Vector2 node = new Vector2();
		for(int i=0; i<gridHeight;i++){
			for(int j=0; j<gridHeight;j++){
				node.x = j;
				node.y = i;
				if(isAtValidPosition(brick, node)){
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the cell under the first cube's current world position.
	/// </summary>
	bool isAtValidPosition(Brick brick){
		Cube firstCube = brick.cubes[0];
		Vector2 node = worldToGrid(firstCube.transform.position);
		return isAtValidPosition(brick, node);
	}

	bool isAtValidPosition(Brick brick, Vector2 node){
		Cube firstCube = brick.cubes[0];
		Vector2 offset = new Vector2( firstCube.column, firstCube.row);
		foreach(Cube cube in brick.cubes){
			Vector2 testNode = new Vector2(node.x + (cube.column - offset.x), node.y - (cube.row - offset.y));
			if(testNode.x < 0 || testNode.x >= gridWidth || testNode.y < 0 || testNode.y >= gridHeight || board[(int)testNode.x, (int)testNode.y] != null){
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Returns the cell centre, where x grows with column and z falls with row. With gridSize
	/// 1.1245, cell (0,0) is 0.562 along +x and -z from the grid origin.
	/// </summary>
	internal Vector3 gridToWorld(Vector2 pos){
		return new Vector3(pos.x * gridSize + transform.position.x + gridSize / 2, transform.position.y, -pos.y * gridSize + transform.position.z - gridSize / 2);
	}

	/// <summary>
	/// Inverse of gridToWorld, flooring to the cell that contains the point.
	/// </summary>
	internal Vector2 worldToGrid(Vector3 pos) {
		pos -= transform.position;
		return new Vector2(Mathf.Floor(pos.x / gridSize), Mathf.Floor(-(pos.z / gridSize)));
	}

	/// <summary>
	/// Projects to the grid's plane at a depth of camera height minus grid height, and takes
	/// absolute values, so the sign of each offset is dropped.
	/// </summary>
	internal Vector2 screenToGrid(Vector3 pos){

		Vector3 output = pos;
		output.z = Camera.main.transform.position.y - transform.position.y;
		output = Camera.main.ScreenToWorldPoint(output);
		output -= transform.position;
		return new Vector2(Mathf.Floor(Mathf.Abs(output.x / gridSize)), Mathf.Floor(Mathf.Abs(output.z / gridSize)));
	}

	/// <summary>
	/// Creates the grid object and one backing tile per cell, parented to it and laid out column by
	/// column; these tiles are not stored in board.
	/// </summary>
	public static Grid generate(float gridWidth, float gridHeight, Vector3 position){
		GameObject go = new GameObject();
		Grid grid = go.AddComponent<Grid>();
		grid.board = new Cube[(int)gridWidth, (int)gridHeight];
		grid.gridWidth = gridWidth;
		grid.gridHeight = gridHeight;
		go.transform.position = position;
		go.name = "grid";
		

		// Tiles sit 0.02 below the grid plane, half a cell in from the origin.
		Vector3 cubePos = new Vector3(gridSize/2, -0.02f, -gridSize/2);
		for(int i=0; i<gridWidth;i++){
			for(int j=0;j<gridHeight;j++){
				GameObject cube = ((GameObject)Instantiate(Resources.Load ("Cube", typeof(GameObject))));
				cube.transform.parent = go.transform;
				cube.transform.localPosition = cubePos; 
				cubePos.z -= gridSize;
			}
			cubePos.z = -gridSize/2;
			cubePos.x += gridSize ;
		}
		return grid;
	}

	/// <summary>
	/// Column-major, each cell is its hex colour or nothing, joined by commas with the trailing
	/// comma removed, so a 10x10 board gives 100 entries.
	/// </summary>
	public override string ToString(){

		string str = string.Empty;
		for(int c = 0; c < gridWidth; c++) {
			for(int r = 0; r < gridHeight; r++) {

				str += (board[c, r] != null) ? Tool.ColorToHex(board[c, r].color) + "," : ",";
			}
		}
		str = str.Substring(0, str.Length - 1);
		return str;
	}
}
