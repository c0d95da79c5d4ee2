/*
 * Refreshes the label with the current armor price each time it is enabled.
 */
using UnityEngine;

public class ArmorPriceLabelHandler : MonoBehaviour
{
	UILabel SelfLabel;

	void Awake ()
	{
		SelfLabel = GetComponent<UILabel>();
	}
	
	void OnEnable ()
	{
		SelfLabel.text = GameManager.Instance.GetArmorPrice().ToString("N0") + " :money_icon:";
	}
}
