/*
 * Plays Animator states chosen by an index into clipName, so other behaviours select clips by
 * number. The defaultClip entry plays on every enable.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class NPCAnimation : MonoBehaviour {
	public string[]                                 clipName;
	public int 										defaultClip = 0;
	[HideInInspector]
	public Animator                                 anim;

	void Awake () {
		anim = GetComponent<Animator> ();
	}

	void OnEnable () {
		if (anim != null) {
			Play (defaultClip);
		}
	}

	public void Play (int index) {
		// index must lie within clipName, or the array access throws.
		anim.Play (clipName [index]);
	}

	public void CrossFade (int index, float duration) {
		anim.CrossFade (clipName [index], duration);
	}
}
