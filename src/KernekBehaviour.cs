/*
 * Moves a character along a chain of PassengerWaypoint links in response to the bus door events.
 * While enabled, OnEnable subscribes SetKernekTurun to door open and SetKernekNaik to door close.
 * A door open starts it at stairWaypoint and follows Prev links. A door close starts it at
 * doorWaypoint and follows Next links. Update then steps toward the current waypoint each frame
 * until the chain ends.
 */
using UnityEngine;

public class KernekBehaviour : MonoBehaviour {
	public NPCAnimation         anim = null;
	public float                speed = 2f;
	public PassengerWaypoint    targetWaypoint;
	public PassengerWaypoint    stairWaypoint;
	public PassengerWaypoint    doorWaypoint;
	public bool                 canMove = false;
	public bool                 isDown = false;

	private Vector3 targetRotation;

	void Update () {
		if (canMove) {	
			// The step is speed units per second scaled by frame time, so with speed 2 and a 0.02
			// s frame it moves at most 0.04 units.
			transform.position = Vector3.MoveTowards(transform.position, targetWaypoint.transform.position, Time.deltaTime * speed);
			
			targetRotation = targetWaypoint.transform.position;
			// Keeping the target at the character's own height makes LookAt turn it only around
			// the vertical axis.
			targetRotation.y = transform.position.y;
			transform.LookAt(targetRotation);
			
			// Within 0.1 units counts as arrived; the next waypoint is taken from the link list
			// that matches the current direction.
			if (Vector3.Distance (transform.position, targetWaypoint.transform.position) < 0.1f) {
				if (isDown) {
					if (targetWaypoint.previousTarget.Count > 0) {
						targetWaypoint = targetWaypoint.Prev as PassengerWaypoint;
					} else {
						// With no earlier waypoint left, clip 3 plays and movement stops until the
						// next door event.
						anim.Play (3);
						StopMoving();
					}
				} else {
					if (targetWaypoint.nextTargets.Count > 0) {
						targetWaypoint = targetWaypoint.Next as PassengerWaypoint;
					} else {
						// With no later waypoint left, clip 4 plays instead, and movement stops
						// the same way.
						anim.Play (4);
						StopMoving();
					}
				}				
			}
		}
	}

	void OnEnable () {
		BusElementAssistant.OnBusDoorOpen += SetKernekTurun;
		BusElementAssistant.OnBusDoorClose += SetKernekNaik;
	}

	void OnDisable () {
		BusElementAssistant.OnBusDoorOpen -= SetKernekTurun;
		BusElementAssistant.OnBusDoorClose -= SetKernekNaik;
	}

	void SetKernekTurun () {
		targetWaypoint = stairWaypoint;
		// isDown picks the Prev direction in Update.
		canMove = isDown = true;
		anim.Play (1);
	}

	void SetKernekNaik () {
		targetWaypoint = doorWaypoint;
		canMove = true;
		isDown = false;
		anim.Play (1);
	}

	void StopMoving () {
		canMove = false;
	}
}
