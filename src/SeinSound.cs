/*
 * Two public methods each play one indicator click sound through AudioController.
 */
using UnityEngine;

public class SeinSound : MonoBehaviour
{
    public void Winker1()
    {
        AudioController.Play("Winker_1");
    }

    public void Winker2()
    {
        AudioController.Play("Winker_2");
    }
}
