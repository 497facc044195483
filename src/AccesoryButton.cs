/*
 * Holds references to a button's label, image, outline, lock object and mesh filter.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccesoryButton : MonoBehaviour
{
    public Button btn;

    public Text label;

    public Image img;

    public OutlineElement outlineElement;

    public GameObject lockGO;

    public MeshFilter meshFilter;

}
