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

        /// <summary>
        /// The frame of the last press handled, so one press clicks once whatever the number of
        /// handlers.
        /// </summary>
        static int pressedFrame = -1;

        #region Monobehavior
        void Awake()
        {
            ActionButton = defaultButton;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && pressedFrame != Time.frameCount)
            {
                pressedFrame = Time.frameCount;
                OnBackButtonPressed();
            }
        }

        #endregion

        #region Helper
        private void OnBackButtonPressed()
        {
            // Missing, destroyed, inactive or disabled buttons ignore the back key.
            if (ActionButton != null && ActionButton.isActiveAndEnabled)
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
