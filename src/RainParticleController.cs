/*
 * Rain effect that eases its emission rate toward a target each frame. Enabling ramps slowly from
 * 0 up to emissionRateLimit. Disable ramps faster down to 0 and then recycles the object once the
 * rate is close enough.
 */
using UnityEngine;

public class RainParticleController : ParticleController
{

    #region Attributes
    public float emissionRate;
    public float targetRate;
    public float emissionRateLimit = 500;
    private ParticleSystem.EmissionModule emission;
    [SerializeField]
    private bool isCalculate;
    private float speed;

    #endregion

    #region Messages

    private void Update()
    {
        if (isCalculate)
        {
            emissionRate = Mathf.Lerp(emissionRate, targetRate, Time.deltaTime * speed);
            emission.rateOverTime = emissionRate;
            // Lerp never lands exactly on the target, so the ramp stops within 10 of it; with a
            // target of 0 it stops below 10 and recycles.
            if (Mathf.Abs(emissionRate - targetRate) < 10f)
            {
                isCalculate = false;
                if(targetRate == 0)
                {
                    this.Recycle();
                }
            }
        }
    }

    private void OnEnable()
    {
        emission = particle.emission;
        emission.rateOverTime = 0;
        emissionRate = 0;
        targetRate = emissionRateLimit;
        speed = .2f;
        isCalculate = true;
    }
    #endregion

    #region Utilities
    public override void Disable()
    {
        targetRate = 0;
        speed = .6f;
        isCalculate = true;
    }
    #endregion
}
