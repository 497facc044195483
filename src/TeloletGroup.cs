/*
 * Runs a group that waits to hear a telolet. Activate starts its audio and turns it to face the
 * bus every frame. The first telolet heard while active gives one point through
 * IncreaseTeloletScore, plays a cheer, and stops the group. Boo stops it without a point. Both
 * flags reset on each enable.
 */
using UnityEngine;

public class TeloletGroup : PlayerDetector
{
    public bool isActive;
    public bool giveBonus;
    public AudioSource audio;

    private void OnEnable()
    {
        isActive = false;
        BusElementAssistant.OnTelolet += HearTelolet;
        giveBonus = false;
    }

    private void OnDisable()
    {
        BusElementAssistant.OnTelolet -= HearTelolet;
    }

    private void Update()
    {
        if (isActive)
        {
            transform.LookAt(BusElementAssistant.Vehicle.transform.position);
        }
    }

    public void Activate()
    {
        isActive = true;
        audio.Play();
    }

    public void HearTelolet()
    {
        if (isActive && !giveBonus)
        {
            // Setting giveBonus first limits the point to once per enable, even if Activate runs
            // again.
            giveBonus = true;
            AudioController.Play("Bocah_Cheer");
            BusElementAssistant.IncreaseTeloletScore(1);
            isActive = false;
            audio.Stop();
        }
    }

    public void Boo()
    {
        if (isActive)
        {
            audio.Stop();
            isActive = false;
        }
    }
}
