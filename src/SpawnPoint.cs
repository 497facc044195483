/*
 * On enable, places the bus here if this point's location is the chosen start map and no saved
 * "lastposition" key exists, and records that location as the start. In the editor, it draws a
 * wire cube of the given size at the point.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public string location = "BDG";
    public float size = 2;

    private void OnEnable()
    {
        if (MapManager.StartMap == location && !ES2.Exists("lastposition"))
        {
            EasySaveManager.Start_Location = location;
            BusElementAssistant.SpawnBus(transform.position, transform.rotation);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(transform.position, new Vector3(size, size, size));
    }
}
