/*
 * Base for particle effects: Awake caches the required ParticleSystem for subclasses, and Disable
 * calls Recycle on this component. Subclasses can override either method.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleController : MonoBehaviour
{

    #region Attributes

    protected ParticleSystem particle;
    #endregion

    #region Messages

    protected virtual void Awake()
    {
        particle = GetComponent<ParticleSystem>();
    }
    #endregion


    #region Utilities

    public virtual void Disable()
    {
        this.Recycle();
    }
    #endregion
}
