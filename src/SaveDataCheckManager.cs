/// <summary>
/// セーブデータ形式の確認
/// </summary>
public static class SaveDataCheckManager
{
	/// <summary>
	/// The loaded save is of the old per-key form: it has data, but neither "check_data" nor the
	/// list keys that SaveSaveData writes.
	/// </summary>
	public static bool oldData
	{
		get { return Memorizer.list.Count > 0 && !Memorizer.HasKey("check_data") && !Memorizer.HasKey("AutoProdStatus"); }
	}
}
