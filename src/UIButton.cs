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
        // Added once, so a button enabled again still plays its sound once.
        btn.onClick.AddListener(() => { AudioController.Play(sfxID); });
    }
    #endregion
}
