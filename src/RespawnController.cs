/*
 * Registers the first enabled instance as the static Instance; a later one logs an error and
 * leaves the first in place.
 */
using UnityEngine;
using DG.Tweening;

public class RespawnController : MonoBehaviour
{
    public static RespawnController Instance { get; protected set; }
    
    void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("-- RespawnController -- You cannot have two of these");
            return;
        }
        Instance = this;
    }
}
