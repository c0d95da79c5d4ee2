using System;
using UnityEngine;

/// <summary>
/// Starts the game: builds the scene, then plays the engine's part by running frames, sending
/// the clicks and collisions that NGUI and physics would send, and printing what the screens
/// show after each step.
/// </summary>
public static class Program
{
	static GameScene Scene;

	public static void Main()
	{
		Scene = GameScene.Build();
		Run(0.1f);
		VehicleManager Vehicles = VehicleManager.Instance;
		int BikeId = Vehicles.Vehicles.IndexOf(Scene.Bike);
		int CarId = Vehicles.Vehicles.IndexOf(Scene.Car);
		Console.WriteLine("Vehicle order: " + Vehicles.Vehicles[0].BikeName + ", " + Vehicles.Vehicles[1].BikeName + "; distance read back: " + Vehicles.TotalDriveDistance.ToString("F2") + " mi");

		// The in-game vehicle-select button opens the selection screen on the active vehicle
		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect, true);
		GameManager.Instance.SetPausedState(true);
		Run(0.5f);
		Show("Selection screen opened");

		// Step to the car with the arrow toward it, and try to play it
		ClickArrowToward(CarId);
		Run(0.5f);
		Show("Stepped to the car");
		GameManager.Instance.OnVehicleSelected();
		Run(0.1f);
		Show("Play pressed on the car");

		// Step to the bike and play it
		ClickArrowToward(BikeId);
		Run(0.5f);
		Show("Stepped to the bike");
		GameManager.Instance.OnVehicleSelected();
		Run(0.1f);
		Show("Play pressed on the bike");

		// Drive at 20 m/s (about 45 mph) on both wheels for four seconds
		Rigidbody Body = Scene.Bike.SelfRigidbody;
		Body.velocity = Body.transform.forward * 20f;
		Run(4f);
		Show("Driving for 4 seconds");

		// Hit a wall in front: the physics side reports the contact and stops the bike
		Collision Hit = new Collision();
		Hit.collider = GameScene.Add<BoxCollider>("Wall", null);
		Hit.contacts = new ContactPoint[] { new ContactPoint { point = Body.position + Body.transform.forward * 1.5f - Vector3.right * 0.1f } };
		Scene.Bike.Container.SendMessage("OnCollisionEnter", Hit);
		Body.velocity = Vector3.zero;
		Run(0.5f);
		Show("Hit a wall");

		// The thrown rider and the bike come to rest; the rider gets up beside the bike
		Scene.Bike.BikeScript.SelfBikeAnimation.PelvisRigidbody.velocity = Vector3.zero;
		Body.velocity = Vector3.zero;
		Run(1.5f);
		Show("Rider got up");

		// The return-to-vehicle button beside the bike puts the rider back on
		Vehicles.ReturnToVehicle();
		Run(0.1f);
		Show("Return-to-vehicle button pressed");

		Engine.Broadcast("OnApplicationQuit");
	}

	// Runs frames of 1/60 s for the given real time
	static void Run(float Seconds)
	{
		for (float T = 0f; T < Seconds; T += 1f / 60f)
		{
			Engine.Frame();
		}
	}

	static void ClickArrowToward(int VehicleId)
	{
		BikeSelectDragHandler Arrow = (VehicleId > BikeSelectionHandler.Instance.ActiveSelectedID) ? Scene.RightArrow : Scene.LeftArrow;
		Arrow.SendMessage("OnClick");
	}

	static void Show(string Step)
	{
		Console.WriteLine();
		Console.WriteLine("== " + Step + " ==");
		if (Scene.BikeSelectScreen.activeSelf)
		{
			BikeSelectionHandler Selection = BikeSelectionHandler.Instance;
			Console.WriteLine("Vehicle:     " + Selection.BikeName.text);
			Console.WriteLine("Description: " + Selection.BikeDescription.text.Replace("\n", " / "));
			Console.WriteLine("Price:       " + Selection.BikePriceLabelTouch.text);
			Console.WriteLine("Bonus:       " + Selection.BikeBonusLabelTouch.text.Replace("\n", " / "));
			Console.WriteLine("Camera x:    " + Selection.CameraTransform.position.x.ToString("F2") + " (selected " + Selection.ActiveSelectedID + ")");
		}
		if (Scene.IngameScreen.activeSelf)
		{
			VehicleManager Vehicles = VehicleManager.Instance;
			Console.WriteLine("Speed:       " + Vehicles.IngameSpeedometerLabel.text + "   Distance: " + Vehicles.IngameTotalDriveDistanceLabel.text + "   Fuel: " + (FuelManager.Instance.RemainingFuel * 100f).ToString("F1") + "%");
			BikeStatusUIParts Bike = Vehicles.BikeStatusUI;
			if (Bike.Container.gameObject.activeSelf)
			{
				Console.WriteLine("Bike status: front wheel " + Bike.FrontWheel.color + ", handlebars " + Bike.Handlebars.color + ", engine " + Bike.Engine.color + ", rear wheel " + Bike.RearWheel.color);
			}
			Console.WriteLine("Driving:     " + GameManager.Instance.IsInVehicleMode + "   Rider crashed: " + Scene.Bike.BikeScript.Crashed + "   Return-to-vehicle button: " + UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"));
		}
		if (IngameMessageManager.Instance.MessageLabel.gameObject.activeSelf)
		{
			Console.WriteLine("Message:     " + IngameMessageManager.Instance.MessageLabel.text.Replace("\n", " / "));
		}
		if (Scene.MoreCoinsScreen.activeSelf)
		{
			Console.WriteLine("Shop:        " + MoreCoinsScreenManager.Instance.MessageLabel.text.Replace("\n", " / "));
			Scene.MoreCoinsScreen.SetActive(false);
		}
		if (Scene.Popup.activeSelf)
		{
			Console.WriteLine("Popup:       " + MessagePopupManager.Instance.TitleLabel.text + " - " + MessagePopupManager.Instance.BodyLabel.text);
		}
	}
}
