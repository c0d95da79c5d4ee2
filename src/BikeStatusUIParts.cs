/// <summary>
/// The bike status panel's widgets, filled by GameScene.BuildStatusPanels: the container, seven
/// part widgets and four warning icons, each paired with its tween.
/// </summary>
[System.Serializable]
public class BikeStatusUIParts
{
	public UIWidget Container;

	// Parts coloured by their health
	public UIWidget FrontWheel;
	public UIWidget Handlebars;
	public UIWidget Engine;
	public UIWidget CoolingFan;
	public UIWidget RearBody;
	public UIWidget Exhaust;
	public UIWidget RearWheel;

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
