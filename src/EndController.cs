/*
 * Plays the end-of-game sequence. OnFinalLevelCompleted fills the offset tables, takes the four
 * relic objects from fixed tiles, removes the secondary cubes and starts EndAnimation.
 * EndAnimation moves the current cube to the centre (202, 738), spreads four cubes around it and
 * starts the ring pulses, camera move, rumble and rotation. RotateCube starts SetRelics once the
 * cube has turned far enough, and EndAnimation waits for the relics before the particle stages.
 * Afterwards the tiles that StartPulse gathered in endTiles are emptied, and orb branching, the
 * fade and the credits run.
 */
using UnityEngine; 
using System.Collections; 
using System.Collections.Generic; 

public class EndController : MonoBehaviour 
{ 
	[SerializeField] 
	private GameObject[] cubes; 

	[SerializeField] 
	private GameObject[] orbs; 

	[SerializeField] 
	private GameObject whiteOrb; 

	/// <summary>
	/// Local offsets relative to wCube; entry i is the target for cubes[i].
	/// </summary>
	private Vector3[] firstCubePositions;	 

	private Vector3[] secondCubePositions;	 

	/// <summary>
	/// Local offsets relative to wCube for finalRelics[i], six units out from the centre.
	/// </summary>
	private Vector3[] relicPositions;	 

	[SerializeField] 
	private ParticleSystem[] particleSystems; 

	[SerializeField] 
	private ParticleSystem[] sparkParticleSystems; 

	private List<GameObject> finalRelics; 

	/// <summary>
	/// Both loops in RotateCube keep running while this stays true.
	/// </summary>
	private bool rotateCube; 

	private GameObject wCube; 

	private List<GameObject> sparkOrigins; 

	/// <summary>
	/// Collects every tile a pulse changed so RemoveTiles can empty them. The centre tile is added
	/// on every pulse, so it appears many times.
	/// </summary>
	private List<Tile> endTiles; 

	[SerializeField] 
	private CanvasGroup canvasGroup; 

	/// <summary>
	/// Counts Pulse calls across the whole chain of rings.
	/// </summary>
	private int ringCount; 

	public static EndController Instance { get; protected set; } 

	public bool end; 

	private Level level { 	get { return LevelController.Instance.Level; } } 

	private void OnEnable() 
	{ 
		if(Instance != null) 
		{ 
			Debug.LogError("-- EndController -- You cannot have two of these."); 
			return; 
		} 
		else 
		{ 
			Instance = this; 
		} 
	} 

	public void OnFinalLevelCompleted() 
	{ 
		PersoClient.Instance.OnGameFinished();

		end = true; 

		firstCubePositions = new Vector3[] { new Vector3(-1f, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(0, 0, -1) }; 
		
		secondCubePositions = new Vector3[] { new Vector3(-3, 0.5f, 0), new Vector3(0, 0.5f, 3), new Vector3(3, 0.5f, 0), new Vector3(0, 0.5f, -3) }; 
		
		relicPositions = new Vector3[] { new Vector3(-6, 1.5f, 0), new Vector3(0, 1.5f, 6), new Vector3(6, 1.5f, 0), new Vector3(0, 1.5f, -6) }; 
		
		endTiles = new List<Tile>(); 
		sparkOrigins = new List<GameObject>(); 
		
		finalRelics = new List<GameObject>(); 
		
		// The four relics sit on the corners of a square three tiles out from the centre (202,
		// 738) in each direction.
		finalRelics.Add(VisualsController.Instance.installedObjectMap[LevelController.Instance.Level.GetTileAt(199, 741).InstalledObject]); 
		finalRelics.Add(VisualsController.Instance.installedObjectMap[LevelController.Instance.Level.GetTileAt(205, 741).InstalledObject]); 
		finalRelics.Add(VisualsController.Instance.installedObjectMap[LevelController.Instance.Level.GetTileAt(205, 735).InstalledObject]); 
		finalRelics.Add(VisualsController.Instance.installedObjectMap[LevelController.Instance.Level.GetTileAt(199, 735).InstalledObject]); 
		
		CubeDeath.Instance.KillAllSecondaryCubes(CubeController.Instance.CurrentCube); 
		
		StartCoroutine(EndAnimation()); 
	} 

	private IEnumerator EndAnimation() 
	{ 
		wCube = CubeVisualsController.Instance.cubeMap[CubeController.Instance.CurrentCube]; 
		AudioController.Instance.PlayInClip(CubeController.Instance.CurrentCube); 
		// Shrinks the cube to zero at 10 per second, so a unit-sized cube takes 0.1 s before it is
		// teleported.
		while(wCube.transform.localScale.x != 0) 
		{ 
			wCube.transform.localScale = Vector3.MoveTowards(wCube.transform.localScale, Vector3.zero, 10f * Time.deltaTime); 
			yield return null; 
		} 
		
		// The camera parent is moved to the same centre point so the view follows the cube.
		wCube.transform.position = new Vector3(202, 0.5f, 738); 
		
		GameObject.Find("Camera Parent").transform.position = new Vector3(202, 0.5f, 738); 
		yield return new WaitForSeconds(0.5f); 

		AudioController.Instance.PlayOutClip(CubeController.Instance.CurrentCube); 
		while(wCube.transform.localScale.x != 1) 
		{ 
			wCube.transform.localScale = Vector3.MoveTowards(wCube.transform.localScale, Vector3.one, 10f * Time.deltaTime); 
			yield return null; 
		} 
		
		// Each of the four cubes is attached to wCube at its centre and then moves out to its
		// offset.
		for(int i = 0; i < 4; i++) 
		{ 
			cubes[i].transform.SetParent(wCube.transform, true); 
			cubes[i].transform.localPosition = Vector3.zero; 
			cubes[i].SetActive(true); 
		} 
		
		AudioController.Instance.PlayOutClip(CubeController.Instance.CurrentCube); 
		// The loop ends when cubes[0] arrives. Every first offset is one unit long and all cubes
		// move at the same speed, so they arrive together.
		while(cubes[0].transform.localPosition != firstCubePositions[0]) 
		{ 
			for(int i = 0; i < cubes.Length; i++) 
			{ 
				cubes[i].transform.localPosition = Vector3.MoveTowards(cubes[i].transform.localPosition, firstCubePositions[i], 10f * Time.deltaTime); 
				cubes[i].transform.localScale = Vector3.MoveTowards(cubes[i].transform.localScale, Vector3.one, 8f * Time.deltaTime); 
			} 
			yield return null; 
		} 
		
		yield return new WaitForSeconds(1f); 
		endTiles.Add(level.GetTileAt(202, 738)); 
		// First ring is the 3x3 border with x 201–203 and z 737–739, plus the centre tile (202,
		// 738).
		Pulse(201, 737, 3, 8); 

		StartCoroutine(SetCamera()); 

		StartCoroutine(ActivateRumble()); 
		rotateCube = true; 
		StartCoroutine(RotateCube(wCube, GameObject.Find("Camera Parent"))); 

		GameObject.Find("EndCube").transform.SetParent(wCube.transform); 
		// Each cube travels about 2.06 units, from (±1,0,0) to (±3,0.5,0), at 0.2 per second,
		// which takes roughly ten seconds.
		while(cubes[0].transform.localPosition != secondCubePositions[0]) 
		{ 
			for(int i = 0; i < cubes.Length; i++) 
			{ 
				cubes[i].transform.localPosition = Vector3.MoveTowards(cubes[i].transform.localPosition, secondCubePositions[i], 0.2f * Time.deltaTime); 
			} 
			yield return null; 
		} 

		// Only waits: SetRelics, started by RotateCube, moves the relics into place.
		while(finalRelics[0].transform.localPosition != relicPositions[0]) 
		{ 
			yield return null; 
		} 

		// Particle stages fire at 0, 5 and 10 s, so particleSystems needs at least ten entries.
		for(int i = 0; i < 4; i ++) 
		{ 
			particleSystems[i].Play(); 
		} 
		yield return new WaitForSeconds(5f); 

		for(int i = 4; i < 8; i ++) 
		{ 
			particleSystems[i].Play(); 
		} 
		yield return new WaitForSeconds(5f); 

		particleSystems[8].Play(); 
		particleSystems[9].Play(); 

		yield return new WaitForSeconds(8f); 

		sparkParticleSystems[3].Play(); 
		sparkParticleSystems[4].Play(); 

		yield return new WaitForSeconds(2f); 

		sparkParticleSystems[1].Play(); 
		yield return new WaitForSeconds(2f); 

		sparkParticleSystems[2].Play(); 
		yield return new WaitForSeconds(2f); 

		AudioController.Instance.PlayInClip(CubeController.Instance.CurrentCube); 

		// Orbs and the orb controller are placed under this object. Orbs, whiteOrb, cubes and this
		// object are then detached to the scene root, keeping their world positions.
		for(int i = 0; i < orbs.Length; i ++) 
		{ 
			orbs[i].transform.SetParent(transform, true); 
		} 
		OrbController.Instance.transform.SetParent(transform, true); 

		for(int i = 0; i < particleSystems.Length; i++) 
		{ 
			particleSystems[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear); 
		} 

		for(int i = 0; i < orbs.Length; i++) 
		{ 
			orbs[i].transform.SetParent(null, true); 
		} 
		whiteOrb.transform.SetParent(null, true); 


		for(int i = 0; i < cubes.Length; i++) 
		{ 
			cubes[i].transform.SetParent(null, true); 
		} 

		transform.SetParent(null, true); 

		GameObject.Find("Orb").GetComponent<ParticleSystem>().Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear); 

		// The loop ends when orbs[0] is exactly at height 5.5. Shrinking of the cubes, wCube and
		// relics happens only during these frames.
		while(orbs[0].transform.position.y != 5.5f) 
		{ 
			for(int i = 0; i < cubes.Length; i++) 
			{ 
				cubes[i].transform.localScale = Vector3.MoveTowards(cubes[i].transform.localScale, Vector3.zero, 10f * Time.deltaTime); 
			} 

			wCube.transform.localScale = Vector3.MoveTowards(wCube.transform.localScale, Vector3.zero, 10f * Time.deltaTime); 

			for(int i = 0; i < finalRelics.Count; i++) 
			{ 
				finalRelics[i].transform.localScale = Vector3.MoveTowards(finalRelics[i].transform.localScale, Vector3.zero, 10f * Time.deltaTime); 
			} 

			for(int i = 0; i < orbs.Length; i++) 
			{ 
				orbs[i].transform.position = Vector3.MoveTowards(orbs[i].transform.position, new Vector3(202, 5.5f, 738), 9f * Time.deltaTime); 
			} 
			whiteOrb.transform.position = Vector3.MoveTowards(whiteOrb.transform.position, new Vector3(202, 5.5f, 738), 9f * Time.deltaTime); 

			yield return null; 
		} 

		for(int i = 0; i < cubes.Length; i ++) 
		{ 
			Destroy(cubes[i]); 
		} 

		for(int i = 0; i < orbs.Length; i ++) 
		{ 
			Destroy(orbs[i]); 
		} 

		// This object serves as the template for every spark effect that SparkBranching spawns.
		sparkOrigins.Add(GameObject.Find("Sparkle_Particle_System")); 

		RemoveTiles(); 

		List<GameObject> orbList = new List<GameObject>(); 
		// Five pooled copies plus whiteOrb make six orbs to start the branching.
		for(int i = 0; i < 5; i ++) 
		{ 
			GameObject orb = ObjectPool.Spawn(whiteOrb, new Vector3(202, 5.5f, 738), Quaternion.identity); 
			orbList.Add(orb); 
		} 
		orbList.Add(whiteOrb); 

		StartCoroutine(SparkBranching(orbList)); 

		StartCoroutine(Flash()); 

		sparkParticleSystems[0].Play(); 
	} 


	/// <summary>
	/// Rotation speed rises by 0.0005 degrees per frame until it reaches about 0.2, which takes
	/// about 400 frames. The camera parent turns the opposite way by the same amount. When wCube
	/// passes 45 degrees of yaw, the first loop starts SetRelics once and exits; the second loop
	/// continues without that check.
	/// </summary>
	private IEnumerator RotateCube(GameObject cubeGO, GameObject cameraParent) 
	{ 
		float cubeSpeed = 0; 
		while(rotateCube) 
		{ 
			if(cubeSpeed < 0.2f) 
			{ 
				cubeSpeed += 0.0005f; 
			} 
			cubeGO.transform.Rotate(Vector3.up, cubeSpeed); 
			cameraParent.transform.Rotate(Vector3.up, -cubeSpeed); 
			if(wCube.transform.localEulerAngles.y > 45) 
			{ 
				StartCoroutine(SetRelics()); 
				break; 
			} 
			yield return null; 
		} 
		while(rotateCube) 
		{ 
			if(cubeSpeed < 0.2f) 
			{ 
				cubeSpeed += 0.0005f; 
			} 
			cubeGO.transform.Rotate(Vector3.up, cubeSpeed); 
			cameraParent.transform.Rotate(Vector3.up, -cubeSpeed); 
			yield return null; 
		} 
	} 

	/// <summary>
	/// Attaches the relics to wCube while keeping their world positions, then eases them to
	/// relicPositions at 0.2 per second. It stops when finalRelics[0] arrives.
	/// </summary>
	private IEnumerator SetRelics() 
	{ 
		for(int i = 0; i < finalRelics.Count; i++) 
		{ 
			finalRelics[i].transform.SetParent(wCube.transform, true); 
		} 
		while(finalRelics[0].transform.localPosition != relicPositions[0]) 
		{ 
			for(int i = 0; i < 4; i++) 
			{ 
				finalRelics[i].transform.localPosition = Vector3.MoveTowards(finalRelics[i].transform.localPosition, relicPositions[i], 0.2f * Time.deltaTime); 
			} 
			yield return null; 
		} 
	} 

	private IEnumerator SetCamera() 
	{ 
		Vector3 pos = new Vector3(0, 11, -20); 
		Vector3 rot = new Vector3(24, 0, 0); 
		// Runs until both the local position and the Euler angles exactly equal their targets.
		while(Camera.main.transform.localPosition != pos || Camera.main.transform.localEulerAngles != rot) 
		{ 
			Camera.main.transform.localPosition = Vector3.MoveTowards(Camera.main.transform.localPosition, pos, 0.5f * Time.deltaTime); 
			Camera.main.transform.localEulerAngles = Vector3.MoveTowards(Camera.main.transform.localEulerAngles, rot, 1.28f * Time.deltaTime); 
			yield return null; 
		} 
	} 

	private IEnumerator ActivateRumble() 
	{ 
		AudioSource source = GetComponent<AudioSource>(); 
		source.Play(); 
		// Volume rises at 0.12 per second, so going from 0 to 0.6 takes five seconds. Needs an
		// AudioSource on this object.
		while(source.volume != AudioController.Instance.SoundEffectsVolume) 
		{ 
			source.volume = Mathf.MoveTowards(source.volume, AudioController.Instance.SoundEffectsVolume, 0.12f * Time.deltaTime); 
			yield return null; 
		} 
	} 

	/// <summary>
	/// Lists the border of an edge-by-edge square with its lower corner at (x, z): two full rows
	/// plus edge-2 tiles on each side, giving 4·edge−4 tiles. Edge 3 gives 8, which matches ring.
	/// Each next call adds 2 to edge and 8 to ring, so the two stay in step. Calls 1 to 15 pulse,
	/// up to a 31-wide ring; the 16th sets Moving to false and resets the count.
	/// </summary>
	private void Pulse(int x, int z, int edge, int ring) 
	{ 
		if(ringCount == 15) 
		{ 
			CubeController.Instance.CurrentCube.Moving = false; 
			ringCount = 0; 
			return; 
		} 
		ringCount++; 
		List<int> xValues = new List<int>(); 
		List<int> zValues = new List<int>(); 
		
		for(int i = 0; i < edge; i++) 
		{ 
			xValues.Add(x + i); 
			zValues.Add(z); 
		} 
		for(int i = 0; i < edge; i ++) 
		{ 
			xValues.Add(x + i); 
			zValues.Add(z + edge - 1); 
		} 
		for(int i = 0; i < edge - 2; i ++) 
		{ 
			xValues.Add(x); 
			zValues.Add(z + i + 1); 
			xValues.Add(x + edge - 1); 
			zValues.Add(z + i + 1); 
		} 
		
		StartCoroutine(StartPulse(xValues, zValues, edge, ring)); 
	} 

	private IEnumerator StartPulse(List<int> xValues, List<int> zValues, int edge, int ring) 
	{ 
		endTiles.Add(level.GetTileAt(202, 738)); 
		for(int i = 0; i < ring; i ++) 
		{ 
			// Coordinates outside the level return null and are skipped. Otherwise the tile takes
			// its button type and height when its button is active, or the values for the current
			// camera direction.
			if(level.GetTileAt(xValues[i], zValues[i]) != null) 
			{ 
				Tile t = level.GetTileAt(xValues[i], zValues[i]); 
				if(t.ParentButtonActive) 
				{ 
					t.ChangeTileTypeOrHeight(t.ParentButtonType, t.ParentButtonY); 
				} 
				else 
				{ 
					t.ChangeTileTypeOrHeight(t.TileDirectionTypes[(int)CameraController.Instance.CamDirection], t.TileDirectionY[(int)CameraController.Instance.CamDirection]); 
				} 
				endTiles.Add(t); 
			} 
		} 
		yield return new WaitForSeconds(1f); 
		// The next ring's corner moves one step outward on both axes: (201,737) becomes (200,736),
		// with edge 5.
		Pulse(xValues[0] - 1, zValues[0] - 1, edge + 2, ring + 8); 
	} 

	private void RemoveTiles() 
	{ 
		for(int i = 0; i < endTiles.Count; i++) 
		{ 
			endTiles[i].ChangeTileTypeOrHeight(TileType.Empty, 0); 
		} 
	} 

	/// <summary>
	/// Each round moves every orb for two seconds toward a random integer point (x 182–221, y
	/// 10–99, z 718–757). It then spawns a spark at each orb and two new orbs per orb. Six orbs
	/// become 18, then 54, so two rounds run before the count check stops it.
	/// </summary>
	private IEnumerator SparkBranching(List<GameObject> orbList) 
	{ 
		if(orbList.Count < 50) 
		{ 
			List<Vector3> directions = new List<Vector3>(); 
			for(int i = 0; i < orbList.Count; i++) 
			{ 
				Vector3 dir = new Vector3(Random.Range(182, 222), Random.Range(10, 100), Random.Range(718, 758)); 
				directions.Add(dir); 
			} 
			float sec = 0; 
			while(sec < 2) 
			{ 
				sec += Time.deltaTime; 
				for(int i = 0; i < orbList.Count; i++) 
				{ 
					orbList[i].transform.position = Vector3.MoveTowards(orbList[i].transform.position, directions[i], 8f * Time.deltaTime); 
				} 
				yield return null; 
			} 

			for(int i = 0; i < orbList.Count; i ++) 
			{ 
				GameObject go = ObjectPool.Spawn(sparkOrigins[0], orbList[i].transform.position, Quaternion.identity); 
				ParticleSystem[] ps = go.GetComponentsInChildren<ParticleSystem>(); 
				for(int n = 0; n < ps.Length; n++) 
				{ 
					ps[n].Play(true); 
				} 
				sparkOrigins.Add(go); 
			} 
			// The count is fixed first, so orbs added in this loop do not branch in the same
			// round.
			int count = orbList.Count;	 

			for(int i = 0; i < count; i++) 
			{ 
				for(int n = 0; n < 2; n ++) 
				{ 
					GameObject orb = ObjectPool.Spawn(whiteOrb, orbList[i].transform.position, Quaternion.identity); 
					orbList.Add(orb); 
				} 
			} 
			StartCoroutine(SparkBranching(orbList)); 
		} 
	} 

	/// <summary>
	/// Camera pull-back and fade run together. At 0.2 per second the alpha goes from 0 to 1 in five
	/// seconds, moving the camera 20 units back and 20 up.
	/// </summary>
	private IEnumerator Flash() 
	{ 
		StartCoroutine(CreditsRoll()); 
		Vector3 pos = Camera.main.transform.localPosition; 
		while(canvasGroup.alpha < 1) 
		{ 
			pos.z -= 4f * Time.deltaTime; 
			pos.y += 4f * Time.deltaTime; 
			Camera.main.transform.localPosition = pos; 
			canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 1, 0.2f * Time.deltaTime); 
			yield return null; 
		} 
		yield return new WaitForSeconds(1f); 
		Debug.Log("Reset"); 
	} 

	private IEnumerator CreditsRoll() 
	{ 
		GameObject creditsPanel = GameObject.Find("Credits Panel"); 
		Vector3 pos = creditsPanel.transform.position; 
		// The panel rises 10 units per second until its y reaches 2000. Escape resets progress
		// during the roll, and the endless loop below keeps that check running afterwards.
		while(creditsPanel.transform.position.y < 2000) 
		{ 
			if(Input.GetKeyDown(KeyCode.Escape)) 
			{ 
				SettingsLoader.Instance.ResetProgress(); 
			} 
			pos.y += 10f * Time.deltaTime; 
			creditsPanel.transform.position = pos; 
			yield return null; 
		} 
		while(true) 
		{ 
			if(Input.GetKeyDown(KeyCode.Escape)) 
			{ 
				SettingsLoader.Instance.ResetProgress(); 
			} 
			yield return null; 
		} 
	} 
}
