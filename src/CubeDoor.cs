/*
 * Animates a cube through a door: it slides onto the door tile while shrinking, then reappears at
 * the linked door tile and grows back. For the controlled cube, the camera's field of view narrows
 * toward 0 on the way in, and it widens toward the camera's fovSetting on the way out.
 * PerformingSeperateAction stays set for the whole trip and is cleared together with Moving at the
 * end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CubeDoor : MonoBehaviour {

    public static CubeDoor Instance { get; protected set; }

    [SerializeField]
    private Image fadePanel;

    // Use this for initialization
    private void OnEnable() {
        if (Instance != null) {
            Debug.LogError("-- CubeDoor -- You cannot have two of these");
            return;
        }
        Instance = this;
    }

    public void MoveIntoDoor(Cube cube, Tile destTile) {
        PersoClient.Instance.ChangeState();
        // The cube's zone becomes the door's index plus one before any animation starts.
        cube.ZoneIndex = destTile.DoorIndex + 1;
        StartCoroutine(FirstMove(cube, destTile));
    }

    private IEnumerator FirstMove(Cube cube, Tile destTile) {
        Color newColor = new Color(0.185f, 0.185f, 0.185f, 1f);

        cube.PerformingSeperateAction = true;
        Vector3 pos = new Vector3(cube.X, cube.GetCurrentY(), cube.Z);
        Vector3 scale = Vector3.one;

        AudioController.Instance.PlayInClip(cube);

        // Only x and z end the loop; position moves at 6 units per second and scale shrinks at 10.
        while (pos.x != destTile.X || pos.z != destTile.Z) {
            if (cube == CubeController.Instance.CurrentCube) {
                Camera.main.fieldOfView = Mathf.MoveTowards(Camera.main.fieldOfView, 0, 40 * Time.deltaTime);
            }
            pos = Vector3.MoveTowards(pos, new Vector3(destTile.X, destTile.VisibleY + 0.5f, destTile.Z), 6.0f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualPosition(cube, pos);

            scale = Vector3.MoveTowards(scale, Vector3.zero, 10.0f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualScale(cube, scale);

            yield return null;
        }

        StartCoroutine(SecondMove(cube, destTile.LinkedDoorTile));
    }

    private IEnumerator SecondMove(Cube cube, Tile destTile) {
        // Set white cube respawn once going into door
        if (cube.CubeType == CubeType.White) {
            // From here on, a white cube respawns at the linked door.
            CubeDeath.Instance.RespawnTile = destTile;
        }

        CubeVisualsController.Instance.SetCubeVisualPosition(cube, new Vector3(destTile.X, CubeNeighbours.Instance.GetAbsoluteSpawnHeight(destTile), destTile.Z));
        Vector3 scale = Vector3.zero;
        cube.DestTile = destTile;

        Color newColor = new Color(0.185f, 0.185f, 0.185f, 0);

        yield return new WaitForSeconds(1f);

        // Use sound depending on other sound
        AudioController.Instance.PlayOutClip(cube);

        // Growing from zero at 10 per second takes about 0.17 s, and the field of view changes
        // only during that time.
        while (scale.x != 1) {
            // Change camera FOV back
            Camera.main.fieldOfView = Mathf.MoveTowards(Camera.main.fieldOfView, CameraController.Instance.fovSetting, 40 * Time.deltaTime);
            scale = Vector3.MoveTowards(scale, Vector3.one, 10.0f * Time.deltaTime);
            CubeVisualsController.Instance.SetCubeVisualScale(cube, scale);

            yield return null;
        }

        cube.Moving = false;
        cube.PerformingSeperateAction = false;
        cube.CanMove = true;
    }
}
