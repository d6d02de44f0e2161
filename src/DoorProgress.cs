using UnityEngine; 

/// <summary>
/// Keeps door, relic and cube counts in Prefs. ProgressLevel is the centre zone last completed.
/// </summary>
public class DoorProgress : MonoBehaviour 
{ 

	public static DoorProgress Instance { 	get; protected set; } 

	public int ProgressLevel { get; protected set; } 

	private void OnEnable() 
	{ 
		if(Instance != null) 
		{ 
			Debug.LogError("-- DoorProgress -- You cannot have two of these"); 
			return; 
		} 
		else 
		{ 
			Instance = this; 
			// Restored from saved prefs only by the first enabled instance.
			ProgressLevel = Prefs.GetInt("ProgressLevel"); 
		} 
	} 

	private void LevelCompleted(int zone) 
	{ 
		ProgressLevel = zone; 
		Prefs.SetInt("ProgressLevel", ProgressLevel); 
	} 

	// Checks which door is completed and how many objects were retrieved in them 
	public void OnRelicCollected(InstalledObject obj) 
	{ 
		// Relics are counted per zone, and a door counts as done at exactly 4.
		if(string.Compare(obj.ObjectType, "Relic") == 0) 
		{ 
			Prefs.SetInt("Door_" + obj.ZoneIndex, Prefs.GetInt("Door_" + obj.ZoneIndex) + 1); 
			if(Prefs.GetInt("Door_" + obj.ZoneIndex) == 4) 
			{ 
				// The number is even, the door is on the left side of the map 
				if(obj.ZoneIndex % 2 == 0) 
				{ 
					// Doors pair up as even and odd neighbours. The centre zone completes only
					// when both doors of the pair hold 4 relics.
					if(Prefs.GetInt("Door_" + (obj.ZoneIndex + 1)) == 4) 
					{ 
						// Does both because when the middle level is completed it should unlock the corresponding door 
						LevelCompleted(GetCurrentCentreZone(obj, true)); 
					} 
				} 
				else 
				{ 
					// The door is on the right side of the map 
					if(Prefs.GetInt("Door_" + (obj.ZoneIndex - 1)) == 4) 
					{ 
						LevelCompleted(GetCurrentCentreZone(obj, false)); 
					} 
				} 
			} 
			// Writes the relic counts to disk straight away.
			PlayerPrefs.Save(); 
		} 
		else if(string.Compare(obj.ObjectType, "Cube") == 0) 
		{ 
			// Cubes count only in zones 1 and 2, and the second pickup completes that zone. Other
			// zones are ignored.
			switch(obj.ParentTile.ZoneIndex) 
			{ 
			case 1: 
				Prefs.SetInt("1_CubesPickedUp", Prefs.GetInt("1_CubesPickedUp") + 1); 

				// Same here, when the middle level is completed it should unlock the adjacent door 
				if(Prefs.GetInt("1_CubesPickedUp") == 2) 
				{ 
					LevelCompleted(1); 
				} 
				break; 
			case 2: 
				Prefs.SetInt("2_CubesPickedUp", Prefs.GetInt("2_CubesPickedUp") + 1); 

				// Same here, when the middle level is completed it should unlock the adjacent door 
				if(Prefs.GetInt("2_CubesPickedUp") == 2) 
				{ 
					LevelCompleted(2); 
				} 
				break; 
			} 
		} 
		
	} 

	/// <summary>
	/// When the parent tile shares the relic's zone, pair 4/5 gives 3 from both sides: 4 - 1 and 5
	/// - 2.
	/// </summary>
	private int GetCurrentCentreZone(InstalledObject obj, bool left) 
	{ 
		if(left) 
		{ 
			return obj.ParentTile.ZoneIndex - 1; 
		} 
		else 
		{ 
			return obj.ParentTile.ZoneIndex - 2; 
		} 
		
	} 


	public bool PlayTopParticleSystem(Tile tile) 
	{ 
		// Door 0 reads the "CubesPickedUp" total instead of a per-door count, and is true only at
		// 4.
		if(tile.DoorIndex == 0) 
		{ 
			if(Prefs.GetInt("CubesPickedUp") == 4) 
			{ 
				return true; 
			} 
			else 
			{ 
				return false; 
			} 
		} 
		else 
		{ 
			if(Prefs.GetInt("Door_" + tile.DoorIndex) == 4) 
			{ 
				return true; 
			} 
		} 
		return false; 
	} 


}
