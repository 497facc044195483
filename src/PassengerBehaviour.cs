/*
 * Drives a pooled passenger between PassengerWaypoint targets. GetOnBus sends it to Stair(0) at
 * walkSpeed, and each arrival at a waypoint with Next links switches to stairSpeed and parents it
 * to the vehicle. At the end of that chain it sits. GetOffBus sends it to Stair(2) and back along
 * Prev links, then to GameManager.terminal, where it is recycled. UIManager.OnContinue also
 * recycles it. FixedUpdate sets canWalk from a forward raycast against other NPCs, and Update only
 * moves the passenger while both isWalk and canWalk are true.
 */
using UnityEngine;

[RequireComponent(typeof(NPCAnimation))]
[RequireComponent(typeof(Collider))]
public class PassengerBehaviour : MonoBehaviour {
	[SerializeField]
	private PassengerWaypoint                   target;
	public NPCAnimation                         anim;

	private Collider                            col;
	private Vector3                             targetRotation;
	private float                               speed;

	public bool                                 isRandom = false;
	public bool                                 isWalk = false;
	public bool                                 canWalk = false;
	public bool                                 isDrop = false;

    public float                                walkSpeed;
    public float                                stairSpeed;

    public SkinnedMeshRenderer                  renderer;
    public Material[]                           mat;

    public Transform                            rayPos;
    public float                                tightRayLength;
    public LayerMask                            npcMask;

    void Awake () {
		col = GetComponent<Collider>();
		anim = GetComponent<NPCAnimation>();
    }
	
	void Update () {
		if (isWalk) {
			if (canWalk) {
				transform.position = Vector3.MoveTowards (transform.position, target.transform.position, Time.deltaTime * speed);
			
				targetRotation = target.transform.position;
				targetRotation.y = transform.position.y;
				transform.LookAt(targetRotation);

				// Outside the vehicle, walking ends when no chair is available, or, for a boarding
				// passenger, when the door is closed. isWalk stays false until GetOnBus or
				// GetOffBus is called again.
				if (transform.parent != BusElementAssistant.Vehicle.transform) {
					if (!BusElementAssistant.ChairAvailable || (!BusElementAssistant.DoorOpen && !isDrop)) {
						isWalk = false;
						anim.anim.SetBool("boolWalk", false);
						return;
					}
				}
			
				// Arrival uses the same 0.1 unit threshold as the other walkers.
				if (Vector3.Distance (transform.position, target.transform.position) < 0.1f) {
					if (!isDrop) {
                        if (target.nextTargets.Count > 0) {
                            // Entering the Next chain plays clip 2 and moves at stairSpeed, and
                            // the passenger now travels with the vehicle.
                            anim.Play(2);
                            target = target.Next as PassengerWaypoint;
                            speed = stairSpeed;
                            transform.SetParent(BusElementAssistant.Vehicle.transform);
                        } else {
                            isWalk = false;
                            anim.anim.SetBool("boolWalk", false);
                            // End of the Next chain: take a chair if one is free.
                            SitOnBus();
                        }
                    } else {
						// A dropping passenger walks the Prev chain back. At its start, the first
						// arrival redirects to the terminal at walkSpeed, and arriving at the
						// terminal recycles the passenger.
						if (target.previousTarget.Count > 0) {
							target = target.Prev as PassengerWaypoint;
						} else {
							anim.anim.SetBool("boolWalk", true);
							speed = walkSpeed;
							if (target != GameManager.terminal) {
								target = GameManager.terminal;
							} else {
								transform.Recycle();
							}
						}
					}
				} else {
					// The walk flag is forced on only at walkSpeed, so stair segments keep the
					// clip played on entering them.
					if (speed == walkSpeed)
						anim.anim.SetBool("boolWalk", true);
                }
			} else {
				anim.anim.SetBool("boolWalk", false);
			}
		}
	}

    void FixedUpdate () {
        if (!isWalk) return;
        if (isDrop) return;
        // AngleAxis with 0 degrees is the identity rotation, so direction is simply the
        // passenger's forward axis.
        Vector3 direction = Quaternion.AngleAxis(0f, transform.up) * transform.TransformDirection(new Vector3(0, 0, 1));
        RaycastHit hit;

        MiscManager.DrawRay(rayPos.position, direction * tightRayLength, Color.blue);
        // A hit on its own transform is ignored. Any other NPC within tightRayLength ahead blocks
        // walking, and canWalk returns as soon as the ray is clear.
        if (Physics.Raycast(rayPos.position, direction, out hit, tightRayLength, npcMask) && hit.transform != transform) {
            anim.anim.SetBool("boolWalk", false);
            canWalk = false;
        } else {
            anim.anim.SetBool("boolWalk", true);
            canWalk = true;
        }
    }

	void OnEnable () {
        //choose random material
        renderer.material = mat[Random.Range(0, mat.Length)];
		// The collider stays off until GetOnBus enables it for a walking passenger; SitOnBus turns
		// it off again.
		col.enabled = false;
        anim.anim.speed = Random.Range(0.8f, 1f);
    }

	void OnDisable () {
		UIManager.OnContinue -= RecyclePassenger;
	}
	
	public void GetOffBus () {
		transform.parent = null;
		target = BusElementAssistant.Stair(2) as PassengerWaypoint;
        // The subscription lets a continue action recycle passengers still walking off; OnDisable
        // removes it so it is not added twice.
        UIManager.OnContinue += RecyclePassenger;
        isDrop = true;
		isWalk = true;
		anim.anim.SetBool("boolWalk", isWalk);
	}

	public void GetOnBus () {
        isDrop = false;
        isWalk = true;
		if (isRandom) {
			// Values 0 to 99 are drawn, so a random passenger stays put on 30 of 100 outcomes.
			int anu = Random.Range (0, 100);
			if (anu < 30) {
				isWalk = false;
			}
		}
		if (isWalk) {
			col.enabled = true;
			target = BusElementAssistant.Stair(0) as PassengerWaypoint;
			speed = walkSpeed;
		}
		anim.anim.SetBool("boolWalk", isWalk);
	}

	public void SitOnBus () {
		Transform a = BusElementAssistant.Chair();
		// With no chair free, the passenger stays where it stopped, standing.
		if (a == null) return;
		transform.position = a.position;
		anim.Play(3);
		Vector3 targetRotation = a.TransformDirection (Vector3.forward);
		// The passenger faces the chair's forward direction and is parented to the chair, so it
		// moves with it.
		transform.rotation = Quaternion.LookRotation(targetRotation);
		transform.parent = a;
		col.enabled = false;
	}

    private void RecyclePassenger () {
        this.Recycle();
    }
}
