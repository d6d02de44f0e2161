/*
 * Reads the keyboard each frame and turns key presses into actions on the controlled cube and on
 * shared singletons for swaps, teleports, cube activation, the camera, hints and cube death. Arrow
 * moves are rotated by the camera direction and resolved to a neighbour tile. Each move is then
 * refused with a shake, turned into a death, or routed to elevator, teleport, button or plain
 * movement. Before that, neighbouring cubes are pushed, lifted or dropped. The cube's Moving and
 * CanMove flags act as the move lock: they are set before a move is resolved, and every refusal
 * path here clears them again. Other components hook into H, Enter and R presses through the
 * register methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InputController : MonoBehaviour {

    #region Callbacks
    /// <summary>
    /// Invoked with the controlled cube's zone index when H is pressed.
    /// </summary>
    Action<int> cbHintRequested;
    Action<Cube> cbEnterPressed;
    Action cbRPressed;
    #endregion

    #region CurrentCubeCurrentTileNeighbours
    TileValidation tileValidation
    {
        get { return TileValidation.Instance; }
    }
    Level level
    {
        get { return LevelController.Instance.Level; }
    }
    Cube currentCube
    {
        get { return CubeController.Instance.CurrentCube; }
    }
    #endregion

    bool end
    {
        get { return EndController.Instance.end; }
    }
	// Update is called once per frame
	void Update () {
        // Once the level has ended or any menu is open, no input is read at all.
        if (end)
        {
            return;
        }
        if (MenuControl.Instance.menuStage != MenuStage.Off)
        {
            return;
        }
        // Arrow moves, cube placement and the black-cube X toggle run only while the cube is free;
        // the checks below run every frame in this order.
        if (currentCube.CanMove && !currentCube.PerformingSeperateAction)
        {
            CheckArrows();
        }
        CheckSpaceBar();
        CheckEForPulse();
        CheckXForSwap();
        CheckReturnForSwapCommit();
        CheckQForCameraView();
        CheckFForCubeDeath();
        CheckHForHints();
        if (Input.GetKeyDown(KeyCode.R))
        {
            // R sends the controlled cube to its zone's return tile position, then notifies
            // listeners.
            CubeReturn.Instance.ReturnCube(currentCube, ZoneController.Instance.returnTilePositions[currentCube.ZoneIndex],false);
            if (cbRPressed != null)
            {
                cbRPressed();
            }
        }
	}

    void CheckFForCubeDeath()
    {
        // While the controlled cube teleports (a swap, a pink teleport or a return), what moves it
        // still needs it.
        if (Input.GetKeyDown(KeyCode.F) && !currentCube.Teleporting)
        {
            CubeDeath.Instance.KillAllSecondaryCubes(currentCube);
        }
    }

    void CheckHForHints()
    {
        if (Input.GetKeyDown(KeyCode.H))
        {
            cbHintRequested(currentCube.ZoneIndex);
        }
    }

    void CheckQForCameraView()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            CameraController.Instance.ChangeCameraView();
        }
    }

    void CheckEForPulse()
    {
        if (Input.GetKeyDown(KeyCode.E) && !currentCube.Moving)
        {
            // Moving is set before the pulse, so further E presses, arrow moves and Space
            // switching are refused until the flag is cleared again.
            currentCube.Moving = true;
            CubePulse.Instance.Pulse((int)currentCube.X - 1, (int)currentCube.Z, 3, 8);
        }
    }

    void CheckXForSwap()
    {
        // An active swap or teleport selection is aborted by X before X can start a new one, so
        // only one branch runs per press.
        if(Input.GetKeyDown(KeyCode.X) && CameraController.Instance.SwapActive)
        {
            CubeSwap.Instance.AbortCubeSwap();
        }
        else if(Input.GetKeyDown(KeyCode.X) && CameraController.Instance.TeleportActive)
        {
            Teleport.Instance.AbortTeleport();
        }
        else if (Input.GetKeyDown(KeyCode.X))
        {
            if(currentCube.CubeType == CubeType.Yellow || CubeSwap.Instance.cubeIsYellow)
            {
                CubeSwap.Instance.StartCubeSelectForSwap();
            }
            else if (currentCube.CubeType == CubeType.Pink)
            {
            Teleport.Instance.StartCubeSelectForTeleport();
            }
        }
    }

    void CheckReturnForSwapCommit()
    {
        if (Input.GetKeyDown(KeyCode.Return))
        {
            // Enter listeners run before the commit below and receive the cube that is controlled
            // before any swap or teleport is applied.
            if(cbEnterPressed != null)
            {
                cbEnterPressed(currentCube);
            }
        }
        if (Input.GetKeyDown(KeyCode.Return) && CameraController.Instance.SwapActive)
        {
            CubeSwap.Instance.CommitSwap();
        }
        else if (Input.GetKeyDown(KeyCode.Return) && CameraController.Instance.TeleportActive)
        {
            Teleport.Instance.CommitTeleport();
        } 
    }

    void CheckSpaceBar()
    {
        // While activated cubes are out, Space and S are ignored here; CheckArrows uses S to
        // rotate them instead.
        if (CubeActivation.Instance.CubesOut)
        {
            return;
        } 
        else if (CameraController.Instance.SwapActive)
        {
            // During swap or teleport selection, S cycles the focused cube and Space does nothing.
            if (Input.GetKeyDown(KeyCode.S))
            {
                CubeSwap.Instance.FocusNextCube();
            }
            return;
        } else if (CameraController.Instance.TeleportActive)
        {
            if (Input.GetKeyDown(KeyCode.S))
            {
                Teleport.Instance.FocusNextCube();
            }
            return;
        } else
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // Switching control is refused mid-move or during a level transition.
                if (!currentCube.Moving && !ZoneController.Instance.LevelTransition)
                {
                    CubeController.Instance.SwitchCubeControl();
                }
            }
        }
    }

    void CheckArrows()
    {
        // For a black cube, X toggles activation: it retracts cubes that are out, or else offers
        // the valid cubes among the current tile's neighbours.
        if(Input.GetKeyDown(KeyCode.X) && currentCube.CubeType == CubeType.Black && !currentCube.Moving && !currentCube.PerformingSeperateAction)
        {
            if (CubeActivation.Instance.CubesOut)
            {
                CubeActivation.Instance.DeActivateCubes(currentCube);
            }
            else
            {
                CubeActivation.Instance.CheckForValidCubes(currentCube, currentCube.CurrTile.GetNeighbours());
            }
        }
        
        // While cubes are out, arrows place cubes instead of moving the controlled one.
        if (Input.GetKeyDown(KeyCode.S) && CubeActivation.Instance.CubesOut)
        {
            CubeActivation.Instance.RotateCubes();
        }
        else if (CubeActivation.Instance.CubesOut)
        {
            CheckArrowsForCubePlacement();
        }
        else
        {
            // When the introduction blocks movement, only the arrow branch is skipped.
            if(Introduction.Instance != null && Introduction.Instance.AllowCubeMovement == false)
            {
                return;
            }else if (Input.GetKey(KeyCode.UpArrow))
            {
                RegisterArrowsInput(0);
            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {
                RegisterArrowsInput(1);
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {
                RegisterArrowsInput(2);
            }
            else if (Input.GetKey(KeyCode.LeftArrow))
            {
                RegisterArrowsInput(3);
            }
        }
    }

    void CheckArrowsForCubePlacement()
    {
        // GetKeyDown places once per press, and each key is checked independently, so two arrows
        // in one frame place twice.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            RegisterArrowsInputForCubePlacement(0);
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            RegisterArrowsInputForCubePlacement(3);
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            RegisterArrowsInputForCubePlacement(2);
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            RegisterArrowsInputForCubePlacement(1);
        }
    }

    /// <summary>
    /// Rotates the four neighbours by the camera direction, so sortedNs[i] = nTiles[(i + rotation)
    /// mod 4]. Example: rotation 1 gives nTiles[1], [2], [3], [0], so Up picks nTiles[1]. The
    /// direction must cast to 0–3 and nTiles must hold four entries, or indexing goes out of range.
    /// </summary>
    Tile[] SortTileListForDirection(Tile[] nTiles)
    {
        Tile[] sortedNs = new Tile[4];
        int rotation = (int)CameraController.Instance.CamDirection;
        for (int i = 0; i < 4; i++)
        {
            if (rotation + i > 3)
            {
                sortedNs[i] = nTiles[i + rotation - 4];
            }
            else
            {
                sortedNs[i] = nTiles[i + rotation];
            }
        }
        return sortedNs;
    }

    void RegisterArrowsInput(int inputValue)
    {
        // The lock is taken before the destination is resolved, so a held key cannot start a
        // second move while this one runs.
        if (!currentCube.Moving)
        {
            currentCube.Moving = true;
            Tile[] tileNs = currentCube.CurrTile.GetNeighbours();
            Tile[] sortedTileNs = SortTileListForDirection(tileNs);
            Tile destTile = GetDestTile(sortedTileNs, inputValue);
            SetDestTile(currentCube, destTile, inputValue);
        }
    }

    /// <summary>
    /// Moves a cube pushed by another, in the pusher's direction and without the Moving lock.
    /// BeingPushed makes CheckForNeighbourCubeActions skip dropping cubes stacked on the pushed
    /// cube's old tile. Because SetDestTile runs the neighbour check for the pushed cube too, a
    /// line of cubes is pushed one after another.
    /// </summary>
    void RegisterFakeArrowsInput(int inputValue, Cube cube)
    {
        cube.BeingPushed = true;
        Tile[] tileNs = cube.CurrTile.GetNeighbours();
        Tile[] sortedTileNs = SortTileListForDirection(tileNs);
        Tile destTile = GetDestTile(sortedTileNs, inputValue);
        SetDestTile(cube, destTile, inputValue);

    }

    void RegisterArrowsInputForCubePlacement(int inputValue)
    {
        Tile[] tileNs = currentCube.CurrTile.GetNeighbours();
        Tile[] sortedTileNs = SortTileListForDirection(tileNs);
        Tile destTile = GetDestTile(sortedTileNs, inputValue);
        CubeActivation.Instance.PlaceNewCube(inputValue, destTile);
    }

    void SetDestTile(Cube cube, Tile destTile, int inputValue)
    {
        // CanMove is cleared on the controlled cube even when cube is a pushed one; each refusal
        // below restores CanMove and Moving on the controlled cube.
        currentCube.CanMove = false;

        // if cube is green check the path validity
        if(cube.CubeType == CubeType.Green)
        {
            // False covers both a blocked move and a freshly laid path tile, so nothing more is
            // done here in either case.
            if (!CheckGreenPath(cube, destTile, inputValue))
                return;
        }
        // A move the cube won't survive still goes ahead, ending in KillCube, as long as the
        // neighbouring cubes allow it. Any green path is cleared and its budget reset to 5. A green
        // cube's neighbour actions have already run in CheckGreenPath.
        if (!tileValidation.SurviveMove(cube, destTile))
        {
            if (cube.CubeType != CubeType.Green && !CheckForNeighbourCubeActions(cube.CurrTile, destTile, cube.GetCurrentY(), inputValue, cube))
            {
                currentCube.CanMove = true;
                currentCube.Moving = false;
                AudioController.Instance.OnInvalidMove(cube);
            }
            else
            {
                if(cube.CubeType == CubeType.Green)
                {
                    int pathTileCount = CubeController.Instance.GreenPathTiles.Count;
                    for (int i = 0; i < pathTileCount; i++)
                    {
                        CubeController.Instance.GreenPathTiles[i].IsGreenPath = false;
                    }
                    CubeController.Instance.GreenPathTiles.Clear();
                    CubeController.Instance.GreenPathCount = 5;
                }
                AudioController.Instance.OnCubeMoved(cube);
                CubeDeath.Instance.KillCube(cube, destTile);
            }
        }
        else
        {
            if (tileValidation.ValidMove(cube, destTile))
            {
                if (cube.CubeType != CubeType.Green && !CheckForNeighbourCubeActions(cube.CurrTile, destTile, cube.GetCurrentY(), inputValue, cube))
                {
                    Debug.Log("neighbour check returning false");
                    currentCube.CanMove = true;
                    currentCube.Moving = false;
                    AudioController.Instance.OnInvalidMove(cube);
                }
                else
                {
                    // The elevator route is taken only when the destination is more than 0.2 above
                    // the cube; a smaller rise falls through to the checks below.
                    if (destTile.VisibleType == TileType.Elevator && cube.GetDestY(destTile) > cube.GetCurrentY() + 0.2f)
                    {
                        AudioController.Instance.PlayOutClip(cube);
                        CubeElevator.Instance.MoveIntoElevator(cube, destTile);
                    }
                    else if (destTile.VisibleType == TileType.Teleport && (cube.CubeType == destTile.TileColor || destTile.TileColor == CubeType.Black || destTile.TileColor == CubeType.Orange))
                    {
                        cube.usePulse = false;
                        CubePortal.Instance.MoveIntoTeleport(cube, destTile);
                    }
                    else if (destTile.VisibleType == TileType.Button && (cube.CubeType == destTile.TileColor || destTile.TileColor == CubeType.Black || destTile.TileColor == CubeType.Orange))
                    {
                        // On a button tile the moved sound plays only while the button is active,
                        // but the move happens either way.
                        if (destTile.ButtonActive)
                        {
                            AudioController.Instance.OnCubeMoved(cube);
                        }
                        cube.usePulse = true;
                        cube.DestTile = destTile;
                    }
                    else
                    {
                        AudioController.Instance.OnCubeMoved(cube);
                        cube.usePulse = true;
                        cube.DestTile = destTile;
                    }
                }

            }
            else
            {
                // The shake releases the lock only when it finishes, so input stays blocked during
                // the animation.
                StartCoroutine(InvalidMoveShake(cube, destTile, inputValue));
            }
        }
    }

    /// <summary>
    /// Returns false when the caller must stop: either neighbours block the move, or a path tile
    /// was laid here and the move was set up. An Empty or Hidden tile becomes path while the budget
    /// is above 0. The tile takes the cube's zone and its tile's height. Stepping onto a path tile
    /// refunds one and drops the newest path tile from the list. Any other valid, survivable tile
    /// clears the whole path.
    /// </summary>
    bool CheckGreenPath(Cube cube, Tile destTile, int inputValue)
    {
        if (!CheckForNeighbourCubeActions(cube.CurrTile, destTile, cube.GetCurrentY(), inputValue, cube))
        {
            // When neighbours block the move, the lock is released here, without the invalid-move
            // sound SetDestTile plays in its own refusals.
            currentCube.CanMove = true;
            currentCube.Moving = false;
            return false;
        }
        // Neighbour actions above have already run, so pushes and pickups take place before the
        // tile type is looked at.
        if(destTile.VisibleType == TileType.Empty || destTile.VisibleType == TileType.Hidden)
        {
            // With the budget at 0, an Empty or Hidden tile gets no path and true is returned,
            // leaving SetDestTile's survival and validity checks to decide.
            if(CubeController.Instance.GreenPathCount > 0)
            {
                destTile.ZoneIndex = cube.ZoneIndex;
                AudioController.Instance.OnCubeMoved(cube);
                CubeController.Instance.GreenPathCount--;
                CubeController.Instance.GreenPathTiles.Add(destTile);
                destTile.IsGreenPath = true;
                destTile.ChangeTileTypeOrHeight(TileType.Normal,cube.CurrTile.VisibleY);
                // Setting DestTile starts the move onto the new tile; returning false keeps
                // SetDestTile from re-checking a tile whose type has just changed.
                cube.DestTile = destTile;
                return false;
            }
        }
        else if (destTile.IsGreenPath)
        {
            CubeController.Instance.GreenPathCount++;
            CubeController.Instance.GreenPathTiles[CubeController.Instance.GreenPathTiles.Count - 1].IsGreenPath = false;
            CubeController.Instance.GreenPathTiles.Remove(CubeController.Instance.GreenPathTiles[CubeController.Instance.GreenPathTiles.Count - 1]);
        }
        else if (tileValidation.ValidMove(cube, destTile) && tileValidation.SurviveMove(cube, destTile) && !destTile.IsGreenPath)
        {
            int pathTileCount = CubeController.Instance.GreenPathTiles.Count;
            for (int i = 0; i < pathTileCount; i++)
            {
                CubeController.Instance.GreenPathTiles[i].IsGreenPath = false;
                  
            }
            CubeController.Instance.GreenPathTiles.Clear();
            CubeController.Instance.GreenPathCount = 5;
        }
        return true;
    }
    /// <summary>
    /// Returns false if any cube in the line ahead at the mover's height cannot make the same move.
    /// Otherwise it runs the side effects: it pushes the first cube in that line, lifts cubes on a
    /// rising elevator, drops cubes stacked on the tile being left, and collects an object on the
    /// destination.
    /// </summary>
    bool CheckForNeighbourCubeActions(Tile currTile ,Tile destTile, float yPos, int inputValue, Cube cube)
    {
        Cube fakeCube = null;
        Tile fakeDest = destTile;
        // Up to four passes walk the line of same-height cubes in the move direction, moving
        // fakeDest to each cube's next tile; once no cube at that height is found, later passes
        // change nothing.
        for(int i = 0; i < 4; i++)
        {
            if (fakeDest.InstalledCubes.Count > 0)
            {
                for (int j = 0; j < fakeDest.InstalledCubes.Count; j++)
                {
                    // Heights are compared with exact float equality, so only cubes at exactly the
                    // mover's height count.
                    if (fakeDest.InstalledCubes[j].GetCurrentY() == cube.GetCurrentY())
                    {
                        Cube nextCube = fakeDest.InstalledCubes[j];
                        Tile[] tileNs = nextCube.CurrTile.GetNeighbours();
                        Tile[] sortedTileNs = SortTileListForDirection(tileNs);
                        fakeDest = GetDestTile(sortedTileNs, inputValue);
                        if (tileValidation.ValidMove(nextCube, fakeDest))
                        {
                            if (fakeCube == null)
                            {
                                // Only the cube directly ahead is pushed here; its own SetDestTile
                                // run pushes the next.
                                fakeCube = nextCube;
                            }

                        }
                        else
                        {
                            // One cube in the line that cannot move blocks the whole move, before
                            // any side effect below has run.
                            return false;
                        }
                    }
                }
            }
        }
        if(fakeCube != null)
        {
            RegisterFakeArrowsInput(inputValue, fakeCube);
        }

        if (destTile.VisibleType == TileType.Elevator && cube.GetDestY(destTile) > cube.GetCurrentY()+0.1f && CubeNeighbours.Instance.GetCubeAbove(destTile, yPos))
        {
            // All cubes on the elevator tile's X and Z other than the mover are pushed up, not
            // only the one GetCubeAbove found.
            for (int i = 0; i < CubeController.Instance.Cubes.Count; i++)
            {
                if (CubeController.Instance.Cubes[i].X == destTile.X && CubeController.Instance.Cubes[i].Z == destTile.Z && CubeController.Instance.Cubes[i] != cube)
                {
                    CubeElevator.Instance.PushCubeUp(CubeController.Instance.Cubes[i], destTile);
                }
            }
        }

        // A pushed cube skips this step, so only the cube the player moves lets the cubes stacked
        // above its old tile drop.
        if (CubeNeighbours.Instance.GetCubeAbove(currTile, yPos) && !cube.BeingPushed)
        {
            for (int i = 0; i < CubeController.Instance.Cubes.Count; i++)
            {
                if (CubeController.Instance.Cubes[i].X == currTile.X && CubeController.Instance.Cubes[i].Z == currTile.Z && CubeController.Instance.Cubes[i].Y > yPos)
                {
                    CubeHeight.Instance.DropCube(CubeController.Instance.Cubes[i], currTile, 1, CubeVisualsController.Instance.cubeMap[currentCube]);
                }
            }
        }
        // An object is collected only when the move does not climb and its relicType is the enum's
        // default value; others stay on the tile.
        if (destTile.InstalledObject != null && cube.GetDestY(destTile) <= cube.GetCurrentY() && destTile.InstalledObject.relicType == default(RelicType))
        {
            destTile.InstalledObject.CollectInstalledObject(destTile.InstalledObject);
            destTile.InstalledObject = null;
        }


        return true;
    }
    /// <summary>
    /// input must be 0–3, matching the direction codes from the arrow checks.
    /// </summary>
    Tile GetDestTile(Tile[] ns, int input)
    {
        return ns[input];
    }
    /// <summary>
    /// Animates a bump toward the refused tile and back without changing the cube's logical
    /// position. Example: for a neighbour 1 unit away, the visual moves about 0.1 units (until
    /// within 0.9) at 8 units per second, then returns before the lock is released.
    /// </summary>
    IEnumerator InvalidMoveShake(Cube cube, Tile destTile, int inputValue)
    {
        AudioController.Instance.OnInvalidMove(cube);
        Vector3 currPos = new Vector3(cube.X, cube.GetCurrentY(), cube.Z);
        Vector3 newPos = new Vector3(destTile.X, cube.GetCurrentY(), destTile.Z);
        while (Vector3.Distance(currPos, newPos) > 0.9f)
        {
            currPos = Vector3.MoveTowards(currPos, newPos, 8 * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualPosition(cube, currPos);
            yield return null;
        }
        newPos = new Vector3(cube.CurrTile.X, cube.GetCurrentY(), cube.CurrTile.Z);
        while(currPos != newPos)
        {
            currPos = Vector3.MoveTowards(currPos, newPos, 8 * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualPosition(cube, currPos);
            yield return null;
        }
        currentCube.CanMove = true;
        currentCube.Moving = false;
    }

    #region Callback stuff
    /// <summary>
    /// Delegates are combined, so several listeners can register; unregistering removes one
    /// matching registration.
    /// </summary>
    public void RegisterHintRequested(Action<int> callback)
    {
        cbHintRequested += callback;
    }
    public void UnregisterHintRequested(Action<int> callback)
    {
        cbHintRequested -= callback;
    }
    public void RegisterEnterPressed(Action<Cube> callback)
    {
        cbEnterPressed += callback;
    }
    public void UnregisterEnterPressed(Action<Cube> callback)
    {
        cbEnterPressed -= callback;
    }
    public void RegisterRPressed(Action callback)
    {
        cbRPressed += callback;
    }
    public void UnregisterRPressed(Action callback)
    {
        cbRPressed -= callback;
    }
    #endregion
}
