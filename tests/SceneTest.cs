using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// The game's singletons are static, so the tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the example's scene with its own save folder and the A/B vehicle order fixed
/// to 1 (the car is vehicle 0, the bike vehicle 1), runs the first frame, and clears the scene
/// afterwards.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected const int CarId = 0;
	protected const int BikeId = 1;
	protected GameScene Scene;
	readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected VehicleManager Vehicles { get { return VehicleManager.Instance; } }
	protected AnalyticsStore Analytics { get { return SaveDataManager.Instance.PlayerAnalytics; } }

	protected SceneTest()
	{
		// Labels format numbers like "2,500" whatever the machine's language
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Application.persistentDataPath = SaveFolder;
		Start();
	}

	public void Dispose()
	{
		Engine.ClearScene();
		Directory.Delete(SaveFolder, true);
	}

	// Builds the scene and runs its first frame, as a start of the game does
	protected void Start()
	{
		Scene = GameScene.Build();
		if (Analytics.VehicleOrdering == 0)
		{
			Analytics.VehicleOrdering = 1;
		}
		Engine.Frame();
	}

	// Quits and starts the game again on the same save folder
	protected void Restart()
	{
		Engine.Broadcast("OnApplicationQuit");
		Engine.ClearScene();
		Start();
	}

	// Runs frames of 1/60 s for the given time
	protected static void Run(float Seconds)
	{
		for (float T = 0f; T < Seconds; T += 1f / 60f)
		{
			Engine.Frame();
		}
	}

	// Chooses the vehicle and enters the game with it, as the selection screen's play does
	protected void Drive(int VehicleId)
	{
		Vehicles.OnVehicleChanged(VehicleId);
		GameManager.Instance.EnterGame();
		Engine.Frame();
	}

	// Sends the collision that the physics engine would report to the target
	protected static Collision Collide(GameObject Target, Vector3 Point, GameObject Other)
	{
		Collision Hit = new Collision();
		Hit.collider = Other.GetComponent<Collider>() ?? Other.AddComponent<BoxCollider>();
		Hit.contacts = new ContactPoint[] { new ContactPoint { point = Point } };
		Target.SendMessage("OnCollisionEnter", Hit);
		return Hit;
	}
}
