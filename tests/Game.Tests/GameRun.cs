using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SylaRiaFramework;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the scene as the Player builds it, against the game server stand-in serving ServerData/.
/// </summary>
public static class GameRun
{
	static GameServer.GameServer server;
	static string port;

	public static DataManager DM => DataManager.Instance;

	/// <summary>
	/// Starts the game on a new data folder (or the given one) and runs it until the data are loaded and
	/// the first screen is up; with explained, the background explanation is submitted.
	/// </summary>
	public static DataManager Start(string dataPath = null, bool explained = true)
	{
		if(server == null)
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			server = StartServer(GameServer.GameServer.FindDataDir());
			port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		}
		Environment.SetEnvironmentVariable("GAME_SERVER_PORT", port);
		EngineHost.Reset();
		UnityEngine.Random.InitState(1);
		Application.persistentDataPath = dataPath ?? Directory.CreateTempSubdirectory("game").FullName;
		WeaponButton.isFirstBuy = App.isPostBoost = Global.isAnnotation = false;
		Global.interstitial_cnt = User.chip = 0;
		Scene.Build();
		Until(() => DM.isLoadedAll && SceneCreator.Instance.nowScene != null && AdManager.ins.OnShowTotalProdInter != null);
		if(explained) Until(() => ExplainManager.Instance.isExplained[0] || Submit("バックグラウンド"));
		return DM;
	}

	/// <summary>
	/// A game server on a free port, which the game is pointed at.
	/// </summary>
	public static GameServer.GameServer StartServer(string dataDir)
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_PORT", port.ToString());
		return GameServer.GameServer.Start(port, dataDir);
	}

	/// <summary>
	/// Submits the dialog shown if its title starts so.
	/// </summary>
	public static bool Submit(string title)
	{
		if(!DialogManager.instance.isShow || !DialogManager.instance.title.StartsWith(title)) return false;
		DialogManager.instance.Submit();
		return true;
	}

	public static void Until(Func<bool> done)
	{
		Stopwatch sw = Stopwatch.StartNew();
		while(!done())
		{
			Assert.True(sw.Elapsed.TotalSeconds < 20, "timed out");
			Scene.Frame(0.05f);
			Thread.Sleep(1);
		}
	}

	public static void Run(float seconds)
	{
		for(float t = 0; t < seconds; t += 0.05f) Scene.Frame(0.05f);
	}
}
