using SylaRiaFramework;

/// <summary>
/// ゲーム全体の状態
/// </summary>
public static class Global
{
	/// <summary>
	/// Power and energy mode, switched on by the server bind "is_two_paramater" = "1".
	/// </summary>
	public static bool isTwoParamater
	{
		get { return Server.GetBind("is_two_paramater") == "1"; }
	}

	/// <summary>
	/// An item has a new mark to show.
	/// </summary>
	public static bool isAnnotation = false;

	/// <summary>
	/// Screen changes since the last transition interstitial.
	/// </summary>
	public static int interstitial_cnt = 0;
}
