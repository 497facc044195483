/*
 * Spins this wheel each frame by rotation times the parent SimpleAI's speed, only while it can
 * move.
 */
using UnityEngine;

public class AIWheel : MonoBehaviour
{
    public SimpleAI ai;
    public Vector3 rotation;

    void Awake()
    {
        this.ai = this.GetComponentInParent<SimpleAI>();
    }

    // Update is called once per frame
    void Update()
    {
        if (this.ai.canMove)
        {
            this.transform.Rotate(this.rotation * ai.speed);
        }
    }
}
