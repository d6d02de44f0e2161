using System; 
using UnityEngine; 

/// <summary>
/// Singleton holding the easy mode toggle state.
/// </summary>
public class EasyMode : MonoBehaviour 
{ 
	// -- Class that controls the Easy Mode toggle button in the settings menu -- 

	public static EasyMode Instance { 	get; protected set; } 

	public bool easyModeOn { get; set; } 

	/// <summary> 
	/// Action for when hints have been requested. Passes two ints to indicate the current level (namely its door index) 
	/// and the narrative index of a hint 
	/// </summary> 
	private Action<int, int> OnHintRequested; 

	private void OnEnable() 
	{ 
		if(Instance != null && Instance != this) 
		{ 
			Debug.LogError("-- EasyMode -- You cannot have two of these"); 
			return; 
		} 
		else 
		{ 
			Instance = this; 
		} 
	} 

	private void Update() 
	{ 
		// For testing purposes 
		if(easyModeOn) 
		{ 
			// H requests a hint only while easy mode is on. The key is polled every frame.
			if(Input.GetKeyDown(KeyCode.H)) 
			{ 
				RequestHint(); 
			} 
		} 
	} 

	/// <summary> 
	/// Requests on hint on the next narrative index 
	/// </summary> 
	private void RequestHint() 
	{ 
	} 

}
