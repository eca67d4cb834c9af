using UnityEngine;
using SylaRiaFramework;

/// <summary>
/// レビュー依頼: at the checkpoint the bind "review_checkpoint" names (start, tap or share; taps count
/// from "review_checkpoint_tap"), asks once for a review.
/// </summary>
public class ReviewManager : MonoBehaviour {

	public static ReviewManager instance = null;
	const string KEY_ASKED = "is_review_asked";

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void CheckPoint_Start() {
		Ask("start");
	}

	public void CheckPoint_Tap(double touch) {
		int cnt = 0;
		if (int.TryParse(Server.GetBind("review_checkpoint_tap"), out cnt) && touch >= cnt) {
			Ask("tap");
		}
	}

	public void CheckPoint_Share() {
		Ask("share");
	}

	void Ask(string checkPoint) {
		if (Server.GetBind("review_checkpoint") != checkPoint || PlayerPrefs.HasKey(KEY_ASKED)) {
			return;
		}
		PlayerPrefs.SetInt(KEY_ASKED, 1);
		DialogManager.instance.ShowSubmitDialog(Server.GetBind("review_popup_title"), Server.GetBind("review_popup_disc"), b => {
			Application.OpenURL(Server.GetBind("review_url"));
		});
	}
}
