using UnityEngine;

/// <summary>
/// Perk flags only; nothing in this class reads or sets them.
/// </summary>
public class TowerPerks : MonoBehaviour
{
	public bool Laser;
	public bool Air;
	public bool FreezeLaser;
	// Use this for initialization
	void Start ()
	{
		
	}
	
}
