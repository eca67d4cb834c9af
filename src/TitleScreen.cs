/*
 * Keeps this object alive across scene loads, then destroys it about two seconds after the "Main"
 * or "Story" scene is loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleScreen : MonoBehaviour {

	SpriteRenderer sr;
	float a;
	bool isDisappear;
	float timer;

	void Start(){
		DontDestroyOnLoad (gameObject);
		isDisappear = false;
		a = 1.0f;
	}

	void Update(){
		// Once set, isDisappear stays true, so the countdown continues even if another scene
		// loads.
		if (Application.loadedLevelName == "Main" || Application.loadedLevelName == "Story") {
			isDisappear = true;
		}

		if (!isDisappear) {
			return;
		}

		timer += Time.deltaTime;

		if (timer > 2.0f) {
			Destroy (gameObject);
		}

	}
}
