using UnityEngine;
using System;

/// <summary>
/// 敵管理: what escaped enemies do, from their tableEnemy row.
/// </summary>
public class EnemyManager : SMonoBehaviour<EnemyManager>
{
	/// <summary>
	/// Takes the energy of n escapes, at most the energy given, and returns it.
	/// </summary>
	public float OnDamage(string name, int n, float energy)
	{
		DataManager DM = SMonoBehaviour<DataManager>.Instance;
		float damage = Math.Min(float.Parse(DM.TableEnemyAt(name)[(int)EnemyIndex.ENEMYDAMAGE]) * n, energy);
		DM.SetSubEnergy(damage, true);
		return damage;
	}

	/// <summary>
	/// Destroys the share of the Power given that n escapes take, and returns it.
	/// </summary>
	public double OnDestroyed(string name, int n, double prod)
	{
		DataManager DM = SMonoBehaviour<DataManager>.Instance;
		double destroy = Math.Min(double.Parse(DM.TableEnemyAt(name)[(int)EnemyIndex.ENEMYDESTROY]) * n, 1) * prod;
		DM.SetSubProd(destroy, true);
		return destroy;
	}
}
