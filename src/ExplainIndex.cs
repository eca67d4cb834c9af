/// <summary>
/// 説明の番号 (slots of ExplainManager.isExplained)
/// </summary>
public enum ExplainIndex
{
	BACKGROUND = 0,
}
