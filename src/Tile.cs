/*
 * Unity component holding five public fields; its Start method is empty.
 */
using UnityEngine;

public class Tile : MonoBehaviour {
	
	public string build;
	public int level;
	public bool buildable;
	public int TrackDistance;
	public bool selected;
	
	// Use this for initialization
	void Start () {
	
	}
}
