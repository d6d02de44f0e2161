/*
 * Animates tile changes. Callers pass a tile's new mesh, material and height to TileChanged, which
 * stores them in three per-tile maps and starts a coroutine. The coroutine shrinks the tile, swaps
 * its mesh and material, grows it back and slides it to the new height. While a change is pending,
 * further calls only overwrite the stored targets; the coroutine compares the object against them
 * at the end, runs again if they changed, and clears the maps once they match. With delay off the
 * targets apply at once. Elevator and teleport particle effects are rebuilt after a tile
 * reappears, and pressed buttons flash until the tile's ButtonActive goes false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TileVisuals : MonoBehaviour {

	/// <summary>
	/// Set by the first enabled instance; a later instance logs an error and returns before
	/// creating its maps.
	/// </summary>
	public static TileVisuals Instance {get; protected set;}

	/// <summary>
	/// These three maps hold the pending target for a tile and are always added and removed
	/// together. An entry exists only while a change is in flight, so ContainsKey on tileMeshMap
	/// tells TileChanged whether a coroutine is already running for that tile.
	/// </summary>
	private Dictionary <Tile, Mesh> tileMeshMap;
	private Dictionary <Tile, Material> tileMaterialMap;
	private Dictionary <Tile, float> tileYPositionMap;

	/// <summary>
	/// ButtonFlash picks one of these by the tile's colour; White, Orange and any unlisted colour
	/// use emissionOrange.
	/// </summary>
	[SerializeField] Color emissionOrange;
	[SerializeField] Color emissionBlue;
	[SerializeField] Color emissionGreen;
	[SerializeField] Color emissionPink;
	[SerializeField] Color emissionYellow;
	[SerializeField] Color emissionRed;

	/// <summary>
	/// When true, changes animate after a per-tile delay from Timing; when false,
	/// SetTileInBuildMode applies them immediately.
	/// </summary>
	public bool delay = true;

	Cube currentCube
	{
		get
		{
			return CubeController.Instance.CurrentCube;
		}
	}

	/// <summary>
	/// This map is owned by VisualsController; this class sets a tile's entry to null when the tile
	/// is hidden.
	/// </summary>
	Dictionary <Tile, GameObject> tileGOMap
	{
		get
		{
			return VisualsController.Instance.tileGameObjectMap;
		}
	}

	void OnEnable () 
	{
		if (Instance != null)
		{
			Debug.LogError ("-- TileVisuals -- You cannot have two of these");
			return;
		}
		Instance = this;
		tileMeshMap = new Dictionary<Tile, Mesh> ();
		tileMaterialMap = new Dictionary<Tile, Material> ();
		tileYPositionMap = new Dictionary<Tile, float> ();
		// In the scene named "Builder Scene", changes are applied without animation.
		if (SceneManager.GetActiveScene().name == "Builder Scene")
		{
			delay = false;
		}
	}

	/// <summary>
	/// Starts ChangeTile only when no change is pending for the tile. A repeat call while one runs
	/// just replaces the targets, and the running coroutine picks them up at its final comparison,
	/// so this method starts at most one ChangeTile per tile.
	/// </summary>
	public void TileChanged (Tile tile, GameObject tileGO, Mesh mesh, Material mat, float yPos) 
	{
		if (tileMeshMap.ContainsKey (tile))
		{
			tileMeshMap [tile] = mesh;
			tileMaterialMap [tile] = mat;
			tileYPositionMap [tile] = yPos;
			return;
		}
		tileMeshMap.Add (tile, mesh);
		tileMaterialMap.Add (tile, mat);
		tileYPositionMap.Add (tile, yPos);

		StartCoroutine (ChangeTile (tile, tileGO));
	}

	IEnumerator ChangeTile (Tile tile, GameObject tileGO) 
	{
		
		// Green path tiles jump straight to the target height instead of sliding, so the height
		// check below finds no difference for them.
		if (tile.IsGreenPath)
		{
			tileGO.transform.position = new Vector3 (tileGO.transform.position.x, tileYPositionMap [tile], 
				tileGO.transform.position.z);
		}

		// Cubes on a tile that is about to change height get CanMove false and Moving true before
		// any waiting starts.
		if (tileGO.transform.position.y != tileYPositionMap [tile])
		{
			for (int i = 0; i < tile.InstalledCubes.Count; i++)
			{
				tile.InstalledCubes [i].CanMove = false;
				tile.InstalledCubes [i].Moving = true;
			}
		}
		// An elevator turning into something else loses its particle child and light at once,
		// before the delay and shrink.
		if (tile.TempType == TileType.Elevator && tile.VisibleType != TileType.Elevator)
		{
			if (tileGO.transform.FindChild ("Part System"))
			{
				tileGO.transform.FindChild ("Part System").gameObject.SetActive (false);
			}
			if (tileGO.GetComponentInChildren<Light> ())
			{
				tileGO.GetComponentInChildren<Light> ().enabled = false;
			}
		}

		if (tile.VisibleType == TileType.Hidden)
		{
			if (tile.TempType == TileType.Elevator || tile.ParentButtonType == TileType.Elevator)
			{
				if (tileGO.transform.FindChild ("Part System"))
				{
					tileGO.transform.FindChild ("Part System").gameObject.SetActive (false);
				}
				if (tileGO.GetComponentInChildren<Light> ())
				{
					tileGO.GetComponentInChildren<Light> ().enabled = false;
				}
			}
			if (tile.NorthType == TileType.Teleport && tileGO.transform.FindChild ("Part System"))
			{
				tileGO.transform.FindChild ("Part System").gameObject.SetActive (false);
				if (tileGO.GetComponentInChildren<Light> ())
				{
					tileGO.GetComponentInChildren<Light> ().enabled = false;
				}
			}
		}

		if (!delay)
		{
			SetTileInBuildMode (tile, tileGO);
		}
		else
		{
			yield return new WaitForSeconds (Timing.Instance.GetDelayForTileChange (tile));
			// Only a tile whose renderer is on shrinks; an invisible tile skips the shrink and is
			// reset to height 0 unless it is a green path.
			if(tileGO.GetComponent<MeshRenderer>().enabled)
			{
				// MoveTowards returns the target once within the step, so the loop ends. From
				// Vector3.one the distance is about 1.73, so at 10 units per second the shrink
				// takes about 0.17 s.
				while (tileGO.transform.localScale.x != 0)
				{
					tileGO.transform.localScale = Vector3.MoveTowards (tileGO.transform.localScale, Vector3.zero, 10f * (Time.deltaTime));
					yield return null;
				}
				// Clearing ButtonActive ends any ButtonFlash running for this tile.
				if (tile.NorthType == TileType.Button)
				{
					tile.ButtonActive = false;
				}
				// Cubes on a tile that has just become hidden are handed to CubeDeath once the
				// shrink finishes.
				if (tile.InstalledCubes.Count > 0)
				{
					if (tile.VisibleType == TileType.Hidden)
					{
						CubeDeath.Instance.KillListOfCubes (tile.InstalledCubes, tile);
					}
					if (tile.VisibleType == TileType.Hidden && tile.InstalledCubes[0].CubeType != CubeType.Blue)
					{
						CubeDeath.Instance.KillCube (tile.InstalledCubes[0], tile);
					}
				}
			}
			else if (!tile.IsGreenPath)
			{
					tileGO.transform.position = new Vector3 (tileGO.transform.position.x, 0f, tileGO.transform.position.z);
			}
			// Scale is forced to zero so a tile that skipped the shrink also grows in from
			// nothing.
			tileGO.transform.localScale = Vector3.zero;
			tileGO.GetComponent<MeshFilter> ().mesh = tileMeshMap [tile];
			tileGO.GetComponent<MeshRenderer> ().sharedMaterial = tileMaterialMap [tile];
			if (tile.VisibleType == TileType.Hidden)
			{
				tileGO.GetComponent<MeshRenderer> ().enabled = false;
			}
			else
			{
				tileGO.GetComponent<MeshRenderer> ().enabled = true;
			}

			while (tileGO.transform.localScale.x != 1)
			{
				tileGO.transform.localScale = Vector3.MoveTowards (tileGO.transform.localScale, Vector3.one, 10f * Time.deltaTime);
				yield return null;
			}

			if (tile.VisibleType == TileType.Elevator)
			{
				StartCoroutine (ActivateElevatorParticles (tile, tileGO));
			}
			if (tile.VisibleType == TileType.Teleport)
			{
				StartCoroutine (ActivateTeleportParticles (tile, tileGO));
			}



			// The height difference is cast to int, so a change of 1.5 units passes 1 to
			// CubeHeight and a change under one unit passes 0.
			if (tileGO.transform.position.y != tileYPositionMap [tile])
			{
				for (int i = 0; i < tile.InstalledCubes.Count; i++)
				{
					CubeHeight.Instance.TileHeightChanged (tile.InstalledCubes[i], tile, 
						((int)Mathf.Abs (tileGO.transform.position.y - tileYPositionMap[tile])), tileGO);
				}
			}

			// The slide runs at 10 units per second, so a 2-unit rise takes about 0.2 s.
			while (tileGO.transform.position.y != tileYPositionMap [tile])
			{
				tileGO.transform.position = Vector3.MoveTowards (tileGO.transform.position, new Vector3 (tileGO.transform.position.x, 
					tileYPositionMap [tile], tileGO.transform.position.z), 10f * Time.deltaTime);
				yield return null;
			}	

			// If TileChanged replaced a target during the animation, the object no longer matches,
			// and the whole change runs again with the map entries kept; otherwise the entry is
			// finished.
			if (tileGO.GetComponent<MeshRenderer> ().sharedMaterial != tileMaterialMap[tile] ||
				tileGO.GetComponent<MeshFilter> ().sharedMesh != tileMeshMap[tile] || tileGO.transform.position.y != 
				tileYPositionMap [tile])
			{
				StartCoroutine (ChangeTile (tile, tileGO));
			}
			else
			{
				if (tile.VisibleType == TileType.Hidden) 
				{
					// Hidden button tiles are deactivated after two seconds and other hidden tiles
					// at once; in both cases the map entry is nulled first.
					if (tile.TempType == TileType.Button)
					{
						tileGOMap[tile] = null;
						StartCoroutine (SetInactive (tile, tileGO));
					}
					else
					{
						tileGO.SetActive (false);
						tileGOMap [tile] = null;
					}

				}
				// Removing the entries lets the next TileChanged start a fresh coroutine.
				tileMeshMap.Remove (tile);
				tileMaterialMap.Remove (tile);
				tileYPositionMap.Remove (tile);
				CheckParticleSystems (tile, tileGO);
			}
		}
	}

	IEnumerator SetInactive (Tile t, GameObject go)
	{
		yield return new WaitForSeconds (2f);
		go.SetActive (false);
	}

	/// <summary>
	/// Works like ChangeTile without the shrink or slide. The tile is placed at the height of the
	/// current cube's tile, grown in, and then compared with the stored targets in the same way.
	/// </summary>
	IEnumerator ChangeToGreenPath (Tile tile, GameObject tileGO) 
	{
		if (!delay)
		{
			SetTileInBuildMode (tile, tileGO);
		}
		else
		{
			yield return new WaitForSeconds (Timing.Instance.GetDelayForTileChange (tile));
			tileGO.transform.localScale = Vector3.zero;
			tileGO.transform.position = new Vector3 (tileGO.transform.position.x, currentCube.CurrTile.VisibleY, 
				tileGO.transform.position.z);
			tileGO.GetComponent<MeshFilter> ().mesh = tileMeshMap [tile];
			tileGO.GetComponent<MeshRenderer> ().sharedMaterial = tileMaterialMap [tile];
			tileGO.GetComponent<MeshRenderer> ().enabled = true;
			
			while (tileGO.transform.localScale.x != 1)
			{
				tileGO.transform.localScale = Vector3.MoveTowards (tileGO.transform.localScale, Vector3.one, 10f * Time.deltaTime);
				yield return null;
			}
			if (tileGO.GetComponent<MeshRenderer> ().sharedMaterial != tileMaterialMap[tile] ||
				tileGO.GetComponent<MeshFilter> ().sharedMesh != tileMeshMap[tile] || tileGO.transform.position.y != 
				tileYPositionMap [tile])
			{
				StartCoroutine (ChangeTile (tile, tileGO));
			}
			else
			{
			
				tileMeshMap.Remove (tile);
				tileMaterialMap.Remove (tile);
				tileYPositionMap.Remove (tile);
				CheckParticleSystems (tile, tileGO);
			}
		}
	}

	/// <summary>
	/// Elevator and teleport tiles keep their particle child, moved back to the tile's origin. On
	/// other tiles, any child whose name contains "Part" leads to the child named "Part System"
	/// being deactivated.
	/// </summary>
	void CheckParticleSystems (Tile tile, GameObject tileGO)
	{
		if (tile.VisibleType == TileType.Elevator || tile.VisibleType == TileType.Teleport)
		{
			if (tileGO.transform.FindChild ("Part System"))
			{
				tileGO.transform.FindChild ("Part System").localPosition = Vector3.zero;
			}
		}
		else 
		{
			for (int i = 0, l = tileGO.transform.childCount; i < l; i++)
			{
				if (tileGO.transform.GetChild (i).name.Contains ("Part"))
				{				
					tileGO.transform.FindChild ("Part System").gameObject.SetActive (false);
				}
			}
		}
	}

	/// <summary>
	/// Applies the stored targets at once and removes them from the maps. A hidden tile is switched
	/// off and gets no new mesh.
	/// </summary>
	void SetTileInBuildMode (Tile tile, GameObject tileGO) {
		
		if (tile.VisibleType == TileType.Hidden)
		{
			tileGO.SetActive (false);
			// As in play mode, the entry is set to null, so the tile gets an object again when it shows.
			tileGOMap [tile] = null;
			tileMeshMap.Remove (tile);
			tileMaterialMap.Remove (tile);
			tileYPositionMap.Remove (tile);
		}
		else
		{
			tileGO.GetComponent<MeshFilter> ().mesh = tileMeshMap [tile];
			tileGO.GetComponent<MeshRenderer> ().sharedMaterial = tileMaterialMap [tile];
			tileGO.transform.position = new Vector3 (tileGO.transform.position.x, tileYPositionMap [tile], 
				tileGO.transform.position.z);
			tileGO.GetComponent<MeshRenderer> ().enabled = true;
			tileMeshMap.Remove (tile);
			tileMaterialMap.Remove (tile);
			tileYPositionMap.Remove (tile);
		}
	}

	/// <summary>
	/// The half-second wait outlasts the roughly 0.17 s grow, so the effect appears on a full-size
	/// tile. A tile hidden by then gets no effect.
	/// </summary>
	IEnumerator ActivateElevatorParticles (Tile tile, GameObject tile_go)
	{
		yield return new WaitForSeconds (0.5f);
		if (tile.VisibleType != TileType.Hidden)
		{
			if (tile_go.transform.FindChild ("Part System"))
			{
				// DestroyImmediate removes the old child before the lookup below, so a fresh
				// effect in the tile's current colour is always created.
				DestroyImmediate (tile_go.transform.FindChild ("Part System").gameObject);
			}
			if (!tile_go.transform.FindChild ("Part System"))
			{
				// White, Orange and Red use the plain prefab; any other colour loads a prefab
				// whose name ends with the colour's enum name.
				if (tile.TileColor == CubeType.White || tile.TileColor == CubeType.Orange || tile.TileColor == CubeType.Red)
				{
					GameObject part = Instantiate (Resources.Load ("Prefabs/Tiles/Particle Systems/" + "Elevator_Particle_System")) as GameObject;
					part.name = "Part System";
					part.transform.SetParent (tile_go.transform);
					part.transform.localPosition = Vector3.zero;
				}
				else 
				{
					GameObject part = Instantiate (Resources.Load ("Prefabs/Tiles/Particle Systems/" + "Elevator_Particle_System_" + tile.TileColor.ToString ())) as GameObject;
					part.name = "Part System";
					part.transform.SetParent (tile_go.transform);
					part.transform.localPosition = Vector3.zero;
				}
			}
			tile_go.transform.FindChild ("Part System").gameObject.SetActive (true);
			// The effect is placed in world space at the tile's X and Z and its visible height.
			tile_go.transform.FindChild ("Part System").position = new Vector3 (tile.X, tile.VisibleY, tile.Z);
			ParticleSystem[] parts = tile_go.GetComponentsInChildren<ParticleSystem> ();
			for (int i = 0; i < parts.Length; i++)
			{
				parts [i].Play ();
			}
			Light li = tile_go.GetComponentInChildren <Light> ();
			if (li != null)
			{
				li.intensity = 0.6f;
				li.enabled = true;
			
			}

		}
	}
	IEnumerator ActivateTeleportParticles (Tile tile, GameObject tile_go)
	{
		yield return new WaitForSeconds (0.5f);
		if (tile.VisibleType != TileType.Hidden)
		{
			if (tile_go.transform.FindChild ("Part System"))
			{
				DestroyImmediate (tile_go.transform.FindChild ("Part System").gameObject);
			}
			if (!tile_go.transform.FindChild ("Part System"))
			{
				// Unlike the elevator case, Red falls to the coloured prefab here.
				if (tile.TileColor == CubeType.White || tile.TileColor == CubeType.Orange)
				{
					GameObject part = Instantiate (Resources.Load ("Prefabs/Tiles/Particle Systems/" + "Teleport_Particle_System")) as GameObject;
					part.name = "Part System";
					part.transform.SetParent (tile_go.transform);
					part.transform.localPosition = Vector3.zero;
				}
				else 
				{
					GameObject part = Instantiate (Resources.Load ("Prefabs/Tiles/Particle Systems/" + "Teleport_Particle_System_" + tile.TileColor.ToString ())) as GameObject;
					part.name = "Part System";
					part.transform.SetParent (tile_go.transform);
					part.transform.localPosition = Vector3.zero;
				}
			}
			tile_go.transform.FindChild ("Part System").gameObject.SetActive (true);
			ParticleSystem[] parts = tile_go.GetComponentsInChildren<ParticleSystem> ();
			for (int i = 0; i < parts.Length; i++)
			{
				parts [i].Play ();
			}
		}
	}

	/// <summary>
	/// The flash lasts as long as tile.ButtonActive stays true.
	/// </summary>
	public void OnButtonPressed (Tile tile)
	{
		StartCoroutine (ButtonFlash (tile));
	}

	IEnumerator ButtonFlash (Tile tile)
	{
		Color color = new Color();
		switch (tile.TileColor)
		{
		case CubeType.White:
			color = emissionOrange;
			break;
		case CubeType.Blue:
			color = emissionBlue;
			break;
		case CubeType.Green:
			color = emissionGreen;
			break;
		case CubeType.Yellow:
			color = emissionYellow;
			break;
		case CubeType.Pink:
			color = emissionPink;
			break;
		case CubeType.Red:
			color = emissionRed;
			break;
		case CubeType.Orange:
			color = emissionOrange;
			break;
		default:
			color = emissionOrange;
			break;
		}
		// The tile must have a non-null object in VisualsController's map while the button is
		// pressed.
		var originMesh = VisualsController.Instance.tileGameObjectMap [tile].GetComponent<MeshFilter>();
		originMesh.mesh = Resources.Load<MeshFilter> ("Prefabs/Tiles/" + "Button_Down").sharedMesh;
		Renderer render = VisualsController.Instance.tileGameObjectMap [tile].GetComponent<Renderer>();
		// Renderer.material gives this renderer its own material instance, so the flash does not
		// change other tiles that share the material.
		Material mat = render.material;
		mat.EnableKeyword ("_EMISSION");
		Color originalEmission = mat.GetColor ("_EmissionColor");
		while (tile.ButtonActive)
		{
			// PingPong moves emission from 0 to 1 and back over two seconds; LinearToGammaSpace
			// converts it before it scales the colour.
			float emission = Mathf.PingPong (Time.time, 1f);
			Color finalColor = color * Mathf.LinearToGammaSpace (emission);
			mat.SetColor ("_EmissionColor", finalColor);
			render.material = mat;
			yield return null;
		}
		// Once the flag clears, the raised button mesh and the saved emission colour are restored.
		originMesh.mesh = Resources.Load<MeshFilter> ("Prefabs/Tiles/" + "Button").sharedMesh;
		mat.SetColor ("_EmissionColor", originalEmission);
		render.material = mat;
	}

	/// <summary>
	/// Doors 0 and 1 open at progress level 2 or higher. Other doors open when ZoneIndex minus 3 is
	/// at most the progress level, so zone 5 needs level 2, and they also store the result in
	/// DoorActive.
	/// </summary>
	bool IsDoorOpen (Tile tile)
	{
		
		if (tile.DoorIndex == 0 || tile.DoorIndex == 1)
		{
			if (DoorProgress.Instance.ProgressLevel < 2)
			{
				return false;
			}
			return true;
		}
		else if (tile.ZoneIndex - 3 <= DoorProgress.Instance.ProgressLevel)
		{
			tile.DoorActive = true;
			return true;
		}
		else
		{
			tile.DoorActive = false;
			return false;
		}
	}

	
}
