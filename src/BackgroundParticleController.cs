/*
 * Switches groups of background particle objects on and off for a quality level, where lower
 * values show more. After each change it passes the particle systems that are now on to the
 * ParticleController so that it can adjust to them.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundParticleController : MonoBehaviour
{
    public static BackgroundParticleController Instance { get; protected set; } // Singleton

    [SerializeField]
    private GameObject[] secondaryParticles;
    [SerializeField]
    private GameObject[] highParticles;

    private void OnEnable()
    {
        // The check against this lets the same instance be enabled again without an error.
        if (Instance != null && Instance != this) { Debug.LogError("-- BackgroundParticleController -- You cannot have two of these"); return; }
        Instance = this;
    }

    /// <summary>
    /// 0 turns on both groups, 1 turns on only the secondary group, and 2 turns both off. Any other
    /// value changes nothing. The two arrays are paired by index, so highParticles must be at least
    /// as long as secondaryParticles.
    /// </summary>
    public void SetQuality(int value)
    {
        switch (value)
        {
            case 0:
                for (int i = 0; i < secondaryParticles.Length; i++)
                {
                    secondaryParticles[i].SetActive(true);
                    highParticles[i].SetActive(true);
                    // Collects the now-active systems from both paired objects, children included.
                    List<ParticleSystem> particleChanges = new List<ParticleSystem>();
                    particleChanges.AddRange(secondaryParticles[i].GetComponentsInChildren<ParticleSystem>());
                    particleChanges.AddRange(highParticles[i].GetComponentsInChildren<ParticleSystem>());
                    // Called once for each index pair, each time with only that pair's systems.
                    FindObjectOfType<ParticleController>().ParticleQualityChanged(particleChanges);
                }
                break;
            case 1:
                for (int i = 0; i < secondaryParticles.Length; i++)
                {
                    highParticles[i].SetActive(false);
                    secondaryParticles[i].SetActive(true);
                    List<ParticleSystem> particleChanges = new List<ParticleSystem>();
                    particleChanges.AddRange(secondaryParticles[i].GetComponentsInChildren<ParticleSystem>());
                    FindObjectOfType<ParticleController>().ParticleQualityChanged(particleChanges);
                }
                break;
            case 2:
                for (int i = 0; i < secondaryParticles.Length; i++)
                {
                    secondaryParticles[i].SetActive(false);
                    highParticles[i].SetActive(false);
                    List<ParticleSystem> particleChanges = new List<ParticleSystem>();
                    // With nothing active, the controller gets an empty list.
                    FindObjectOfType<ParticleController>().ParticleQualityChanged(particleChanges);
                }
                break;
        }
    }
}
