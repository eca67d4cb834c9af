/// <summary>
/// tableEnemyの列
/// </summary>
public enum EnemyIndex
{
	/// <summary>
	/// Encounter weight, given to the Android service.
	/// </summary>
	ENEMYENCOUNT = 1,
	/// <summary>
	/// The same weight, read by the local simulation.
	/// </summary>
	ENEMYENCOUNTERRATE = 1,
	/// <summary>
	/// Weapon keys that beat the enemy, separated by spaces.
	/// </summary>
	ENEMYWEAPONLIST = 2,
	/// <summary>
	/// Share of the Power an escaped enemy destroys.
	/// </summary>
	ENEMYDESTROY = 3,
	/// <summary>
	/// Energy an escaped enemy takes.
	/// </summary>
	ENEMYDAMAGE = 4,
}
