/*
 * Holds the turret's two lines, each given a new VectorLine when Main is built.
 */
using UnityEngine;
using Vectrosity;

public class turret : MonoBehaviour {
	public VectorLine Line;
	public VectorLine FreezeLine;
}
