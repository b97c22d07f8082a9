using System;
using System.Collections.Generic;
using System.IO;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;

// Base of the tests that run the game on the engine stand-in: a fresh world, its own save folder, no store payment, no ads.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance per test, so each test gets its own save folder and saves never
	/// pass between tests.
	/// </summary>
	protected readonly string strDataPath = Path.Combine(Path.GetTempPath(), "LittleMageTests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Engine.Quiet = true;
		Engine.Reset();
		Engine.SetPersistentDataPath(strDataPath);
		FakeStore.Reset();
		AdsTestHook.Reset();
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		// The folder exists only if the test wrote something.
		if (Directory.Exists(strDataPath))
			Directory.Delete(strDataPath, true);
	}

	// The errors and exceptions the game logs while _run runs.
	protected static List<string> LoggedErrors(Action _run)
	{
		var errors = new List<string>();
		// Only errors and exceptions are kept; warnings and plain logs are ignored.
		Application.LogCallback log = (condition, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(condition); };
		Application.logMessageReceived += log;
		try
		{
			_run();
		}
		finally
		{
			// Unsubscribed even when _run throws, so later logs are not collected.
			Application.logMessageReceived -= log;
		}
		return errors;
	}
}

// A test world whose game talks to the server's stand-in on this machine (the start program's --server setting).
public abstract class ServedGameTest : GameTest
{
	protected readonly GameServer server = new GameServer();
	/// <summary>
	/// Read at construction so Dispose can put back the URL the test replaced.
	/// </summary>
	readonly string strServerUrl = Play.Scenes.ServerUrl;

	protected ServedGameTest()
	{
		server.Start();
		Play.Scenes.ServerUrl = server.BaseUrl;
	}

	public override void Dispose()
	{
		// The engine is reset before the URL is restored and the server stopped.
		base.Dispose();
		Play.Scenes.ServerUrl = strServerUrl;
		server.Dispose();
	}
}
