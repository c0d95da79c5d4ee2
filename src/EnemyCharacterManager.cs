using UnityEngine;

public class EnemyCharacterManager : MonoBehaviour
{
	public static EnemyCharacterManager Instance;

	// A bullet tracer, with a LineRenderer; one is created per enemy shot
	public GameObject TracerPrefab;
	// The fill of the enemy HP bar
	public UIWidget EnemyHPBar;

	void Awake ()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	// Fraction of health left, 0..1
	public void SetEnemyHPBar (float Fraction)
	{
		EnemyHPBar.rightAnchor.Set (Mathf.Clamp01 (Fraction), 0f);
		EnemyHPBar.ResetAndUpdateAnchors();
	}
}
