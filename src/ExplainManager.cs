using UnityEngine;
using System.Collections;

/// <summary>
/// 説明管理: which explanations were shown, kept in the save as "Explained{i}". The background
/// explanation is shown once the game is up with its data, and marked when submitted.
/// </summary>
public class ExplainManager : SMonoBehaviour<ExplainManager>
{
	public bool[] isExplained = new bool[30];

	void Start()
	{
		for(int i = 0; i < isExplained.Length; i++)
		{
			isExplained[i] = Memorizer.GetString("Explained" + i) == "true";
		}
		StartCoroutine(ExplainBackGround());
	}

	IEnumerator ExplainBackGround()
	{
		yield return StartCoroutine(SMonoBehaviour<DataManager>.Instance.Inited());
		if(isExplained[(int)ExplainIndex.BACKGROUND]) yield break;

		DialogManager.instance.ShowSubmitDialog("バックグラウンド", "アプリを閉じている間もPowerは生産されます。\n敵が来たら武器で迎え撃ちます。", b => {
			isExplained[(int)ExplainIndex.BACKGROUND] = true;
		});
	}
}
