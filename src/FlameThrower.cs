/*
 * Holds the flamethrower tower's damage, which the scene builder sets to 1.
 */
using UnityEngine;

public class FlameThrower : MonoBehaviour {
	public float Damage;
}
