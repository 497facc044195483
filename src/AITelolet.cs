/*
 * Plays a random horn clip one second after each BusElementAssistant.OnTelolet event while
 * subscribed through CanTelolet. Each CanTelolet(true) call adds another subscription, and each
 * false call removes one.
 */
using System.Collections;
using UnityEngine;

public class AITelolet : MonoBehaviour
{
    public AudioSource audio;
    public AudioClip[] telolet;

    public void CanTelolet(bool b)
    {
        if(b)
        {
            BusElementAssistant.OnTelolet += Telolet;
        } else
        {
            BusElementAssistant.OnTelolet -= Telolet;
        }
    }

    void Telolet()
    {
        this.StartCoroutine("TeloletHorn");
    }

    private IEnumerator TeloletHorn()
    {
        yield return new WaitForSeconds(1);
        audio.clip = telolet[Random.Range(0, telolet.Length)];
        audio.Play();
    }
}
