using UnityEngine;
using UnityEngine.UI;

public enum eGroupOutline
{
	LIVERY,
	VELG,
	KLAKSON,
	TELOLET,
	FBUMPER,
	RBUMPER,
	STROBO
}

/// <summary>
/// Marks a garage button as the chosen one by moving its list's outline onto it, on SetActive or
/// on a click of the button on this object. The outline's own visibility is left as it is.
/// </summary>
public class OutlineElement : MonoBehaviour {
	public RectTransform outline;
	public eGroupOutline group;
	public int id;

	void Awake () {
		Button btn = GetComponent<Button>();
		if (btn != null)
			btn.onClick.AddListener(SetActive);
	}

	public void SetActive () {
		// Parented to the element so the outline follows it as the list's layout moves it.
		outline.SetParent(transform, false);
		outline.localPosition = Vector3.zero;
	}
}
