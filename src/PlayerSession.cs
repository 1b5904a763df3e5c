/*
 * Keeps the player's saved state: PlayerInfo holds names, currency, stage, skin, tutorial flags,
 * volumes and spin timing, and PlayerSession owns one instance of it. Creating the session
 * restores that instance from a binary file or starts with defaults, then sets up the volumes. The
 * data is written back on quit and on every pause, and reading goes through a binder that admits
 * only PlayerInfo and DateTime.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BRIREVAN.Events;

[Serializable]
public class PlayerInfo {
	public string playerName;
	public string playerEmail;

	public bool swipeToLastStage;
	int currencyTotal;
  public int CurrencyTotal {
    get {
      return currencyTotal;
    }
    set {
      // Raises CurrencyUpdateEvent with the new total before storing it, and only when the value
      // actually changes.
      if (value != currencyTotal) {
        EventManager.Instance.Raise (new CurrencyUpdateEvent (value));
      }
      currencyTotal = value;
    }
  }

	public int stage;
	public int skin;
	public string skinPrefab = "Skins/Skin0";
	public int newSkinsUnlocked;

	public int NewSkinsUnlocked
	{
		get{ return newSkinsUnlocked; }
		set{ newSkinsUnlocked = value; }
	}

	public bool tutorialPowerupShown;
	public bool tutorialEagleModeShown;
	public bool tutorialCandidatesShown;
	public float soundVolume = 1.0f;
	public float musicVolume = 1.0f;

	public bool  canSpin = true;
	/// <summary>
	/// Defaults to seven minutes before the moment the object is created, in UTC.
	/// </summary>
	public DateTime lastSpinTime = DateTime.UtcNow.Subtract (TimeSpan.FromSeconds (7 * 60));

	public static string FilePath () {
		return Application.persistentDataPath + "/player20.dat";
	}

	public bool HasEnteredUsername() {
		return playerName != null && playerName.Length > 0;
	}
}

public class PlayerSession : Singleton<PlayerSession> {
  protected PlayerSession () {
		Restore();
		SettingsUIManager.SetupVolumes ();
  }

	public PlayerInfo Info { get; private set; }

	public void Save () {
		// Nothing is written if no info was restored or created.
		if (Info == null) {
			return;
		}

		BinaryFormatter formatter = new BinaryFormatter();
		// File.Create overwrites any earlier save.
		FileStream file = File.Create(PlayerInfo.FilePath());
		formatter.Serialize(file, Info);
		file.Close();
	}

	public void Restore () {
		if(File.Exists(PlayerInfo.FilePath())) {
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new PlayerInfoBinder();
			using (FileStream file = File.Open(PlayerInfo.FilePath(), FileMode.Open)) {
				Info = (PlayerInfo) formatter.Deserialize(file);
			}
		} else {
			// A missing file gives default PlayerInfo values.
			Info = new PlayerInfo();
		}
	}



	// always save before quitting
	public void OnApplicationQuit() {
		Save();
	}

	public void OnApplicationPause(bool pause) {
		Save();
	}

	// only the saved player data types may be read back
	private sealed class PlayerInfoBinder : SerializationBinder {
		public override Type BindToType(string assemblyName, string typeName) {
			if (typeName == typeof(PlayerInfo).FullName) {
				return typeof(PlayerInfo);
			}
			if (typeName == typeof(DateTime).FullName) {
				return typeof(DateTime);
			}
			// Any other type name aborts Deserialize, so Restore throws rather than loading the
			// file.
			throw new SerializationException("Unexpected type in save file: " + typeName);
		}
	}

}
