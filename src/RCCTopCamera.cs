/*
 * Exposes one LayerMask field for the Inspector and adds no behaviour.
 */
using UnityEngine;

public class RCCTopCamera : MonoBehaviour
{
    public LayerMask layer;
}
