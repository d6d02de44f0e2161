/*
 * Animates two cube moves. MoveIntoElevator slides the cube onto the elevator tile at its current
 * height while shrinking it, then grows it back while moving it toward the tile's top. PushCubeUp
 * lifts the visual by one unit, then returns the cube to normal control after a short pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CubeElevator : MonoBehaviour {

    public static CubeElevator Instance { get; protected set; }

    // Use this for initialization
    private void OnEnable() {
        if (Instance != null) {
            Debug.LogError("-- CubeElevator -- You cannot have two of these");
            return;
        }
        Instance = this;
    }

    public void MoveIntoElevator(Cube cube, Tile destTile) {    
        StartCoroutine(FirstMove(cube, destTile));
    }

    private IEnumerator FirstMove(Cube cube, Tile destTile) {
        cube.PerformingSeperateAction = true;
        Vector3 pos = new Vector3(cube.X, cube.CurrTile.VisibleY + 0.5f, cube.Z);
        Vector3 scale = Vector3.one;
       
        while (pos.x != destTile.X || pos.z != destTile.Z) {
            // The height stays fixed, while the horizontal slide and the shrink both run at 10
            // units per second.
            pos = Vector3.MoveTowards(pos, new Vector3(destTile.X, pos.y, destTile.Z), 10.0f * Time.deltaTime);
            scale = Vector3.MoveTowards(scale, Vector3.zero, 10.0f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);
            CubeVisualsController.Instance.SetCubeVisualScale(cube, scale);

            yield return null;
        }

        StartCoroutine(SecondMove(cube, destTile));
    }

    private IEnumerator SecondMove(Cube cube, Tile destTile) {
        // Starts at the old tile's top height, at the destination's x and z.
        Vector3 pos = new Vector3(destTile.X, cube.CurrTile.VisibleY + 0.5f, destTile.Z);
        Vector3 scale = Vector3.zero;
        cube.DestTile = destTile;

        // The loop ends once the scale reaches 1, and the height moves toward the destination's
        // top at the same rate.
        while (scale.x != 1) {
            pos = Vector3.MoveTowards(pos, new Vector3(pos.x, destTile.VisibleY + 0.5f, pos.z), 10.0f * Time.deltaTime);
            scale = Vector3.MoveTowards(scale, Vector3.one, 10.0f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);
            CubeVisualsController.Instance.SetCubeVisualScale(cube, scale);

            yield return null;
        }

        cube.PerformingSeperateAction = false;
        cube.CanMove = true;
    }

    public void PushCubeUp(Cube cube, Tile tile) {
        cube.PerformingSeperateAction = true;
        cube.Moving = true;
        // FollowCube stays off and Moving stays on until PushUp finishes.
        cube.FollowCube = false;
        StartCoroutine(PushUp(cube, tile));
    }

    private IEnumerator PushUp(Cube cube, Tile tile) {
        // Starts from the visual's present height, read through cubeMap, not from the cube's tile.
        Vector3 pos = new Vector3(cube.X, CubeVisualsController.Instance.cubeMap[cube].transform.position.y, cube.Z);
        Vector3 newPos = pos;
        newPos.y += 1.0f;

        while (pos != newPos) {
            pos = Vector3.MoveTowards(pos, newPos, 10.0f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);
            yield return null;
        }

        // DestTile is set only after the one-unit rise and a 0.2 s pause.
        yield return new WaitForSeconds(0.2f);

        cube.DestTile = tile;

        cube.PerformingSeperateAction = false;
        cube.CanMove = true;
        cube.Moving = false;
        cube.FollowCube = true;
    }
}
