/*
 * Keeps a single instance that runs two animations on given objects: a continuous spin, and a
 * shrink that ends by destroying the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InstalledCubeController : MonoBehaviour {

    #region Singleton
    public static InstalledCubeController Instance { get; protected set; }
    #endregion

    #region CurrentCube
    Cube currentCube
    {
        get { return CubeController.Instance.CurrentCube; }
    }
    #endregion

    private void OnEnable()
    {
        // A second instance logs an error and leaves the first as Instance.
        if(Instance != null)
        {
            Debug.LogError("-- InstalledCubeController -- You cannot have two of these");
            return;
        }
        Instance = this;
    }

    public void ScaleDown(GameObject obj)
    {
        StartCoroutine(Scale(obj));
    }

    public void StartCubeAnim(GameObject obj, int objZone)
    {
        StartCoroutine(Anim(obj, objZone));
    }
    IEnumerator Anim(GameObject obj, int objZone)
    {
        // Unity's null check turns true once obj is destroyed, ending the one-degree-per-frame
        // spin about the up axis.
        while(obj != null)
        {
            obj.transform.Rotate(Vector3.up);
            yield return null;
        }
    }

    IEnumerator Scale(GameObject obj)
    {
        // Only x is tested, so the object is destroyed as soon as x reaches zero; MoveTowards
        // lands exactly on zero, so the loop ends.
        while(obj.transform.localScale.x != 0)
        {
            obj.transform.localScale = Vector3.MoveTowards(obj.transform.localScale, Vector3.zero, 4 * Time.deltaTime);
            yield return null;
        }
        DestroyImmediate(obj);
    }
}
