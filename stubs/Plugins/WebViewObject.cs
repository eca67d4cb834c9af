// Stand-in for the web view plugin: keeps the URL, visibility and margins it is given; loads nothing.
using UnityEngine;
using System;

public class WebViewObject : MonoBehaviour
{
	public string url;
	public bool visibility = false;
	public int[] margins;

	Action<string> callback;

	public void Init(Action<string> callback)
	{
		this.callback = callback;
	}

	public void SetVisibility(bool visibility)
	{
		this.visibility = visibility;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		margins = new int[] { left, top, right, bottom };
	}

	public void LoadURL(string url, string name)
	{
		this.url = url;
		Debug.Log("WebView: " + url);
	}
}
