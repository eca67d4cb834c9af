using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ダイアログ管理: one submit dialog at a time; another waits until the shown one is submitted.
/// </summary>
public class DialogManager : MonoBehaviour
{
	public static DialogManager instance = null;

	public string title;
	public string message;
	public bool isShow = false;

	Action<bool> callback;
	Queue<Action> waiting = new Queue<Action>();

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void ShowSubmitDialog(string title, string message, Action<bool> callback)
	{
		if(isShow)
		{
			waiting.Enqueue(() => ShowSubmitDialog(title, message, callback));
			return;
		}
		this.title = title;
		this.message = message;
		this.callback = callback;
		isShow = true;
		Debug.Log("Dialog: " + title + " / " + message);
	}

	/// <summary>
	/// 決定ボタン: closes the dialog and calls back.
	/// </summary>
	public void Submit()
	{
		if(!isShow) return;
		isShow = false;
		callback(true);
		if(waiting.Count > 0) waiting.Dequeue()();
	}
}
