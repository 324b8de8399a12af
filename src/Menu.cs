using UnityEngine;

public class Menu : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		Camera.main.orthographicSize = .2825f * Screen.height / Screen.width * .5f;
	}
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
