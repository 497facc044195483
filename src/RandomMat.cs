/*
 * Each time the object is enabled, picks one random material and gives that same material to every
 * listed renderer.
 */
using UnityEngine;

public class RandomMat : MonoBehaviour
{
    public Material[] mats;
    public MeshRenderer[] rend;

    private void OnEnable()
    {
        Material mat = mats[Random.Range(0, mats.Length)];
        for (int i = 0; i < rend.Length; i++)
        {
            rend[i].material = mat;
        }
    }
}
