using UnityEngine;
using System.Collections;

public class OnAppIndicator : MonoBehaviour {

	/// <summary>
	/// DataManager cs.
	/// </summary>
	private DataManager DM;

	// Use this for initialization
	void Start () {
		DM = SMonoBehaviour<DataManager>.Instance;
		StartCoroutine(Init());
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	/// <returns>The init.</returns>
	private IEnumerator Init() {
		// Polls every 0.1 seconds rather than each frame; this object is destroyed only after
		// isLoadedAll becomes true.
		while (!DM.isLoadedAll) {
			yield return new WaitForSeconds(0.1f);
		}

		Debug.Log ("AAAAAAAAAAAAAisLoaded");
		Destroy(this.gameObject);
	}
}
