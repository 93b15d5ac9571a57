/*
 * Holds the laser tower's line, given a new VectorLine when Main is built.
 */
using UnityEngine;
using Vectrosity;

public class Laser : MonoBehaviour {
	public VectorLine Line;
}
