using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Launches the example's scene on the engine stand-in, as a fresh start of the app, and drives it
/// with the console device's commands. Each launch has a PlayerPrefs file of its own and a fixed
/// random seed; the news feed comes from the replacement server through http_proxy.
/// </summary>
public abstract class Harness : IDisposable
{
	private static readonly object oFeedLock = new object();
	private static bool bFeedStarted;

	// The scripts' and stand-ins' static fields as a new process has them, read before any launch.
	private static readonly Dictionary<FieldInfo, object> dStaticsAtStart = new[] { typeof(MainGameScript).Assembly, typeof(TapJoy).Assembly }
		.SelectMany(a => a.GetTypes())
		.Where(t => !t.IsDefined(typeof(CompilerGeneratedAttribute)) && !t.ContainsGenericParameters)
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		.Where(f => !f.IsLiteral && !f.IsInitOnly)
		.ToDictionary(f => f, f => f.GetValue(null));

	protected StringWriter Output = new StringWriter();
	protected string szPrefsFile = Path.GetTempFileName();

	protected Harness()
	{
		lock (oFeedLock)
		{
			if (!bFeedStarted)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				FeedServer.Start(nPort, Path.Combine(AppContext.BaseDirectory, "games.xml"));
				Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + nPort);
				bFeedStarted = true;
			}
		}
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", szPrefsFile);
		Console.SetOut(Output);
	}

	/// <summary>
	/// A fresh start of the app: the scripts' static state as a new process has it, then the scene.
	/// Int prefs given as "key=value" are stored first, as a returning player has them.
	/// </summary>
	protected void Launch(int nSeed = 1, params string[] arrIntPrefs)
	{
		Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", nSeed.ToString());
		if (arrIntPrefs.Length > 0)
		{
			File.WriteAllLines(szPrefsFile, arrIntPrefs.Select(szPref => "i\t" + szPref.Replace("=", "\t")));
		}
		foreach (KeyValuePair<FieldInfo, object> pair in dStaticsAtStart)
		{
			pair.Key.SetValue(null, pair.Value);
		}
		ConsoleDevice.Start(Scene.Build);
	}

	protected string Do(params string[] arrCommands)
	{
		int nStart = Output.GetStringBuilder().Length;
		foreach (string szCommand in arrCommands)
		{
			ConsoleDevice.Execute(szCommand);
		}
		return Output.ToString().Substring(nStart);
	}

	protected static T Get<T>(object oTarget, string szField)
	{
		return (T)oTarget.GetType().GetField(szField, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(oTarget);
	}

	protected static void Set(object oTarget, string szField, object oValue)
	{
		oTarget.GetType().GetField(szField, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(oTarget, oValue);
	}

	protected static MainGameScript Game
	{
		get { return GameObject.Find("SceneManager").GetComponent<MainGameScript>(); }
	}

	/// <summary>
	/// A returning player (tutorial off) starts a new game and waits for round 1's dice.
	/// </summary>
	protected void NewGame(int nSeed = 1, params string[] arrIntPrefs)
	{
		Launch(nSeed, arrIntPrefs.Concat(new[] { "Tutorial=0", "IsThisTheFirstTimeTheGameHasBeenRan=1" }).ToArray());
		Do("wait 2", "tap NewGame", "wait 4");
	}

	/// <summary>
	/// Locks every die (each tap on an open one) and goes on to firefighting.
	/// </summary>
	protected void LockAllAndPlay()
	{
		for (int i = 0; i < Game.nNumDie; ++i)
		{
			if (Die(i, "nLocked") == 0)
			{
				Do("tap pCube1 " + (i + 1));
			}
		}
		Do("tap HUD_PLAY", "wait 1");
	}

	protected static int Die(int nIndex, string szField)
	{
		return Get<int>(Get<Array>(Game, "tDieSet").GetValue(nIndex), szField);
	}

	protected static object Block(int nX, int nY, string szField)
	{
		return Get<object>(Get<Array>(Game, "arrGameMap").GetValue(nX, nY), szField);
	}

	protected static void SetBlock(int nX, int nY, MainGameScript.eBuildingState eState, int nFireHP, int nRoundBecameLarge = int.MaxValue)
	{
		Array arrMap = Get<Array>(Game, "arrGameMap");
		object oBlock = arrMap.GetValue(nX, nY);
		Set(oBlock, "eState", eState);
		Set(oBlock, "nFireHP", nFireHP);
		Set(oBlock, "nRoundBecameLargeFire", nRoundBecameLarge);
		arrMap.SetValue(oBlock, nX, nY);
	}

	protected static object Call(object oTarget, string szMethod, params object[] arrArgs)
	{
		return oTarget.GetType().GetMethod(szMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(oTarget, arrArgs);
	}

	protected static void SetInventory(string szField, int nValue)
	{
		object oInventory = Get<object>(Game, "tPlayerInventory");
		Set(oInventory, szField, nValue);
		Set(Game, "tPlayerInventory", oInventory);
	}

	protected static int Inventory(string szField)
	{
		return Get<int>(Get<object>(Game, "tPlayerInventory"), szField);
	}

	protected string Show()
	{
		return Do("show");
	}

	/// <summary>
	/// The text that show prints for the n-th visible object of that name.
	/// </summary>
	protected static string Text(string szShow, string szName, int nIndex = 1)
	{
		string szLine = Seen(szShow, szName, nIndex);
		int nStart = szLine.IndexOf("text=\"") + 6;
		return szLine.Substring(nStart, szLine.IndexOf('"', nStart) - nStart);
	}

	/// <summary>
	/// Ends the round with HUD_DONE, saying yes when the game asks, and waits for the next dice.
	/// </summary>
	protected void EndRound()
	{
		Do("tap HUD_DONE");
		if (Show().Contains("gui Window"))
		{
			Do("tap 300 198");
		}
		Do("wait 4");
	}

	/// <summary>
	/// The line that show prints for the n-th visible object or touch area of that name, or null.
	/// </summary>
	protected static string Seen(string szShow, string szName, int nIndex = 1)
	{
		return szShow.Split('\n').Where(l => l.StartsWith("  object " + szName + " at") || l.StartsWith("  area " + szName + " at")).Skip(nIndex - 1).FirstOrDefault();
	}

	public void Dispose()
	{
		Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
		File.Delete(szPrefsFile);
	}
}
