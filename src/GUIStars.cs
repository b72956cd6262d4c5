/*
 * Shows a star rating by activating the first StarCount star objects. When the count changes to a
 * nonzero value, it also moves a particle onto the last lit star and plays a collect sound.
 */
using UnityEngine;

public class GUIStars : MonoBehaviour
{
	public GameObject[] Stars;
	public GameObject MyParticle;

	public AudioClip AudioCollected;


	private int _StarCount;
	void OnEnable(){
		if (AudioCollected != null) {
			// The AudioSource is added if it is missing and set up to play only when triggered.
			NGUITools.AddMissingComponent<AudioSource>(gameObject);
			GetComponent<AudioSource>().clip = AudioCollected;
			GetComponent<AudioSource>().playOnAwake = false;
			GetComponent<AudioSource>().loop = false;
		}
	}
	public int StarCount {
		get {
			return _StarCount;
		}
		set {
			int oldValue = _StarCount;

			// The count is capped at the number of stars, so setting 5 with three stars gives 3.
			_StarCount = Mathf.RoundToInt (Mathf.Min (value, Stars.Length));

			foreach (GameObject g in Stars)
				g.SetActive (false);

			for (int i = 0; i < _StarCount; i++) {
				Stars [i].SetActive (true);
			}

			// Effects fire only when the count changes, so assigning the same count again stays
			// silent.
			if (MyParticle != null && _StarCount != 0 && _StarCount != oldValue) {
				MyParticle.transform.position = Stars [_StarCount - 1].transform.position;
				MyParticle.SetActive (true);
			}

			if (AudioCollected != null && _StarCount != 0 && _StarCount != oldValue) {
				GetComponent<AudioSource>().Play();
			}
		}
	}
}
