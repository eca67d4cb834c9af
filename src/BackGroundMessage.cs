/// <summary>
/// tableSomethingの"BackGroundMessage"行の列: the texts of the background notices.
/// </summary>
public enum BackGroundMessage
{
	SHOTDOWN = 1,
	LOST,
	ENEMY,
	ENCOUNTER,
	SLASH,
	KILLEDENEMY,
	LVUP,
}
