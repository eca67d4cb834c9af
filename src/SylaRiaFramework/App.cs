namespace SylaRiaFramework
{
	/// <summary>
	/// アプリ状態
	/// </summary>
	public static class App
	{
		/// <summary>
		/// A post made for the share boost is waiting for its result.
		/// </summary>
		public static bool isPostBoost = false;
	}
}
