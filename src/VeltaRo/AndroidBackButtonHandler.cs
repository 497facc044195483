using UnityEngine;
using UnityEngine.UI;

namespace VeltaRo
{
    /// <summary>
    /// Maps the Android back key to whichever button is currently registered.
    /// </summary>
    public class AndroidBackButtonHandler : MonoBehaviour
    {
        /// <summary>
        /// Static, so the last registered button applies across all handler instances.
        /// </summary>
        public static Button ActionButton;

        public Button defaultButton;

        #region Monobehavior
        void Awake()
        {
            ActionButton = defaultButton;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackButtonPressed();
            }
        }

        #endregion

        #region Helper
        private void OnBackButtonPressed()
        {
            // Inactive or disabled buttons ignore the back key.
            if (ActionButton.isActiveAndEnabled)
            {
                ActionButton.onClick.Invoke();
            }
        }

        public void RegisterActionButton(Button btn)
        {
            ActionButton = btn;
        }

        public void ResetButton()
        {
            ActionButton = defaultButton;
        }
        #endregion
    }
}
