namespace SylaRiaFramework
{
	/// <summary>
	/// ユーザー情報
	/// </summary>
	public static class User
	{
		/// <summary>
		/// 言語ファイル: the ad rate binds are kept per language.
		/// </summary>
		public static string languageFile = "ja";

		/// <summary>
		/// チップ所持数, as the server last answered it.
		/// </summary>
		public static int chip = 0;
	}
}
