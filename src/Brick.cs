/*
 * Builds draggable bricks out of 5x5 digit patterns. BrickManager holds a fixed list of weighted
 * BrickData and picks one at random. BrickData splits its pattern into comma-separated rotations,
 * parses each into five Rows of five 0/1 columns, and derives a footprint size from the filled
 * cells. Brick.generate turns a BrickData and a rotation index into a GameObject with one child
 * Cube per filled cell, centred on the given position, plus a box collider. startDragging and
 * stopDragging animate scale with LeanTween and move the brick back to where it was generated.
 */
using UnityEngine;
using System.Collections.Generic;

public class Brick : MonoBehaviour {

	/// <summary>
	/// Distance between neighbouring cube centres: one unit of cube plus a 0.1 gap, matching the
	/// 0.1 per gap that BrickData.getSize adds.
	/// </summary>
	public static float CUBESIZE = 1.1f;
	
	/// <summary>
	/// Position passed to generate; stopDragging tweens the brick back here.
	/// </summary>
	private Vector3 originalPos;
	internal List<Cube> cubes;
	internal BrickData brickData;
	/// <summary>
	/// Index into BrickData's rotation layouts; it picks the Row set used for both the cubes and
	/// the size.
	/// </summary>
	private int rotationIndis;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	internal void startDragging()
	{
		// A running tween on the brick is cancelled first so it can't fight the new scale tween;
		// each cube is handled the same way below.
		LeanTween.cancel(gameObject);
		LeanTween.scale(gameObject, Vector3.one*(1f), 0.2f).setEase(LeanTweenType.easeInOutBack);
		foreach(Cube cube in cubes)
		{
			LeanTween.cancel(cube.gameObject);
			// Cubes shrink to 0.9 while dragged, which widens the visible gaps; stopDragging sets
			// them back to 1.
			LeanTween.scale(cube.gameObject, Vector3.one*0.9f, 0.2f).setEase(LeanTweenType.easeInOutBack);
		}
	}
	
	internal void stopDragging()
	{
		LeanTween.cancel(gameObject);
		foreach(Cube cube in cubes)
		{
			LeanTween.cancel(cube.gameObject);
			LeanTween.scale(cube.gameObject, Vector3.one*(1f), 0.2f).setEase(LeanTweenType.easeOutSine);
		}
		// The brick's scale is set at once rather than tweened; only its position is animated
		// back.
		transform.localScale = Vector3.one*Game.BRICKSCALE;
		LeanTween.move(gameObject, originalPos, 0.2f).setEase(LeanTweenType.easeOutSine);
	}
	
	internal Vector2 size 
	{
		get 
		{
			return brickData.getSize(rotationIndis);
		}
	}
	
	public static Brick generate(BrickData data, Vector3 pos, int rotationIndis )
	{
		GameObject brickObj = new GameObject();
		brickObj.layer = 9;
		brickObj.name = "brick";
		Brick brick = brickObj.AddComponent<Brick>();
		brick.brickData = data;
		brick.transform.position = pos;
		brick.originalPos = pos;
		brick.rotationIndis = rotationIndis;
		// Starts at the first cell's centre: with size.x 3.2 the first cube sits at -1.6 + 0.5 =
		// -1.1, and steps of CUBESIZE give -1.1, 0, 1.1, so the cubes are centred on the brick.
		Vector3 cubePos = new Vector3(brick.size.x*-0.5f , 0 , brick.size.y*-0.5f);
		cubePos.x += 0.5f; 	// make sure the first cube is at the center
		cubePos.z += 0.5f; 	// make sure the first cube is at the center
		brick.cubes = new List<Cube>();
		int row = 0; int column = 0;
		foreach(BrickData.Row r in data.rows(brick.rotationIndis))
		{
			foreach( int cube in r.columns)
			{

				// Only cells marked 1 get a cube, but column and cubePos still advance for 0
				// cells, so every cube keeps its grid position.
				if(cube == 1){
					Cube cubeObj = ((GameObject)GameObject.Instantiate(Resources.Load("Cube", typeof(GameObject)))).GetComponent<Cube>();
					cubeObj.row = row;
					cubeObj.column = column;
					cubeObj.color = data.getColor();
					cubeObj.renderer.material = BrickData.getMaterial(data.getHexColor());
					cubeObj.transform.parent = brick.transform;
					cubeObj.transform.localPosition = cubePos;
					brick.cubes.Add(cubeObj);
				}
				cubePos.x += CUBESIZE;
				column++;
			}
			// Returns x to the first column and moves one row along z.
			cubePos.x = brick.size.x*-0.5f + 0.5f; 
			cubePos.z += CUBESIZE;
			column = 0;
			row++;
		}
		
		// position this correctly
		Vector3 _revisedCenter = Vector3.zero;

		// create an empty box collider
		BoxCollider collider = brickObj.AddComponent<BoxCollider>();

		// The average of the cube render-bounds centres seeds the Bounds below, so Encapsulate
		// grows from a point inside the cubes.
		foreach(Transform child in brickObj.transform)
		{
		   _revisedCenter += child.gameObject.renderer.bounds.center;
		}
		
		_revisedCenter /= brickObj.transform.childCount;
		
		Bounds _bounds = new Bounds(_revisedCenter, Vector3.zero);

		foreach(Transform child in brickObj.transform)
		{
		   _bounds.Encapsulate(child.gameObject.renderer.bounds);
		}
		
		// apply the center manually since colliders act on object orientation and can't be rotated
		collider.center = _bounds.center - brickObj.transform.position;
		
		// we know this is the size of the brick at max, so set it manually
		collider.size = new Vector3(5.5f, 0, 5.5f);

		return brick;
	}

	internal void terminate()
	{
		Destroy(gameObject);
	}

	internal void destroy()
	{
		foreach(Cube cube in cubes)
		{
			cube.destroy();
		}
		terminate();
	}
	
	public override string ToString (){ // returns a string with the brick data, rotation and original position
		return brickData.ToString() + ":" + rotationIndis + ":"+originalPos.x+":"+originalPos.y+":"+originalPos.z ;
	}
}

public class BrickData
{
	private List<Row[]> _rows;
	private string color;
	private string patternData;
	private int weight;
	
	public BrickData(int weight, string color, string patternData)
	{
		// Each comma-separated chunk is one rotation; tabs, newlines and spaces are stripped so a
		// chunk becomes a run of 25 digits.
		string[] _rows = patternData.Split(','); //seperate rotation specific layouts
		this._rows = new List<Row[]>();
		this.color = color;
		this.weight = weight;
		this.patternData = patternData;
		
		for( int i=0; i<_rows.Length; i++)
		{
			string row = _rows[i].Replace("\t", string.Empty)
								.Replace("\r", string.Empty)
								.Replace("\n", string.Empty)
								.Replace(" ", string.Empty);
			this._rows.Add( new Row[5] ); // maximum row count = 5
			// Every 5 digits make one Row, so 25 digits fill all five slots of the Row array.
			for( int j=0; j<row.Length; j+=5) // 5 digit per row
			{
				this._rows[i][j/5] = new Row( row.Substring(j, 5));
			}
		}
	}
	
	
	public Vector2 getSize( int rotation )
	{
		Vector2 size = new Vector2();
		
		// The extent counts only filled cells: for the rotation 10000,10000,11100 the farthest 1
		// is at column index 2 and row index 2, which gives 3 by 3.
		for( int i=0; i<rows(rotation).Length; i++)
		{
			for( int j=0; j<rows(rotation)[i].columns.Length; j++)
			{
				if( rows(rotation)[i].columns[j] == 1 )
					size = new Vector2( Mathf.Max( size.x, j+1 ), Mathf.Max( size.y, i+1 ));
			}
		}
		
		// Turns cell counts into world size with 0.1 gaps: 3 cells become 3 + 2*0.1 = 3.2, which
		// matches cubes placed 1.1 apart.
		size.x = size.x + (size.x-1)*0.1f;
		size.y = size.y + (size.y-1)*0.1f;
		
		return size;
	}
	
	public Row[] rows( int rotation ) 
	{
		return _rows[rotation];
	}

	public class Row
	 {
		public int[] columns;
	 	public Row(string columnPattern)
		{
			columns = new int[5]; // maximum columns
			for( int i=0; i<5; i++) // 5 digit per column
			{
		 		// Each character is parsed as a single digit; Brick.generate treats only 1 as a
		 		// filled cell.
		 		columns[i] = int.Parse(columnPattern.Substring(i,1));
			}
	 	}
	 }
	 internal Color getColor()
	 {
		 return BrataRen.Utility.Tool.HexToColor(color);
	 }
	 
	 public static Material getMaterial(string color)
	 {
		 // Matches the hex string, ignoring case, to an entry of Game.current.brickMaterials; any
		 // unlisted string gives null.
		 switch( color.ToLower() )
		 {
			case "4dd5b0":
				return Game.current.brickMaterials[0];
			case "5cbee4":
				return Game.current.brickMaterials[1];
			case "7e8ed5":
				return Game.current.brickMaterials[2];
			case "59cb86":
				return Game.current.brickMaterials[3];
			case "98dc55":
				return Game.current.brickMaterials[4];
			case "dc6555":
				return Game.current.brickMaterials[5];
			case "e76a82":
				return Game.current.brickMaterials[6];
			case "ed954a":
				return Game.current.brickMaterials[7];
			case "ffc63e":
				return Game.current.brickMaterials[8];
			default:
				return null;
		 }
	 }
	 
	 internal int getWeight()
	 {
		return this.weight;
	 }
	 
	// Selects a random rotation form the brick layout sets
	 internal int getRandomRotation()
	 {
		// The integer Random.Range leaves out the upper bound, so the result is a valid index from
		// 0 to Count-1.
		return Random.Range(0, _rows.Count);
	 }

	public override string ToString (){ // returns the pattern without whitespace and the color
		return patternData.Replace("\t", string.Empty)
			.Replace("\r", string.Empty)
			.Replace("\n", string.Empty)
			.Replace(" ", string.Empty) + "&" + color;
			
	}
	 internal string getHexColor()
	 {
		return color;
	 }
}

public class BrickManager
{
	/// <summary>
	/// Cached sum of all weights; -1 means it has not been computed yet.
	/// </summary>
	private static int total = -1;
	
	/// <summary>
	/// Fixed list of brick types; the weight sets how often each one is picked, and each pattern
	/// lists one or more rotations separated by commas.
	/// </summary>
	public static BrickData[] bricks = new BrickData[]{
		
		new BrickData(2, "dc6555", 
				"\n11111\n00000\n00000\n00000\n00000\n,\n" +
				 "10000\n10000\n10000\n10000\n10000\n"),
				 
		new BrickData(2, "e76a82", 
				"\n11110\n00000\n00000\n00000\n00000\n,\n" +
				 "10000\n10000\n10000\n10000\n00000\n"),
				 
		new BrickData(3, "ed954a", 
				"\n11100\n00000\n00000\n00000\n00000\n,\n" +
				 "10000\n10000\n10000\n00000\n00000\n"),
				 
		new BrickData(3, "ffc63e", 
				"\n11000\n00000\n00000\n00000\n00000\n,\n" +
				 "10000\n10000\n00000\n00000\n00000\n"),
				 
		new BrickData(2, "5cbee4", 
				"\n10000\n10000\n11100\n00000\n00000\n,\n" +
				  "00100\n00100\n11100\n00000\n00000\n,\n" +
				  "11100\n10000\n10000\n00000\n00000\n,\n" +
				  "11100\n00100\n00100\n00000\n00000\n"),
				  
		new BrickData(3, "59cb86", 
				"\n10000\n11000\n00000\n00000\n00000\n,\n" +
				  "01000\n11000\n00000\n00000\n00000\n,\n" +
				  "11000\n10000\n00000\n00000\n00000\n,\n" +
				  "11000\n01000\n00000\n00000\n00000\n\n"),
				  
		new BrickData(3, "98dc55", 
				"\n11000\n11000\n00000\n00000\n00000\n"),
				  
		new BrickData(1, "4dd5b0", 
				"\n11100\n11100\n11100\n00000\n00000\n"),
				  
		new BrickData(1, "7e8ed5", 
				"\n10000\n00000\n00000\n00000\n00000\n")
	};

	internal static BrickData getRandomBrickData ()
	{
		if(total == -1)
		{
			total = 0;
			foreach (BrickData data in BrickManager.bricks)
			{
				total += data.getWeight();
			}
		}
		
		int _current_weight = 0;
		// Weighted pick: the weights add up to 20, so the point is 0 to 19; 0-1 picks the first
		// brick, 2-3 the second, 4-6 the third, and so on down the list.
		int _data_random_point = Random.Range(0, total);
		foreach (BrickData data in BrickManager.bricks)
		{
			_current_weight += data.getWeight();
			if( _data_random_point < _current_weight )
			{
				return data;
			}
		}
		
		// Reached only when no running sum passes the random point, which needs a total weight of
		// zero.
		return null;
	}
}
