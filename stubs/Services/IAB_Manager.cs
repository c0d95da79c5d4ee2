// Stand-in for the in-app billing manager (not the real billing plug-in): an offline, unpaid
// store that knows no product until a test puts one in Items.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class IABInventory
{
	public string FormattedPrices = string.Empty;
}

public class IAB_Manager : MonoBehaviour
{
	public static IAB_Manager Instance;

	// Known products by product id (empty: the store is offline)
	public Dictionary<string, IABInventory> Items = new Dictionary<string, IABInventory>();

	void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	public IABInventory GetItem(string ProductId)
	{
		IABInventory Item;
		return Items.TryGetValue(ProductId, out Item) ? Item : null;
	}
}
