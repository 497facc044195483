/*
 * Runs a bus stop. Populate places between two and maxNPC−1 waiting passengers on distinct spawn
 * points and adds a listener to OnBusStop for each of them that boards it. When the bus slows
 * inside the trigger on the correct side, the stop shows the door button and hands OnBusStop to
 * BusElementAssistant.OnDoorOpen, so opening the door boards everyone.
 */
using System.Collections.Generic;
using UnityEngine;

public class HalteBehaviour : TriggerCheckSpeed
{
    public List<PassengerBehaviour> spawnedNPC;    
    public List<HumanSpawnPoint> spawnPoint;
    public List<HumanSpawnPoint> availableSpawnPoint;

    Vector3 forward;
    Quaternion forwardQ;

    int maxNPC = 6;

    protected override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);
        if (other.CompareTag("Player")) BusElementAssistant.ToggleDoorButton(false);
    }

    protected override void SpeedBelowThreshold()
    {
        // The stop's forward is its local −Y. The result's y is positive when that direction
        // points to the bus's right: a bus facing +z with the stop's forward at +x gives y = 1.
        Vector3 cross = Vector3.Cross(BusElementAssistant.Vehicle.transform.TransformDirection(Vector3.forward), forward);
        if (cross.y > 0)
        {
            BusElementAssistant.ToggleDoorButton(true);
            BusElementAssistant.OnDoorOpen = OnBusStop;
        }
        else
        {
            Debug.Log("wrong side");
        }
    }

    private void OnEnable()
    {
        forward = transform.TransformDirection(0, -1, 0);
        forwardQ = Quaternion.LookRotation(forward);
        // The cap keeps Populate from asking for more passengers than there are spawn points.
        maxNPC = Mathf.Clamp(maxNPC, 0, spawnPoint.Count);
    }

    #region Populator

    public void Populate()
    {
        RecycleNPC();
        // The integer range excludes its upper bound, so a maxNPC of 6 gives 2 to 5 passengers.
        int rand = Random.Range(2, maxNPC);
        availableSpawnPoint = new List<HumanSpawnPoint>(spawnPoint);
        OnBusStop.RemoveAllListeners();
        for (int i = 0; i < rand; i++)
        {
            int spawnRand = Random.Range(0, availableSpawnPoint.Count);
            var npc = AIManager.Passenger;
            npc.anim.defaultClip = availableSpawnPoint[spawnRand].defaultAnimation;
            // Values 71 to 99 pass, which is about 29 in 100.
            npc.isRandom = Random.Range(0, 100) > 70 ? true : false;
            Quaternion npcRot = Quaternion.AngleAxis(npc.anim.defaultClip == 0 ? Random.Range(-45, 45) : 0, this.transform.forward) * forwardQ;
            PassengerBehaviour p = npc.Spawn(availableSpawnPoint[spawnRand].transform.position, npcRot);
            spawnedNPC.Add(p);
            // Removing each used point keeps two NPCs from sharing a spot.
            availableSpawnPoint.RemoveAt(spawnRand);
            OnBusStop.AddListener(() =>
            {
                p.GetOnBus();
            });
        }
    }

    public void RecycleNPC()
    {
        for (int i = 0; i < spawnedNPC.Count; i++)
        {
            // Only NPCs with no parent transform are recycled; all entries are dropped from the
            // list either way.
            if (spawnedNPC[i].transform.parent == null)
            {
                spawnedNPC[i].Recycle();
            }
        }
        spawnedNPC.Clear();
    }
    #endregion
}
