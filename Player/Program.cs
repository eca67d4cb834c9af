// The start: does the engine player's part. Starts the game server stand-in, builds the scene, runs frames in
// real time and reads typed commands: touch NAME, send NAME METHOD [ARG], pause, resume, wait SECONDS, quit.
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
		while(true)
		{
			string line;
			if(clock.Elapsed.TotalSeconds >= waitUntil && lines.TryTake(out line))
			{
				string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
				if(words.Length == 0) continue;
				try
				{
					switch(words[0])
					{
						case "touch": Find(words[1])?.SendMessage("OnTouch"); break;
						case "send": Send(Find(words[1]), words[2], words.Length > 3 ? words[3] : null); break;
						case "pause": EngineHost.SendPause(true); break;
						case "resume": EngineHost.SendPause(false); break;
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
			Scene.Frame((float)(now - last));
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
	/// Calls METHOD on the object's components as a native plugin's message does: ARG converted to the
	/// first parameter's type, optional parameters left at their defaults.
	/// </summary>
	static void Send(GameObject go, string method, string arg)
	{
		if(go == null) return;
		foreach(Component c in go.GetComponents<Component>())
		{
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(m == null) continue;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = new object[ps.Length];
			for(int i = 0; i < ps.Length; i++)
			{
				args[i] = i == 0 && arg != null ? Convert.ChangeType(arg, ps[0].ParameterType) : ps[i].DefaultValue;
			}
			m.Invoke(c, args);
			return;
		}
		Console.WriteLine("Player: nothing on " + go.name + " takes " + method);
	}
}
