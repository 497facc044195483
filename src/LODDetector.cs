/*
 * Raises the player-exit event each time this detector is enabled.
 */
using UnityEngine;

public class LODDetector : PlayerDetector {

    void OnEnable()
    {
        OnPlayerExit.Invoke();
    }
}
