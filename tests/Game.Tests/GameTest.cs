using System;
using System.IO;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;

// Base of the tests that run the game on the engine stand-in: a fresh world, its own save folder, no store payment, no ads.
public abstract class GameTest : IDisposable
{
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
		if (Directory.Exists(strDataPath))
			Directory.Delete(strDataPath, true);
	}
}
