/*
 * Makes a relic stack above the orb, and either completes it into a cage or returns it to its
 * tile. StartFollow adds the relic to the orb's shared followingRelics list, and the list position
 * sets its slot height. It also registers arrival and control-swap callbacks. On each arrival,
 * only the last relic in the list looks for a level neighbouring Cage, marks it Full, leaves the
 * list and animates into it. CompleteRelic and ReturnToCollectionPosition both unregister the
 * callbacks. Return removes this component once the relic is back on its tile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RelicController : MonoBehaviour
{
    private Cube cubeToFollow;
    private Tile parentTile;
    private InstalledObject thisRelic;
    private OrbController orbController { get { return OrbController.Instance; } }
    private Vector3 originalPosition;
    private Vector3 followPosition;
    private Transform orbTrans;
    public bool follow;
    private float speedMultiplier = 0.2f;

    void OnEnable()
    {
    }


    public void StartFollow(InstalledObject parentObj, Cube cubeToFollow)
    {
        // Picking up a zone 99 relic sends every following relic home first. The loop runs
        // backwards because each return removes its entry from the list.
        if (parentObj.ZoneIndex == 99)
        {
            if (orbController.followingRelics != null)
            {
                for (int i = orbController.followingRelics.Count - 1; i > -1; i--)
                {
                    VisualsController.Instance.installedObjectMap[orbController.followingRelics[i]].GetComponent<RelicController>().ReturnToCollectionPosition();
                }
            }
        }
        orbTrans = FindObjectOfType<OrbController>().transform;
        cubeToFollow.RegisterCubeAtDestCallback(OnCubeReachedDestination);
        CubeController.Instance.RegisterControlSwappedCallback(OnControlSwapped);
        if (orbController.followingRelics == null)
        {
            orbController.followingRelics = new List<InstalledObject>();
        }

        // Red relics go to the front and take the lowest slot. For example, [A, B] plus red R
        // becomes [R, A, B]; other colours are appended.
        if (parentObj.ObjectColor == "Red" && orbController.followingRelics.Count > 0)
        {
            List<InstalledObject> tempRelics = new List<InstalledObject>(orbController.followingRelics);
            orbController.followingRelics.Clear();
            orbController.followingRelics.Add(parentObj);

            for (int i = 0; i < tempRelics.Count; i++)
            {
                orbController.followingRelics.Add(tempRelics[i]);
            }
        }
        else
        {
            orbController.followingRelics.Add(parentObj);
        }

        thisRelic = parentObj;
        this.cubeToFollow = cubeToFollow;
        parentTile = parentObj.ParentTile;
        // Half a unit above the tile's visible height is where Return brings the relic back to.
        originalPosition = new Vector3(parentTile.X, parentTile.VisibleY + 0.5f, parentTile.Z);
        followPosition = new Vector3();
        follow = true;
    }

    void Update()
    {
        if (follow)
        {
            if (cubeToFollow.Destroyed)
            {
                follow = false;
                ReturnToCollectionPosition();
                return;
            }
            // Slot height is orb y + 3 + 1.5 × list index, so index 0 sits 3 units up and index 2
            // sits 6 units up.
            followPosition = new Vector3(orbTrans.position.x, orbTrans.position.y + 3 + orbController.followingRelics.IndexOf(thisRelic) * 1.5f, orbTrans.position.z);
            // The blend rate is orb speed / (slot y × 0.2) per second. With speed 9 and slot y 10
            // that is 4.5, about 0.075 per frame at 60 fps, so higher slots trail more slowly.
            // Calling GetOrbSpeed also advances the orb's speed easing.
            transform.position = Vector3.Lerp(transform.position, followPosition, (orbController.GetOrbSpeed() / (followPosition.y * speedMultiplier)) * Time.deltaTime);
        }
    }

    IEnumerator CompleteRelic(Transform cageTrans)
    {
        cubeToFollow.UnregisterCubeAtDestCallback(OnCubeReachedDestination);
        CubeController.Instance.UnregisterControlSwappedCallback(OnControlSwapped);

        if (thisRelic.ZoneIndex != 99 && thisRelic.ZoneIndex != 100)
        {
            // Zones 99 and 100 are not saved. Every other zone stores 1 under a key made from its
            // zone index and colour.
            Prefs.SetInt("Relic_" + thisRelic.ZoneIndex.ToString() + "_" + thisRelic.ObjectColor.ToString(), 1);
        }

        Vector3 newPos = new Vector3(cageTrans.position.x, cageTrans.position.y + 3, cageTrans.position.z);
        ZoneController.Instance.OnRelicCompleted(thisRelic.ZoneIndex);
        PersoClient.Instance.OnInstalledObjectCollected(thisRelic);
        // The cage rises to 3 units above where it started while the relic chases it. The loop
        // ends when the relic is within 0.01 of the cage and the cage is within 0.05 of that
        // height.
        while (Vector3.Distance(transform.position, cageTrans.position) > 0.01f || cageTrans.position.y < newPos.y - 0.05f)
        {
            transform.position = Vector3.Lerp(transform.position, cageTrans.position, 5 * Time.deltaTime);
            cageTrans.position = Vector3.Lerp(cageTrans.position, newPos, 10 * Time.deltaTime);
            yield return null;
        }
        transform.position = cageTrans.position;
        // Parenting keeps the relic inside the cage when the cage moves later.
        transform.SetParent(cageTrans, true);
    }

    private void OnCubeReachedDestination(Cube c, List<Tile> ts)
    {
        // Only the top relic in the stack can complete on an arrival.
        if (orbController.followingRelics.IndexOf(thisRelic) == orbController.followingRelics.Count - 1)
        {
            Tile[] neighbours = cubeToFollow.CurrTile.GetNeighbours();

            for (int i = 0; i < neighbours.Length; i++)
            {
                if (neighbours[i].InstalledObject != null && neighbours[i].InstalledObject.relicType == RelicType.Cage)
                {
                    // A cage at a different visible height ends the search, so neighbours after it
                    // are not checked.
                    if (Mathf.Abs(cubeToFollow.CurrTile.VisibleY - neighbours[i].VisibleY) > 0)
                    {
                        return;
                    }
                    // The cage is marked Full before the relic leaves the list, so no other relic
                    // completes into the same cage.
                    neighbours[i].InstalledObject.relicType = RelicType.Full;

                    orbController.followingRelics.Remove(thisRelic);
                    StartCoroutine(CompleteRelic(VisualsController.Instance.installedObjectMap[neighbours[i].InstalledObject].transform));
                    follow = false;
                    return;
                }
            }
        }
    }
    private void OnControlSwapped(bool start)
    {
        // Moves the arrival callback to the new current cube; the start flag is not read.
        cubeToFollow.UnregisterCubeAtDestCallback(OnCubeReachedDestination);

        cubeToFollow = CubeController.Instance.CurrentCube;
        cubeToFollow.RegisterCubeAtDestCallback(OnCubeReachedDestination);

    }

    public void ReturnToCollectionPosition()
    {
        cubeToFollow.UnregisterCubeAtDestCallback(OnCubeReachedDestination);
        CubeController.Instance.UnregisterControlSwappedCallback(OnControlSwapped);
        follow = false;
        orbController.followingRelics.Remove(thisRelic);
        // Puts the object back as its tile's installed object before animating it home.
        parentTile.InstalledObject = thisRelic;
        StartCoroutine(Return());
    }

    IEnumerator Return()
    {
        while (Vector3.Distance(transform.position, originalPosition) > 0.01f)
        {
            transform.position = Vector3.Lerp(transform.position, originalPosition, 10 * Time.deltaTime);
            yield return null;
        }
        // Only this component is destroyed; the relic object stays at its tile.
        Destroy(GetComponent<RelicController>());
    }
}
