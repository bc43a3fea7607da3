/*
 * Keeps a private flicker flag that SetActive sets and Update tests each frame.
 */
using UnityEngine;

public class ObjectFlicker : MonoBehaviour {
	
	private bool isFlick = false;
	
	void Awake() {
	}
	
	void Update () {
		if(isFlick) {
		}
	}
	
	void SetActive(bool active) {
		isFlick = active;
	}
}
