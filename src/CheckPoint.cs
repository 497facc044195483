/*
 * After the base trigger handling, stores the vehicle's position and rotation, distance, fuel,
 * passenger count, telolet count and this checkpoint's map. These go into EasySaveManager
 * properties and ES2 keys starting with "last".
 */
using UnityEngine;

public class CheckPoint : PlayerDetector
{

    public string map;
    #region Collision
    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);
        SaveLocation();
    }
    #endregion

    #region Helper
    private void SaveLocation()
    {
        // The pose is read from BusElementAssistant.Vehicle at the moment of entry, not from the
        // object that entered.
        EasySaveManager.LastPosition = BusElementAssistant.Vehicle.transform.position;
        EasySaveManager.LastRotation = BusElementAssistant.Vehicle.transform.rotation;
        ES2.Save(BusElementAssistant.Distance, "lastdistance");
        ES2.Save(BusElementAssistant.Fuel, "lastfuel");
        ES2.Save(BusElementAssistant.TotalPassenger, "lastpassenger");
        ES2.Save(BusElementAssistant.TeloletCount, "lasttelolet");
        EasySaveManager.LastMap = map;
    }
    #endregion
}
