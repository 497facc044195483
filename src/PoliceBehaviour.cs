/*
 * Walks to the BusElementAssistant.Driver waypoint on every enable, playing clip 1. On arrival it
 * plays clip 0 and stops.
 */
using UnityEngine;

public class PoliceBehaviour : MonoBehaviour {
	public NPCAnimation                 anim;
	public Waypoint                     target;
	public float                        speed = 2f;
	public bool                         canMove = false;

	private Vector3                     targetRotation;

	void Update () {
		if (canMove) {
			// speed is in units per second.
			transform.position = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.deltaTime);
			
			targetRotation = target.transform.position;
			// Matching the target's height to the officer's keeps LookAt to a turn around the
			// vertical axis.
			targetRotation.y = transform.position.y;
			transform.LookAt(targetRotation);
			
			// Arrival within 0.1 units ends movement until the component is enabled again.
			if (Vector3.Distance (transform.position, target.transform.position) < 0.1f) {
				anim.Play(0);
				canMove = false;
			}
		}
	}

	void OnEnable () {
		canMove = true;
		target = BusElementAssistant.Driver;
		anim.Play(1);
	}
}
