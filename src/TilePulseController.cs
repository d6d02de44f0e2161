/*
 * Shakes the main camera and sends a ripple outward through a set of tiles, where each nearby tile
 * sinks, overshoots upward and settles back after a delay that grows with its distance from the
 * origin. Tile objects are looked up through the visuals controller's tile-to-GameObject map. Each
 * tile's InPulsePhase flag stops a tile from starting a second pulse while one is running.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TilePulseController : MonoBehaviour
{
    public static TilePulseController Instance { get; protected set; }
    private Dictionary<Tile, GameObject> tileMap { get { return VisualsController.Instance.tileGameObjectMap; }}

    void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("-- TilePulseController -- You cannot have two of these");
            return;
        }
        Instance = this;
    }

    // called when we need to propagate outwards.
    // deathfall is used for when the cube is falling because it's tile below it gets broken
    public void ActivateTilePulse(List<Tile> tiles, Tile originTile, Vector3 originPos, float dropHeight, bool deathFall)
    {
        // A death fall gets a fixed, mostly vertical shake, while other drops shake by dropHeight
        // / 10.
        if (deathFall)
        {
            // shake camera more
            Camera.main.transform.DOShakePosition(0.3f, new Vector3(0.1f, 2f, 0.1f), 10, 90f, false, true);
        }
        else
        {
            Camera.main.transform.DOShakePosition(0.1f, dropHeight / 10, 10, 90f, false, true);
        }

        // fire off tile pulse
        for (int i = 0; i < tiles.Count; i++)
        {
            // safety checks
            if (tileMap[tiles[i]] == null)
                continue;

            if (!tiles[i].InPulsePhase)
            {
                // Only tiles resting at their visible height and at unit x scale pulse, so tiles
                // that are mid-move or mid-scale are skipped.
                if (tiles[i].VisibleY == tileMap[tiles[i]].transform.position.y)
                {
                    if (tileMap[tiles[i]].transform.localScale.x == 1)
                    {
                        // Using the origin's own y makes this a horizontal distance only.
                        float dist = Vector3.Distance(new Vector3(tiles[i].X, originPos.y, tiles[i].Z), originPos);

                        // Tiles at three times the drop height or farther stay still, so a drop of
                        // 2 reaches only tiles closer than 6.
                        if (dist < dropHeight * 3f)
                        {
                            tiles[i].InPulsePhase = true;
                            // With drop 2 and distance 4, the delay is 0.2 s and the strength is
                            // 2/10/4 = 0.05, capped at 0.2.
                            float delay = dist / 20f;
                            float strength = Mathf.Clamp(dropHeight / 10f / dist, 0f, 0.2f);
                            StartCoroutine(MoveTile(tiles[i], strength, delay));
                        }
                    }
                }                
            }
        }
    }

    // the actual tween process
    IEnumerator MoveTile(Tile tile, float strength, float delay)
    {
        yield return new WaitForSeconds(delay);

        // safety checks
        if (tileMap[tile] != null)
        {
            float originY = tileMap[tile].transform.position.y;
            Vector3 pos = new Vector3(tileMap[tile].transform.position.x, tileMap[tile].transform.position.y - strength, tileMap[tile].transform.position.z);

            while (tileMap[tile].transform.position != pos)
            {
                tileMap[tile].transform.position = Vector3.MoveTowards(tileMap[tile].transform.position, pos, 2f * Time.deltaTime);
                yield return null;
            }

            // The tile rises to half the strength above its start, so a strength of 0.05 sinks
            // 0.05 and peaks 0.025 above.
            pos.y = pos.y + strength + (strength / 2f);

            while (tileMap[tile].transform.position != pos)
            {
                tileMap[tile].transform.position = Vector3.MoveTowards(tileMap[tile].transform.position, pos, 3f * Time.deltaTime);
                yield return null;
            }

            pos.y = originY;

            while (tileMap[tile].transform.position != pos)
            {
                tileMap[tile].transform.position = Vector3.MoveTowards(tileMap[tile].transform.position, pos, 2f * Time.deltaTime);
                yield return null;
            }
        }

        // The flag is cleared even when the object is null, so the tile can pulse again later.
        tile.InPulsePhase = false;
    }
}
