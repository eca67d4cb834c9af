using UnityEngine;

/// <summary>
/// フィルター管理: shows the indicator over the screen and hides it by itself after the given seconds.
/// </summary>
public class FilterManager : SMonoBehaviour<FilterManager>
{
	float timer = 0;

	public void ShowIndicator(float seconds)
	{
		Indicator.instance.isUse = true;
		timer = seconds;
	}

	public void HideIndicator()
	{
		Indicator.instance.isUse = false;
		timer = 0;
	}

	void Update()
	{
		if(timer <= 0) return;
		timer -= Time.deltaTime;
		if(timer <= 0) HideIndicator();
	}
}
