/*
 * Starts the game through GameRun and checks what loading brings in, how production grows each
 * second, tap counting and item marks, the end dialog, and saving across a quit and relaunch. The
 * save tests call EngineHost.SendQuit and then Start on the same folder, or write an old per-key
 * savedata.json before Start. The last test checks NumberUtility's bracketed list format and unit
 * formatting directly, without running the game.
 */
using System.IO;
using SylaRiaFramework;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// Start and load, production, save and load.
/// </summary>
public class StartTests
{
	[Fact]
	public void StartLoadsBindsSaveTablesAndClockThenDecidesTheLaunchInterstitial()
	{
		// With explained false, the background explanation dialog is left open so it can be
		// submitted below.
		Start(explained: false);

		Assert.Equal(3, DM.tableProd.Count);
		Assert.Equal(1e18, DM.endProd);
		Assert.True(DM.tableSomething.ContainsKey("NotificationInterval"));
		// Achievements and character statuses together load five rows.
		Assert.Equal(5, DM.tableAchievement.Count + DM.tableCharaStatus.Count);
		Assert.True(DM.onResumeTime > 1.7e9);
		Assert.Null(GameObject.Find("OnAppIndicator"));
		Assert.True(Submit("バックグラウンド"));
		// An interstitial may or may not show at launch, so it is closed only if one is up.
		if(AD_AdMob.ins.isInterstitial) AD_AdMob.ins.Close();
		Assert.True(AdManager.ins.isInited);
	}

	[Fact]
	public void PowerGrowsEachSecondAtTheSpeedOfOwnedAutoProducersTimesBoost()
	{
		Start();
		DM.autoprodNum["prod1"] = 9;
		DM.autoprodNum["prod2"] = 1;
		DM.ResetSpeed();
		// Worked: 9 prod1 at 1 plus one prod2 at 5 gives 14; at 10 prod1 the prod1 part counts 2
		// each, so 10*2 + 5 = 25.
		Assert.Equal(9 + 5, DM.Speed);
		DM.autoprodNum["prod1"] = 10;
		DM.ResetSpeed();
		Assert.Equal(10 * 2 + 5, DM.Speed);

		Run(30f);
		// At 25 per second for 30 s the most is 750; the lower bound of 500 allows slack.
		Assert.InRange(DM.Prod, 25 * 20, 25 * 30);
		DM.boost = 60;
		DM.boostX = 2;
		double before = DM.Prod;
		Run(30f);
		// boostX 2 doubles the gain to 50 per second, and boost counts down by about 30 over the
		// 30 s.
		Assert.InRange(DM.Prod - before, 50 * 20, 50 * 30);
		Assert.InRange(DM.boost, 29, 31);

		DM.stockBoostNum = 2;
		// RenewStockData carries stockBoostNum into the boost1 item count.
		DM.RenewStockData();
		Assert.Equal(2, DM.itemNum["boost1"]);
	}

	[Fact]
	public void TapsCountAndReachTheTapInterstitialTheReviewCheckpointAndItemMarks()
	{
		Start();
		Run(1.1f);
		// At 30 taps a tap_inter shows and touchProd1 is still at -1.
		for(int i = 0; i < 30; i++) DM.SetAddProd(1, true);
		Assert.Equal(30, DM.touch);
		Assert.Equal("tap_inter", AdManager.ins.interstitial_type);
		Assert.Equal(-1, DM.itemStatus["touchProd1"]);

		// At 50 taps the dialog opens, and one frame later touchProd1 moves to 1 and is marked.
		for(int i = 0; i < 20; i++) DM.SetAddProd(1, true);
		Assert.Equal("レビューのお願い", DialogManager.instance.title);
		Run(0.1f);
		Assert.Equal(1, DM.itemStatus["touchProd1"]);
		Assert.Equal("true", DM.itemAnnotation["touchProd1"]);
		Assert.Equal(-1, DM.itemStatus["touchProd2"]);

		DM.itemStatus["touchProd1"] = 0;
		DM.autoprodNum["prod1"] = 10;
		// One frame moves touchProd2 and prod1Lv2 to 2, and the next moves prod1Lv2 to 1.
		Run(0.05f);
		Assert.Equal(2, DM.itemStatus["touchProd2"]);
		Assert.Equal(2, DM.itemStatus["prod1Lv2"]);
		Run(0.05f);
		Assert.Equal(1, DM.itemStatus["prod1Lv2"]);
		Assert.Equal(-1, DM.itemStatus["prod2Lv2"]);

		DM.itemStatus["prod2Lv2"] = 4;
		DM.autoprodNum["prod2"] = 1;
		Run(0.05f);
		Assert.Equal(0, DM.itemStatus["prod2Lv2"]);
	}

	[Fact]
	public void TheEndDialogShowsOnceAtTheStoryGoal()
	{
		Start();
		// Going past endProd of 1e18 opens the end dialog; later production doesn't open it again.
		DM.SetAddProd(1e18 + 1e3);
		Assert.True(Submit("百京"));
		Assert.Equal("true", DM.isEndDialog);
		Assert.Equal("true", DM.itemAnnotation["story1"]);
		DM.SetAddProd(1e3);
		Assert.False(DialogManager.instance.isShow);
	}

	[Fact]
	public void QuitSavesAndTheNextLaunchBringsEveryFigureBack()
	{
		Start();
		string path = Application.persistentDataPath;
		// The true argument counts this addition as a tap, which is why touch comes back as 1.
		DM.SetAddProd(1234, true);
		DM.autoprodNum["prod2"] = 4;
		DM.weaponNum["weapon3"] = 2;
		DM.itemAnnotation["boost1"] = "true";
		DM.achievement["sumprod1"] = 1;
		DM.PushEnemyLog("doku2", "逃げた", 1.5f, 2.5);
		EngineHost.SendQuit();

		Start(path);
		Assert.Equal(1234, DM.Prod);
		Assert.Equal(1, DM.touch);
		Assert.Equal(4, DM.autoprodNum["prod2"]);
		Assert.Equal(2, DM.weaponNum["weapon3"]);
		Assert.Equal("true", DM.itemAnnotation["boost1"]);
		Assert.Equal(1, DM.achievement["sumprod1"]);
		// Empty enemy log slots come back as "" rather than null.
		Assert.Equal(new[] { "doku2", "", "", "" }, DM.enemyNameLog);
		Assert.Equal(1.5f, DM.enemyDamageLog[0]);
		Assert.Equal(2.5, DM.enemyDestroyLog[0]);
		Assert.True(ExplainManager.Instance.isExplained[0]);
	}

	[Fact]
	public void AnOldPerKeySaveIsReadAndSavedInTheNewForm()
	{
		string path = Directory.CreateTempSubdirectory("game").FullName;
		// Old form: one JSON key per value, such as prod1AutoProdNum.
		File.WriteAllText(path + "/savedata.json", "{\"prod\":\"50\",\"prod1AutoProdNum\":\"7\",\"touchProd1ItemStatus\":\"0\",\"boost1ItemAnnotation\":\"true\",\"enemylog0\":\"doku3\",\"sumprod1ACHIEVEMENT\":\"1\"}");
		Start(path);
		Assert.True(SaveDataCheckManager.oldData);
		Assert.Equal(50, DM.Prod);
		Assert.Equal(7, DM.autoprodNum["prod1"]);
		Assert.Equal(0, DM.itemStatus["touchProd1"]);
		Assert.Equal("true", DM.itemAnnotation["boost1"]);
		Assert.Equal("doku3", DM.enemyNameLog[0]);
		Assert.Equal(1, DM.achievement["sumprod1"]);

		DM.SaveSaveData();
		Assert.False(SaveDataCheckManager.oldData);
		// The new form stores a list as bracketed values each followed by a comma, and check_data
		// becomes "1".
		Assert.Equal("[7,0,0,]", Memorizer.GetString("AutoProdNum"));
		Assert.Equal("1", Memorizer.GetString("check_data"));
	}

	[Fact]
	public void SaveListsRoundTripInEachForm()
	{
		int[] ints;
		double[] doubles;
		float[] floats = new float[3];
		string[] strings = new string[4];
		Assert.True(NumberUtility.TryValues(NumberUtility.FromValues(new[] { 3, -1, 0 }), out ints));
		Assert.Equal(new[] { 3, -1, 0 }, ints);
		Assert.True(NumberUtility.TryValues(NumberUtility.FromValues(new[] { 1.5, 1e20 }), out doubles));
		Assert.Equal(new[] { 1.5, 1e20 }, doubles);
		// Parsing into a ref array fills in order; the third float, which the text leaves out,
		// stays 0.
		Assert.True(NumberUtility.TryValues("[0.25,2,]", ref floats));
		Assert.Equal(new[] { 0.25f, 2f, 0f }, floats);
		// A null element is read back as "".
		Assert.True(NumberUtility.TryValues(NumberUtility.FromValues(new[] { "doku1", null, "", "x" }), ref strings));
		Assert.Equal(new[] { "doku1", "", "", "x" }, strings);
		Assert.True(NumberUtility.TryValues("[]", out ints));
		Assert.Empty(ints);
		// A value that isn't a number fails the whole parse.
		Assert.False(NumberUtility.TryValues("[1,a,]", out ints));

		Assert.Equal(new[] { true, false, true }, NumberUtility.ToBools("[1,0,1,]"));
		// ToBools takes either a bracketed list or a plain string of digits.
		Assert.Equal(new[] { false, true, true }, NumberUtility.ToBools("011"));
		// Worked: 123456789 with 2 decimals is shown as 1.23 of the 億 unit; 999 stays as it is,
		// and 1e16 is 1 of the 京 unit.
		Assert.Equal("1.23億", NumberUtility.FormatUnit(123456789, 2, false));
		Assert.Equal("999", NumberUtility.FormatUnit(999, 2, true));
		Assert.Equal("1京", NumberUtility.FormatUnit(1e16, 2, false));
	}
}
