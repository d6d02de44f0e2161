/*
 * Shows a floating door preview above a tile and turns it to face the camera. It registers a
 * single shared instance in OnEnable and loads every preview sprite in Start. Update eases the
 * canvas toward the rotation picked by the camera direction. ActivatePreview sets the sprite,
 * places the canvas above the tile and starts ScaleUp, which lights the progress markers once the
 * canvas is full size. OnCubeReachedDestination runs ScaleDown for the current cube, which hides
 * the markers and then shrinks the canvas.
 */
using System.Collections; 
using UnityEngine; 
using UnityEngine.UI; 

public class DoorPreviewController : MonoBehaviour 
{ 

	[SerializeField] 
	private Canvas doorCanvas; 

	[SerializeField] 
	private Transform[] rotationTransforms; 
	
	[SerializeField] 
	private Image previewImage; 

	[SerializeField] 
	private GameObject[] progressMarkers; 

	private bool previewActive; 

	/// <summary>
	/// Indexed directly by tile.DoorIndex, so slot order is the order Resources.LoadAll returns.
	/// </summary>
	private Sprite[] previewImages; 

	private Tile tileWithPreview; 

	public static DoorPreviewController Instance { 	get; protected set; } 

	private void OnEnable() 
	{ 
		// A second instance logs the error and leaves Instance pointing at the first one.
		if(Instance != null) 
		{ 
			Debug.LogError("-- DoorPreviewController -- You cannot have two of these"); 
			return; 
		} 
		else 
		{ 
			Instance = this; 
		} 
	} 

	private void Start() 
	{ 
		LoadResources(); 
	} 

	
	// Update is called once per frame 
	private void Update() 
	{ 
		// Rotate 
		doorCanvas.transform.rotation = Quaternion.Slerp(doorCanvas.transform.rotation, rotationTransforms[(int)CameraController.Instance.CamDirection].rotation, 4f * Time.deltaTime); 
	} 


	private void ActivatePreview(Cube cube, Tile tile) 
	{ 
		// A DoorIndex at or past the array length throws here instead of reaching the null check.
		if(previewImages[tile.DoorIndex] != null) 
		{ 
			previewImage.sprite = previewImages[tile.DoorIndex]; 
			// Scale starts at zero so ScaleUp can grow the canvas from nothing; MoveTowards
			// clamps, so the exact check against 1 ends at 15 per second, about four frames at 60
			// fps.
			doorCanvas.transform.localScale = Vector3.zero; 
			doorCanvas.transform.position = new Vector3(tile.X, tile.VisibleY + 2.5f, tile.Z); 
			StartCoroutine(ScaleUp(tile)); 
		} 
	} 

	private IEnumerator ScaleUp(Tile tile) 
	{ 
		while(doorCanvas.transform.localScale.x != 1) 
		{ 
			doorCanvas.transform.localScale = Vector3.MoveTowards(doorCanvas.transform.localScale, Vector3.one, 15f * Time.deltaTime); 
			yield return null; 
		} 
		
		// Markers appear only after the canvas has reached full size.
		ActivateProgressMarkers(tile); 
	} 

	private IEnumerator ScaleDown() 
	{ 
		// Markers are hidden before shrinking begins; at 20 per second a full-size canvas reaches
		// zero in 0.05 s.
		DeactivateProgressMarkers(); 
		while(doorCanvas.transform.localScale.x != 0) 
		{ 
			doorCanvas.transform.localScale = Vector3.MoveTowards(doorCanvas.transform.localScale, Vector3.zero, 20f * Time.deltaTime); 
			yield return null; 
		} 
	} 

	private void ActivateProgressMarkers(Tile tile) 
	{ 
		// Keys are the door index plus a colour, so door 3 reads "3_Blue". Only a stored 1 lights
		// a marker, and markers are switched off only in DeactivateProgressMarkers.
		if((Prefs.GetInt(tile.DoorIndex + "_Blue")) == 1) 
		{ 
			progressMarkers[0].SetActive(true); 
		} 
		if((Prefs.GetInt(tile.DoorIndex + "_Green")) == 1) 
		{ 
			progressMarkers[1].SetActive(true); 
		} 
		if((Prefs.GetInt(tile.DoorIndex + "_Pink")) == 1) 
		{ 
			progressMarkers[2].SetActive(true); 
		} 
		if((Prefs.GetInt(tile.DoorIndex + "_Yellow")) == 1) 
		{ 
			progressMarkers[3].SetActive(true); 
		} 
	} 

	private void DeactivateProgressMarkers() 
	{ 
		for(int i = 0; i < 4; i++) 
		{ 
			progressMarkers[i].SetActive(false); 
		} 
	} 


	public void OnCubeReachedDestination(Cube cube, System.Collections.Generic.List<Tile> tiles) 
	{ 
		// Arrivals of any cube other than the current one are ignored.
		if(cube != CubeController.Instance.CurrentCube) 
		{ 
			return; 
		} 

		if(previewActive) 
		{ 
			StartCoroutine(ScaleDown()); 
		} 
		previewActive = false; 
	} 


	private bool IsNeighbour(Cube cube, Tile tile) 
	{ 
		// Manhattan distance of exactly one: cube (2,5) and tile (3,5) give 1 and match, while the
		// diagonal (3,6) gives 2 and does not.
		return Mathf.Abs(cube.X - tile.X) + Mathf.Abs(cube.Z - tile.Z) == 1; 
	} 


	private void LoadResources() 
	{ 
		previewImages = Resources.LoadAll<Sprite>("Level Preview Images/"); 
	} 


}
