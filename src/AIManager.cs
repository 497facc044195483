/*
 * Holds the traffic car, passenger and police prefabs and hands out spawns through static members
 * that all read the one instance set in Awake. Start has every prefab build its pool; the AI
 * property and GetAI then pick a prefab index, raise spawnedAI and call Spawn, while OnRecycle and
 * Recycle lower the count. Only the AI property obeys maxAI, which follows quality levels
 * announced by UIManager.OnQualitySet.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIManager : MonoBehaviour
{
    public static AIManager _Instance;

    public List<AIWheelDrive> ais = new List<AIWheelDrive>();

    public List<PassengerBehaviour> passengers = new List<PassengerBehaviour>();

    public PoliceBehaviour polisiTilang;

    public static PassengerBehaviour Passenger
    {
        get
        {
            // Picks uniformly over the list; with an empty list Random.Range(0, 0) returns 0 and
            // the indexer throws.
            return _Instance.passengers[Random.Range(0, _Instance.passengers.Count)];
        }
    }

    public static PoliceBehaviour Polisi
    {
        get
        {
            return _Instance.polisiTilang;
        }
    }

    public int spawnedAI;
    public int maxAI;

    public int maxBus = 2;

    #region Intro Section
    void Awake()
    {
        _Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < ais.Count; i++)
        {
            ais[i].CreatePool();
        }
        for (int i = 0; i < passengers.Count; i++)
        {
            passengers[i].CreatePool();
        }
        polisiTilang.CreatePool();
    }
    #endregion

    void OnEnable()
    {
        UIManager.OnQualitySet += SetMaxAI;
    }
    void OnDisable()
    {
        UIManager.OnQualitySet -= SetMaxAI;
    }

    public static AIWheelDrive AI
    {
        get
        {
            if (_Instance.spawnedAI < _Instance.maxAI)
            {
                _Instance.spawnedAI++;
                int index = 0;
                // Random.Range(0, 100) > 10 holds for 89 of 100 values, so 89% of spawns draw from
                // index 2 up; of the rest, 4 in 10 (values 6 to 9) take index 1, about 4.4%
                // overall, and the others keep index 0, about 6.6%. ais needs at least three
                // entries.
                if (Random.Range(0, 100) > 10)
                {
                    index = Random.Range(2, _Instance.ais.Count);
                }
                else if (Random.Range(0, 10) > 5)
                {
                    index = 1;
                }
                return _Instance.ais[index].Spawn();
            }

            return null;
        }
    }

    public static void AssignAIRemoval()
    {
        UnityAdsManager.videoFinish -= _Instance.Recycle;
        // Removing first keeps a single subscription however often this is called.
        UnityAdsManager.videoFinish += _Instance.Recycle;
    }
    public static void ResignAIRemoval()
    {
        UnityAdsManager.videoFinish -= _Instance.Recycle;
    }

    public void Recycle()
    {
        var ai = FindObjectsOfType<AIWheelDrive>();
        for (int i = 0; i < ai.Length; i++)
        {
            ai[i].CancelRecycle();
            ai[i].Recycle();
        }

        // The count is zeroed after the loop whatever the per-car recycles did to it, and the
        // handler then unsubscribes, so it runs once per AssignAIRemoval.
        _Instance.spawnedAI = 0;
        UnityAdsManager.videoFinish -= Recycle;
    }

    public static void OnRecycle()
    {
        _Instance.spawnedAI -= 1;
    }

    /// <summary>
    /// These spawns are not held back by maxAI, but they count while they drive, as each recycle
    /// uncounts one. Passing bus as true also allows index 1.
    /// </summary>
    public static AIWheelDrive GetAI(bool bus = false)
    {
        // Index 0 is never drawn here, and since the cap is skipped, spawnedAI can pass maxAI; the
        // AI property then returns null until recycles lower it.
        _Instance.spawnedAI++;
        int index = 0;
        if (!bus)
        {
            index = Random.Range(2, _Instance.ais.Count);
        }
        else
        {
            index = Random.Range(1, _Instance.ais.Count);
        }
        return _Instance.ais[index].Spawn();
    }

    void SetMaxAI(int i)
    {
        // Quality 0 allows 10 cars, 1 allows 15, any other value 20.
        switch (i)
        {
            case 0:
                maxAI = 10;
                break;
            case 1:
                maxAI = 15;
                break;
            default:
                maxAI = 20;
                break;
        }
    }
}
