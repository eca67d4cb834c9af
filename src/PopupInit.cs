using UnityEngine;
using SylaRiaFramework;

/// <summary>
/// ポップアップ: the title, text and icon of an offer; its buy button sends OnBuy to the object that
/// opened it.
/// </summary>
public class PopupInit : SMonoBehaviour<PopupInit>
{
	public string title;
	public string text;
	/// <summary>
	/// What the offer shares; "false" while a boost runs, when it can't be bought.
	/// </summary>
	public string shareType;
	public string path;
	public bool isOpen = false;

	GameObject sender;

	/// <param name="param">Title, text, (unused), share type.</param>
	/// <param name="path">The icon, under persistentDataPath/Img.</param>
	/// <param name="n">Kept for the callers' form.</param>
	public void OnPopupUpdate(string[] param, string path, GameObject sender, int n = 0)
	{
		title = param[0];
		text = param[1];
		shareType = param[3];
		this.path = path;
		this.sender = sender;
		GetComponent<SpriteRenderer>().sprite = Util.GetSprite(path, new Vector2(0.5f, 0.5f));
		isOpen = true;
		Debug.Log("Popup: " + title + " / " + text + " (" + shareType + ")");
	}

	/// <summary>
	/// 購入ボタン
	/// </summary>
	void OnBuy()
	{
		if(!isOpen || shareType == "false") return;
		sender.SendMessage("OnBuy");
	}

	/// <param name="isPlaySE">Plays the close sound.</param>
	public void OnClose(bool isPlaySE)
	{
		isOpen = false;
		if(isPlaySE) SMonoBehaviour<SoundManager>.Instance.PlaySE(0);
	}
}
