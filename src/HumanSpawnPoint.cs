/*
 * Scene marker component that only stores an integer default animation index, zero unless set.
 */
using UnityEngine;

public class HumanSpawnPoint : MonoBehaviour {
	public int                  defaultAnimation = 0;
}
