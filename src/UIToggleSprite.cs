/*
 * Cycles the Image on the same object through its sprites each time its Button is clicked, while
 * canToggle is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIToggleSprite : MonoBehaviour {

	private Image img;
	private Button btn;
	public Sprite[] sprites;
	private int index;
	public bool canToggle = true;


	private void Awake() {
		img = GetComponent<Image>();
		btn = GetComponent<Button>();
	}
	private void OnEnable() {
		btn.onClick.AddListener(() => {
			if (canToggle) {
				Toggle();
			}
		});
	}
	private void OnDisable() {
		btn.onClick.RemoveAllListeners();
	}

	// Public functions
	public void Toggle() {
		// Wraps past the last sprite: with three sprites the index runs 1, 2, 0, so the first
		// toggle shows sprites[1].
		index = (index + 1) % sprites.Length;
		img.sprite = sprites[index];
	}
}
