/*
 * Holds two public float values and a bool, with no behaviour of its own.
 */
using UnityEngine;

public class TrackPoint : MonoBehaviour {
    public float RotationDirection;
    public bool anticlockwise;
    public float ArmyRotationDirection;
    void Start() {
    }
}
