/*
 * Holds the freezer's freeze time and damage, set to 2 and 0.5 in Main.
 */
using UnityEngine;

public class Freezer : MonoBehaviour {
	public float FrozenTime;
	public float FreezeDamage;
}
