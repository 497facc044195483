/*
 * Orbits this object around rotationCenter from GestureManager drag deltas. It turns horizontally
 * around world up when isX is set and vertically around its own right axis when isY is set.
 */
using UnityEngine;

public class LobbyCameraManager : MonoBehaviour {
	public float           sensitivity = 1f;
	public bool            isX = true;
	public bool            isY = false;
	public Transform       rotationCenter;

	void OnEnable () {
		GestureManager.OnMoving += RotateArround;
	}

	void OnDisable () {
		GestureManager.OnMoving -= RotateArround;
	}
   
   
	void RotateArround (Vector2 delta) {
		if (isX)
			this.transform.RotateAround(rotationCenter.position, Vector3.up, delta.x * sensitivity);
		if (isY) {
			// While the object is at or below the centre's height, positive vertical drags are
			// dropped; negative ones still rotate.
			if (this.transform.position.y <= rotationCenter.position.y && delta.y > 0)
				return;
			this.transform.RotateAround(rotationCenter.position, this.transform.right, -delta.y * sensitivity);
		}
	}
}
