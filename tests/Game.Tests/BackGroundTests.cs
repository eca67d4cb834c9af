/*
 * Pauses and resumes the game through EngineHost and checks how BackGroundManager credits
 * production, energy, enemy encounters and weapons for the time away, and how energy running out
 * leads to rebirth. Longer absences are faked by moving BraradorNotification.service.start or
 * DM.onPauseTime back while paused. After each resume, Until waits for isCalced before anything is
 * read.
 */
using System;
using System.IO;
using System.Threading;
using com.brarador.androidnotification;
using SylaRiaFramework;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// Background catch-up, energy and rebirth.
/// </summary>
public class BackGroundTests
{
	[Fact]
	public void ResumeAdoptsTheServiceResultWhenItsIntervalAgreesWithTheServer()
	{
		Start();
		// Four prod1 after ResetSpeed is the rate that the 0.5 * 4 per-second bounds below are
		// built on.
		DM.autoprodNum["prod1"] = 4;
		DM.ResetSpeed();
		DM.weaponNum["weapon1"] = 2;
		double prod = DM.Prod;

		EngineHost.SendPause(true);
		Assert.False(BackGroundManager.Instance.isCalced);
		Assert.Equal("true", Memorizer.GetString("isQuitBack"));
		// These changes made while paused are undone on resume: the weapon is back at 2 and energy
		// at 100.
		DM.weaponNum["weapon1"] = 0;
		DM.energy = 50;
		Thread.Sleep(1500);
		EngineHost.SendPause(false);
		Until(() => BackGroundManager.Instance.isCalced);

		// After 1.5 s of sleep the gain must fall between 0.5*4*1.4 = 2.8 and 0.5*4*2.5 = 5.
		Assert.InRange(DM.Prod - prod, 0.5 * 4 * 1.4, 0.5 * 4 * 2.5);
		Assert.Equal(2, DM.weaponNum["weapon1"]);
		Assert.Equal(100, DM.energy);
		Assert.Equal("false", DM.isQuitBack);

		DM.OnAppTime = 100;
		EngineHost.SendPause(true);
		// The service start moves 10 s back and port 1 makes the server unreachable; the gain is
		// then 20 to 24, which is 0.5*4*10 plus up to 4.
		BraradorNotification.service.start -= TimeSpan.FromSeconds(10);
		prod = DM.Prod;
		Environment.SetEnvironmentVariable("GAME_SERVER_PORT", "1");
		EngineHost.SendPause(false);
		Until(() => BackGroundManager.Instance.isCalced);
		Assert.InRange(DM.Prod - prod, 0.5 * 4 * 10, 0.5 * 4 * 10 + 4);
	}

	[Fact]
	public void ResumeSimulatesEncountersAndWeaponsWhenTheDeviceIntervalIsTooLong()
	{
		Start();
		DM.autoprodNum["prod1"] = 4;
		DM.ResetSpeed();
		DM.weaponNum["weapon1"] = 1;
		// With a zero encounter rate for doku1 and doku3, only doku2 can be met.
		DM.tableEnemy["doku1"][(int)EnemyIndex.ENEMYENCOUNTERRATE] = "0";
		DM.tableEnemy["doku3"][(int)EnemyIndex.ENEMYENCOUNTERRATE] = "0";

		EngineHost.SendPause(true);
		// The service interval becomes 2000 s longer while the device pause time moves only 1000
		// s, so the intervals disagree.
		BraradorNotification.service.start -= TimeSpan.FromSeconds(2000);
		DM.onPauseTime -= 1000;
		EngineHost.SendPause(false);
		Until(() => BackGroundManager.Instance.isCalced);

		Assert.Equal(3, DM.enemyEncount);
		Assert.Equal(1, DM.enemyBreakOnBack);
		Assert.Equal(0, DM.weaponNum["weapon1"]);
		Assert.Equal(new[] { "doku2", "doku2", "doku2", null }, DM.enemyNameLog);
		Assert.Equal(new[] { "逃げた", "逃げた", "倒した", null }, DM.enemyStatusLog);
		Assert.Equal(40, DM.energy);
		Assert.Equal(60, DM.enemyDamage);
		// Lower bound: ((600+600)*0.8+600)*0.8 = 1248.
		Assert.InRange(DM.Prod, ((600 + 600) * 0.8 + 600) * 0.8, 1250);
		Assert.InRange(DM.enemyDestroyLog[0], (960 + 600) * 0.2, 312.5);
	}

	[Fact]
	public void ALaunchAfterBeingKilledInTheBackgroundCatchesUpFromTheServerClock()
	{
		Start();
		string path = Application.persistentDataPath;
		DM.autoprodNum["prod1"] = 4;
		DM.ResetSpeed();
		EngineHost.SendPause(true);
		EngineHost.SendQuit();
		string save = File.ReadAllText(path + "/savedata.json");
		double pause = double.Parse(Memorizer.GetString("onPauseTime"));
		// Moves the saved onPauseTime 700 s earlier in savedata.json, so the relaunch from the
		// same folder sees a long absence.
		File.WriteAllText(path + "/savedata.json", save.Replace("\"onPauseTime\":\"" + pause, "\"onPauseTime\":\"" + (pause - 700)));

		Start(path);
		Assert.Equal(2, DM.enemyEncount);
		Assert.Equal("false", DM.isQuitBack);
		Assert.StartsWith("doku", DM.enemyNameLog[1]);
	}

	[Fact]
	public void EnergyAtZeroRebirthsAndProductionGoesOn()
	{
		Start();
		DM.autoprodNum["prod1"] = 10;
		DM.ResetSpeed();
		DM.SetAddProd(500);
		MainCameraSetting.Instance.transform.position = new Vector3(0, -300, 0);

		DM.SetSubEnergy(60, true);
		Assert.Equal(40, DM.energy);
		DM.SetSubEnergy(40, true);
		Assert.Equal(2, DM.tensei);
		Assert.Equal(0, DM.Prod);
		Assert.Equal(100, DM.energy);
		// Worked: -100*3 + 160 = -140 for the camera's lower limit after rebirth.
		Assert.Equal(-100 * 3 + 160, MainCameraSetting.Instance.limitBottom);
		Assert.Equal(0, MainCameraSetting.Instance.transform.position.y);
		Assert.Equal("ProdScene", SceneCreator.Instance.nowScene.name);

		Run(3f);
		Assert.False(DM.isDead);
		Assert.True(DM.Prod > 0);

		// With this bind at 0, SetSubEnergy(100) leaves energy and tensei unchanged; it is set
		// back to 1 afterwards for the tests that follow.
		Server.SetBinds("is_two_paramater,0");
		DM.SetSubEnergy(100);
		Assert.Equal(100, DM.energy);
		Assert.Equal(2, DM.tensei);
		Server.SetBinds("is_two_paramater,1");
	}
}
