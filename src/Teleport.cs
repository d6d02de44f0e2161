/*
 * Runs the teleport move: a selection mode cycles a highlight through the active cubes, then a
 * coroutine shrinks the current cube, places it on top of the chosen cube and grows it back.
 * StartCubeSelectForTeleport must run before FocusNextCube, AbortTeleport or CommitTeleport,
 * because all of them work on teleportCubeInFocus and CommitTeleport dereferences it without a
 * null check. The focused cube and the saved emission colour are shared between these calls. Cubes
 * stacked at the start tile are dropped and cubes stacked at the destination tile are pushed up,
 * so each stack keeps a consistent height.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;


public class Teleport : MonoBehaviour {


	/// <summary>
	/// Set by the first enabled instance; a later instance logs an error and leaves this pointing
	/// at the first.
	/// </summary>
	public static Teleport Instance { get; protected set; }
	public Cube teleportCubeInFocus;

	[SerializeField] private LayerMask cubeLayerMask;

	private Cube currentCube { get { return CubeController.Instance.CurrentCube; } }
	private List<Cube> activeCubes { get { return CubeController.Instance.Cubes; } }

	[SerializeField] private Color[] onEmissionColors;
	/// <summary>
	/// Holds the emission colour of the cube highlighted most recently. TurnOnEmission writes it
	/// and TurnOffEmission restores it to whichever cube it is given.
	/// </summary>
	private Color offEmissionColor;



	// Use this for initialization
	void OnEnable () {

		if (Instance != null) {
			Debug.LogError ("-- Teleport -- You cannot have two of these");
			return;
		}

		Instance = this;
	}


	public void StartCubeSelectForTeleport () {

        // With exactly two active cubes the selection mode is not entered and no state changes.
        if (activeCubes.Count == 2)
            return;

		// Seeding the focus with the current cube lets FocusNextCube begin the cycle at the cube
		// after it in the list.
		teleportCubeInFocus = currentCube;
		currentCube.Moving = true;
		CameraController.Instance.TeleportActive = true;
		CameraController.Instance.swapFollowObj.transform.position = CubeVisualsController.Instance.cubeMap [teleportCubeInFocus].transform.position;
		FocusNextCube ();

	}


	/// <summary>
	/// Clears the highlight and the Moving flags on the current cube and the focused cube, then
	/// drops the focus so the next selection starts fresh.
	/// </summary>
	public void AbortTeleport () {
		if (teleportCubeInFocus != null)
			TurnOffEmission (teleportCubeInFocus);
		CameraController.Instance.TeleportActive = false;
		currentCube.Moving = false;
		if (teleportCubeInFocus != null)
			teleportCubeInFocus.Moving = false;
		teleportCubeInFocus = null;
	}

	public void CommitTeleport () {

        // While an Introduction exists and forbids movement, the commit is ignored and selection
        // mode stays active.
        if (Introduction.Instance != null && Introduction.Instance.AllowCubeMovement == false)
        { 
		return;
        }

		// The zone index changes at once, while the visual move still takes several frames in the
		// coroutine.
		currentCube.ZoneIndex = teleportCubeInFocus.ZoneIndex;
		TurnOffEmission (teleportCubeInFocus);
        CameraController.Instance.TeleportActive = false;
		StartCoroutine (TeleportCube ());
	}



	/// <summary>
	/// Moves the focus to the next cube in activeCubes and wraps from the last cube to index 0, so
	/// with three cubes a focus on index 2 moves to index 0. Pink and Blue cubes are highlighted
	/// and then skipped by recursing. If the focus is not in the list, the loop finds no match and
	/// nothing changes.
	/// </summary>
	public void FocusNextCube () {

		if (teleportCubeInFocus != null) {
			if (teleportCubeInFocus.CubeType != CubeType.Pink)
				TurnOffEmission (teleportCubeInFocus);
		}


		for (int i = 0; i < activeCubes.Count; i++) {
			if (activeCubes [i] == teleportCubeInFocus) {
				if (i == activeCubes.Count - 1) {
					teleportCubeInFocus = activeCubes [0];
					TurnOnEmission (teleportCubeInFocus);
					if (teleportCubeInFocus.CubeType == CubeType.Pink || teleportCubeInFocus.CubeType == CubeType.Blue) {
						FocusNextCube ();
					}
					return;
				} else {
					teleportCubeInFocus = activeCubes [i + 1];
					TurnOnEmission (teleportCubeInFocus);
					if (teleportCubeInFocus.CubeType == CubeType.Pink || teleportCubeInFocus.CubeType == CubeType.Blue) {
						FocusNextCube ();
					}
					return;
				}

			}
		}
	}

	private void TurnOffEmission (Cube cube) {

		// Renderer.material returns this renderer's own material instance, so only this cube's
		// colour changes. Enabling the emission keyword lets the colour take effect.
		Material mat = CubeVisualsController.Instance.cubeMap[cube].GetComponent <Renderer>().material;
		mat.EnableKeyword ("_EMISSION");
		mat.SetColor ("_EmissionColor", offEmissionColor);

	}

	private void TurnOnEmission (Cube cube) {

		Material mat = CubeVisualsController.Instance.cubeMap[cube].GetComponent <Renderer>().material;
		mat.EnableKeyword ("_EMISSION");
		// Saves the colour being replaced so that TurnOffEmission can restore it. Only one colour
		// is kept, so highlighting a second cube overwrites it.
		offEmissionColor = mat.GetColor ("_EmissionColor");
		// The cube type's integer value indexes onEmissionColors, so the array needs an entry for
		// each type that can be highlighted.
		mat.SetColor ("_EmissionColor", onEmissionColors [(int)cube.CubeType]);

	}

	/// <summary>
	/// Runs the teleport over several frames. The flags set first keep the cube from moving or
	/// following on its own until the closing block resets them.
	/// </summary>
	private IEnumerator TeleportCube () {

		currentCube.usePulse = false;
		currentCube.PerformingSeperateAction = true;
		currentCube.FollowCube = false;
        currentCube.Teleporting = true;

		// The target is one unit above the focused cube, which stacks the current cube on top of
		// it. destTile is looked up from the focused cube's X and Z cast to int.
		Vector3 pos = new Vector3 (teleportCubeInFocus.X, teleportCubeInFocus.GetCurrentY() + 1.0f, teleportCubeInFocus.Z);
		Vector3 scale = Vector3.one;
        Tile destTile = LevelController.Instance.Level.GetTileAt((int)teleportCubeInFocus.X, (int)teleportCubeInFocus.Z);

        AudioController.Instance.PlayInClip (currentCube);

		// MoveTowards at 10 units per second lands exactly on zero, so the loop ends; shrinking
		// from 1 to 0 takes about 0.1 seconds.
		while (scale.x != 0) {
			scale = Vector3.MoveTowards (scale, Vector3.zero, 10.0f * Time.deltaTime);
			CubeVisualsController.Instance.SetCubeVisualScale (currentCube, scale);
			yield return null;
		}
			
		// Cubes stacked above the old spot drop one level into the gap before the cube's position
		// changes.
		CheckCubesAbove (currentCube.CurrTile, currentCube.GetCurrentY(), currentCube);
			
		CubeVisualsController.Instance.SetCubeVisualPosition (currentCube, pos);
		scale = Vector3.zero;

        currentCube.DestTile = destTile;

        // Any cube higher than the focused cube on the destination tile is pushed up one level to
        // make room for the arriving cube.
        if (CubeNeighbours.Instance.GetCubeAbove(destTile, CubeVisualsController.Instance.cubeMap[teleportCubeInFocus].transform.position.y) == true)
        {
            for (int i = 0; i < CubeController.Instance.Cubes.Count; i++)
            {
                if (CubeController.Instance.Cubes[i].X == destTile.X && CubeController.Instance.Cubes[i].Z == destTile.Z && CubeController.Instance.Cubes[i].GetCurrentY() > teleportCubeInFocus.GetCurrentY())
                {
                    PushCubeUp(CubeController.Instance.Cubes[i], destTile);
                }
            }
        }

        AudioController.Instance.PlayOutClip (currentCube);

		// Grows back to full size at the same rate and again ends on an exact match.
		while (scale.x != 1) {
			scale = Vector3.MoveTowards (scale, Vector3.one, 10.0f * Time.deltaTime);
			CubeVisualsController.Instance.SetCubeVisualScale (currentCube, scale);
			yield return null;
		}


		// Movement flags are restored only after the grow finishes, and PushUp waits for this
		// point before it raises cubes.
		currentCube.Moving = false;
		currentCube.FollowCube = true;
		currentCube.PerformingSeperateAction = false;
        currentCube.CanMove = true;
        currentCube.Teleporting = false;
        

        CameraController.Instance.TriggerTileCheckWithCameraCB ();

	}


	/// <summary>
	/// Drops by one level each cube on currTile whose Y is above yPos, passing the current cube's
	/// visual object to DropCube.
	/// </summary>
	private void CheckCubesAbove (Tile currTile, float yPos, Cube cube) {
		if (CubeNeighbours.Instance.GetCubeAbove (currTile, yPos)) {
			for (int i = 0; i < CubeController.Instance.Cubes.Count; i++) {
				if (CubeController.Instance.Cubes [i].X == currTile.X && CubeController.Instance.Cubes [i].Z == currTile.Z && CubeController.Instance.Cubes [i].Y > yPos) {
					CubeHeight.Instance.DropCube (CubeController.Instance.Cubes [i], currTile, 1, CubeVisualsController.Instance.cubeMap [currentCube]);
				}
			}
		}
	}

	/// <summary>
	/// Casts a ray down from height 10 over the focused cube against cubeLayerMask and returns the
	/// hit object's Y, truncated to int, plus one. Without a hit it falls back to the focused
	/// cube's current Y plus one.
	/// </summary>
	private int GetYPos () {

		Ray ray = new Ray(new Vector3(teleportCubeInFocus.X, 10, teleportCubeInFocus.Z), Vector3.down);
		RaycastHit hit;
		if (Physics.Raycast (ray, out hit, 10, cubeLayerMask)) {
			return (int)hit.collider.transform.position.y + 1;
		}

		return (int)teleportCubeInFocus.GetCurrentY() + 1;
	}



	/// <summary>
	/// Marks the cube busy before the coroutine starts, so it neither moves nor follows while it
	/// waits.
	/// </summary>
	private void PushCubeUp (Cube cube, Tile tile) {
		cube.PerformingSeperateAction = true;
		cube.Moving = true;
		cube.FollowCube = false;
        StartCoroutine(PushUp(cube, tile));
        
	}

	private IEnumerator PushUp (Cube cube, Tile tile)
	{
		// Waits until the current cube is no longer Moving, which happens at the end of
		// TeleportCube, before raising this cube.
		while (CubeController.Instance.CurrentCube.Moving) {
			yield return null;
		}
		Vector3 pos = new Vector3 (cube.X, CubeVisualsController.Instance.cubeMap[cube].transform.position.y, cube.Z);
		Vector3 newPos = pos;
		newPos.y += 1.0f;

		// Raises the cube one unit at 10 units per second, which takes about 0.1 seconds.
		while (pos != newPos) {
			pos = Vector3.MoveTowards (pos, newPos, 10.0f * Time.deltaTime);
			CubeVisualsController.Instance.SetCubeVisualPosition (cube, pos);
			yield return null;
		}

		// Pauses 0.2 seconds before setting the cube's tile and making it movable again.
		yield return new WaitForSeconds (0.2f);
        
        cube.DestTile = tile;
		cube.PerformingSeperateAction = false;
		cube.CanMove = true;
		cube.Moving = false;
		cube.FollowCube = true;


	}

}
