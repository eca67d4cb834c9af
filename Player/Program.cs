// The start: does the engine player's part. Starts the game server stand-in, builds the scene, runs frames in
// real time and reads typed commands: touch NAME, send NAME METHOD [ARG...], pause, resume, wait SECONDS, quit.
// Between pause and resume it runs no frames, as a device suspends the app.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		GameServer.GameServer.Start(GameServer.GameServer.Port, GameServer.GameServer.FindDataDir());

		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() => {
			string line;
			while((line = Console.ReadLine()) != null) lines.Add(line);
			lines.Add("quit");
		}) { IsBackground = true }.Start();

		Scene.Build();
		Stopwatch clock = Stopwatch.StartNew();
		double last = 0, waitUntil = 0;
		bool paused = false;
		while(true)
		{
			string line;
			if(clock.Elapsed.TotalSeconds >= waitUntil && lines.TryTake(out line))
			{
				string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if(words.Length == 0) continue;
				try
				{
					switch(words[0])
					{
						case "touch": Find(words[1])?.SendMessage("OnTouch"); break;
						case "send": Send(Find(words[1]), words[2], words[3..]); break;
						case "pause": EngineHost.SendPause(paused = true); break;
						case "resume": EngineHost.SendPause(paused = false); break;
						case "wait": waitUntil = clock.Elapsed.TotalSeconds + double.Parse(words[1]); break;
						case "quit": EngineHost.SendQuit(); return;
						default: Console.WriteLine("Player: unknown command " + words[0]); break;
					}
				}
				catch(Exception e)
				{
					Console.WriteLine("Player: " + line + ": " + (e.InnerException ?? e).Message);
				}
			}
			double now = clock.Elapsed.TotalSeconds;
			if(!paused) Scene.Frame((float)(now - last));
			last = now;
			Thread.Sleep(20);
		}
	}

	static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if(go == null) Console.WriteLine("Player: no object " + name);
		return go;
	}

	/// <summary>
	/// Calls METHOD on the object's components as a native plugin's message does: each ARG converted to its
	/// parameter's type in order, the rest left at their defaults.
	/// </summary>
	static void Send(GameObject go, string method, string[] arg)
	{
		if(go == null) return;
		foreach(Component c in go.GetComponents<Component>())
		{
			MethodInfo m = Array.Find(c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
				x => x.Name == method && x.GetParameters().Length >= arg.Length);
			if(m == null) continue;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = new object[ps.Length];
			for(int i = 0; i < ps.Length; i++)
			{
				args[i] = i < arg.Length ? Convert.ChangeType(arg[i], ps[i].ParameterType) : ps[i].DefaultValue;
			}
			m.Invoke(c, args);
			return;
		}
		Console.WriteLine("Player: nothing on " + go.name + " takes " + method);
	}
}
