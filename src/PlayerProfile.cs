using UnityEngine;

[Prefab("PlayerProfile")]
public class PlayerProfile : GameEngineSingleton<PlayerProfile>
{
	[HideInInspector]
	public GameEnginePropertyList plist;	// this holds the preferences of the player.
	[HideInInspector]
	public string returnToMenuAfterGame;	// set to non-null if you want to load up a menu scene after a minigame completes

	private string storageFileName;
	private bool saveAllowed;
		
	public void ApplyPatch()
	{
	}

	void Awake()
	{
		// load the profile (or select defaults)
		storageFileName = "playerProfile_v1.plist";
		// Preferences are loaded before saving is enabled, so Save cannot write until the file has
		// been read into plist.
		plist = new GameEnginePropertyList();
		plist.LoadFromFile(GameEngineStorage.GetAbsoluteExistingStoragePath(storageFileName), "STORAGE_KEY_PLACEHOLDER");
		saveAllowed = true;
		
		// apply patch version
		ApplyPatch ();
		// Writes the profile back straight after loading, so the file exists from the first run.
		Save();
	}

	public void Save()
	{
		if (!saveAllowed)
			return;

		plist.SaveToFile(GameEngineStorage.GetAbsoluteStoragePath(storageFileName), "STORAGE_KEY_PLACEHOLDER");
	}

	void OnApplicationPause(bool pauseState)
	{
		// Saves only when the app goes into the background, not when it resumes.
		if (pauseState)
			Save();
	}

	void OnApplicationFocus(bool focusState)
	{
	}

	void OnApplicationQuit()
	{
		Save();
	}
}
