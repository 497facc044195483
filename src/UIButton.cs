using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIButton : MonoBehaviour
{
    #region Attributes
    public Button btn;
    public string sfxID;
    #endregion

    #region Messages
    private void Awake()
    {
        btn = GetComponent<Button>();
    }

    private void OnEnable()
    {
        // Adds another listener on each enable and never removes it, so re-enabling the button
        // plays the sound more than once.
        btn.onClick.AddListener(() => { AudioController.Play(sfxID); });
    }
    #endregion
}
