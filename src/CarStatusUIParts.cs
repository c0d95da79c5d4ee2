/// <summary>
/// The car status panel's widgets, filled by GameScene.BuildStatusPanels: the container, thirteen
/// part widgets named one to one after CarStatusData's part fields, and four warning icons, each
/// paired with its tween.
/// </summary>
[System.Serializable]
public class CarStatusUIParts
{
	public UIWidget Container;

	// Parts coloured by their health
	public UIWidget FrontBumper;
	public UIWidget Radiator;
	public UIWidget Engine;
	public UIWidget FLWheel;
	public UIWidget FRWheel;
	public UIWidget LeftDoor;
	public UIWidget RightDoor;
	public UIWidget RLWheel;
	public UIWidget RRWheel;
	public UIWidget LeftBumper;
	public UIWidget RightBumper;
	public UIWidget Exhaust;
	public UIWidget FuelTank;

	// Warnings and their flashing tweens
	public UIWidget TemperatureWarning;
	public UITweener TemperatureWarningTween;
	public UIWidget EngineWarning;
	public UITweener EngineWarningTween;
	public UIWidget FuelWarning;
	public UITweener FuelWarningTween;
	public UIWidget TractionControlWarning;
	public UITweener TractionControlWarningTween;
}
