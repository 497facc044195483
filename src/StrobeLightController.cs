/*
 * Draws strobe flashes as hand-set particles. Each entry in decalData gives one particle's
 * position, size and colour. DisplayParticle fills the left half, the right half, or all of the
 * particles array and pushes it to the child particle system. Hiding zeroes every alpha and
 * deactivates the system. The colour methods rewrite decalData, and Mirror appends x-flipped
 * copies of the entries.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ParticleDecalData
{
    // Position of the decal relative to the transform
    public Vector3 position;

    // Scale of the decal
    public float size;

    // Color of the decal
    public Color color;

    // Set the data
    public ParticleDecalData(Vector3 p, float s, Color c)
    {
        position = p;
        size = s;
        color = c;
    }
}

public class StrobeLightController : MonoBehaviour
{
    private ParticleSystem strobeParticleSystem;
    private ParticleSystem.Particle[] particles;

    public Gradient colorGradient;
    public int maxDecal = 6;
    public List<ParticleDecalData> decalData = new List<ParticleDecalData>();

    private void Awake()
    {
        strobeParticleSystem = GetComponentInChildren<ParticleSystem>();
        // The Inspector value is replaced by the entry count, and the particle buffer is sized to
        // it. Entries added later by Mirror get no particle slot.
        maxDecal = decalData.Count;
        particles = new ParticleSystem.Particle[maxDecal];
    }

    public void DisplayParticle(eStrobeSide side)
    {
        int i = 0;
        int i2 = maxDecal;
        switch (side)
        {
            case eStrobeSide.LEFT:
                // With 6 decals LEFT covers 0–2 and RIGHT covers 3–5; with 5 decals LEFT covers
                // 0–1 and RIGHT covers 2–4.
                i2 = (int) (maxDecal / 2f);
                break;
            case eStrobeSide.RIGHT:
                i = (int)(maxDecal / 2f);
                break;
            default:
                break;
        }
        for (int j = i; j < i2; j++)
        {
            particles[j].position = decalData[j].position;
            particles[j].startSize = decalData[j].size;
            particles[j].startColor = decalData[j].color;
        }
        strobeParticleSystem.gameObject.SetActive(true);
        // The whole buffer is sent, so the half that was not rewritten keeps whatever values it
        // last held.
        strobeParticleSystem.SetParticles(particles, particles.Length);
    }

    public void HideAllParticle()
    {
        HideParticle(eStrobeSide.LEFT);
        HideParticle(eStrobeSide.RIGHT);
    }

    public void HideParticle(eStrobeSide side)
    {
        // Every decal's colour is copied with alpha 0, and the system is switched off.
        for (int j = 0; j < maxDecal; j++)
        {
            Color c = decalData[j].color;
            c.a = 0;
            particles[j].startColor = c;
        }
        strobeParticleSystem.gameObject.SetActive(false);
    }

    public void RandomColor()
    {
        for (int i = 0; i < maxDecal; i++)
        {
            decalData[i].color = colorGradient.Evaluate(Random.Range(0f, 1f));
        }
    }

    public void UniformRandomColor()
    {
        ChangeColor(colorGradient.Evaluate(Random.Range(0f, 1f)));
    }

    void ChangeColor(Color c)
    {
        for (int i = 0; i < maxDecal; i++)
        {
            decalData[i].color = c;
        }
    }

    public void Mirror()
    {
        int l = decalData.Count - 1;
        // Walks backward, so the appended copies are in reverse order and the count doubles: 3
        // entries become 6, with entries 3–5 mirroring 2, 1 and 0.
        for (int i = l; i >= 0; i--)
        {
            Vector3 newPos = decalData[i].position;
            newPos.x *= -1;
            decalData.Add(new ParticleDecalData(newPos, decalData[i].size, decalData[i].color));
        }
    }
}
