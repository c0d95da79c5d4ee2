using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

public class SaveDataManager : MonoBehaviour
{
	public enum SaveDataTypes
	{
		SavedData_Analytics,
		SavedData_VehicleData
	}

	public static SaveDataManager Instance;

	public AnalyticsStore PlayerAnalytics = new AnalyticsStore();
	// One entry per VehicleManager.Vehicles entry, same order
	public List<VehicleStore> PlayerVehicleData = new List<VehicleStore>();

	// The saved classes keep their data in public fields
	private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };
	// Last queued file write; writes run one after another so an older one never lands last
	private static Task PendingWrite = Task.CompletedTask;

	void Awake()
	{
		Instance = (Instance == null) ? this : Instance;

		// Let a write from a previous scene finish before reading the files
		Task.WhenAny(PendingWrite).Wait();
		PlayerAnalytics = Load<AnalyticsStore>(SaveDataTypes.SavedData_Analytics);
		PlayerVehicleData = Load<List<VehicleStore>>(SaveDataTypes.SavedData_VehicleData);

		// New vehicles get fresh entries; VehicleManager wakes first
		while (PlayerVehicleData.Count < VehicleManager.Instance.Vehicles.Count)
		{
			PlayerVehicleData.Add(new VehicleStore());
		}
	}

	public void SaveSingle(SaveDataTypes Type)
	{
		SaveSingleAsync(Type);
		PendingWrite.Wait();
	}

	/// <summary>
	/// The data is serialised now, on the calling thread; only the file write runs in the background.
	/// </summary>
	public void SaveSingleAsync(SaveDataTypes Type)
	{
		string Json = (Type == SaveDataTypes.SavedData_Analytics) ? JsonSerializer.Serialize(PlayerAnalytics, JsonOptions) : JsonSerializer.Serialize(PlayerVehicleData, JsonOptions);
		string FilePath = GetSavePath(Type);
		PendingWrite = PendingWrite.ContinueWith(Previous => File.WriteAllText(FilePath, Json));
	}

	// A missing file gives the defaults
	private T Load<T>(SaveDataTypes Type) where T : new()
	{
		string FilePath = GetSavePath(Type);
		return File.Exists(FilePath) ? JsonSerializer.Deserialize<T>(File.ReadAllText(FilePath), JsonOptions) : new T();
	}

	private string GetSavePath(SaveDataTypes Type)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		return Path.Combine(Application.persistentDataPath, Type.ToString() + ".json");
	}
}
