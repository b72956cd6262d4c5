/*
 * Defender skin in the showcase. When enabled, it plays its own clip on the parent's Animation and
 * shows its weapons; when disabled, it hides them.
 */
using UnityEngine;

public class GUIShowCaseDefenderSkin : MonoBehaviour {

	//Hierrachy
	public AnimationClip AnimClip;
	public float NormalizedTime; 
	Animation Anim;
	
	public GameObject[] weapons;

	void Awake () {
		
		// Skins share the parent's Animation; Awake runs before OnEnable, so Anim is set before
		// OnEnable uses it.
		Anim = transform.parent.gameObject.GetComponent<Animation>();
	}
	
	void OnEnable () {
		Anim.clip = AnimClip;
		Anim.Play();
		foreach (GameObject gObj in weapons) {
			gObj.SetActive(true);
		}
	}
	
	void OnDisable () {
		foreach (GameObject gObj in weapons) {
			gObj.SetActive(false);
		}
	}
}
