/*
 * Hands out random passenger seats from a list, always keeping Limit seats in reserve. Reset
 * refills the available list from all chairs. Reading Chair consumes a seat and refreshes the
 * passenger label.
 */
using System.Collections.Generic;
using UnityEngine;

public class IntereriorChair : MonoBehaviour
{
    public List<Transform> chairs;
    public List<Transform> availableChairs;

    public int Total
    {
        get
        {
            return chairs.Count - Limit;
        }
    }

    public int Limit
    {
        get
        {
            // With 40 chairs and no SDD and no upgrade, Limit is 8, so Total is 32 and Chair
            // returns null after 32 seats.
            int rn = EasySaveManager.IsSDD ? 11 : 8;
            if (!EasySaveManager.IsSDD && EasySaveManager.SHD_Upgraded)
            {
                rn = 0;
            }
            return rn;
        }
    }

    public Transform Chair
    {
        get
        {
            if (availableChairs.Count > Limit)
            {
                int rN = Random.Range(0, availableChairs.Count);
                Transform rq = availableChairs[rN];
                availableChairs.RemoveAt(rN);
                UIManager.Instance.UpdatePassengerLabel();
                return rq;
            }
            return null;
        }
    }

    private void OnEnable()
    {
        Reset();
    }


    public void Reset()
    {
        availableChairs = new List<Transform> (chairs);
    }
}
