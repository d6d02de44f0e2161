/*
 * Keeps a set of zone particle systems on the current cube, and switches which coloured set plays
 * when the current cube reaches a new zone. Start finds six coloured groups by scene object name
 * and maps zone indices to them, so several zones share a group. ps always holds the group now
 * playing. SetColors hands playback over index by index, so groups are paired by position. Quality
 * changes clear cloud systems and restart the current group.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleController : MonoBehaviour
{
    Transform currentCubeTrans { get { return CubeVisualsController.Instance.cubeMap[CubeController.Instance.CurrentCube].transform; } }
    [SerializeField]
    private Transform particlesTrans;
    private CubeDeath cubeDeath { get { return CubeDeath.Instance; } }

    private ParticleSystem[] ps;

    private int currentZone;

    private Dictionary<int, ParticleSystem[]> zoneColorMap;

    private bool gameStart = true;

    void Start()
    {
        zoneColorMap = new Dictionary<int, ParticleSystem[]>();

        ParticleSystem[] whiteParticles = GameObject.Find("Part_1_White").GetComponentsInChildren<ParticleSystem>();
        ParticleSystem[] blueParticles = GameObject.Find("Part_1_Blue").GetComponentsInChildren<ParticleSystem>();
        ParticleSystem[] greenParticles = GameObject.Find("Part_1_Green").GetComponentsInChildren<ParticleSystem>();
        ParticleSystem[] pinkParticles = GameObject.Find("Part_1_Pink").GetComponentsInChildren<ParticleSystem>();
        ParticleSystem[] yellowParticles = GameObject.Find("Part_1_Yellow").GetComponentsInChildren<ParticleSystem>();
        ParticleSystem[] redParticles = GameObject.Find("Part_1_Red").GetComponentsInChildren<ParticleSystem>();

        // A zone index missing from this map throws KeyNotFoundException when SetColors looks it
        // up.
        zoneColorMap.Add(0, whiteParticles);
        zoneColorMap.Add(1, greenParticles);
        zoneColorMap.Add(2, greenParticles);
        zoneColorMap.Add(3, pinkParticles);
        zoneColorMap.Add(4, blueParticles);
        zoneColorMap.Add(5, pinkParticles);
        zoneColorMap.Add(6, pinkParticles);
        zoneColorMap.Add(7, whiteParticles);
        zoneColorMap.Add(8, yellowParticles);
        zoneColorMap.Add(9, yellowParticles);
        zoneColorMap.Add(10, greenParticles);
        zoneColorMap.Add(11, whiteParticles);
        zoneColorMap.Add(12, pinkParticles);
        zoneColorMap.Add(13, yellowParticles);
        zoneColorMap.Add(14, greenParticles);
        zoneColorMap.Add(15, whiteParticles);
        zoneColorMap.Add(16, yellowParticles);
        zoneColorMap.Add(99, redParticles);
        zoneColorMap.Add(100, redParticles);

        // Starting on white with currentZone 0 matches entry 0, so reaching zone 0 first causes no
        // switch.
        ps = whiteParticles;
    }

    void Update()
    {
        // While whiteDeath is set, the particles stay where they are instead of following the
        // cube.
        if (!cubeDeath.whiteDeath)
        {
            particlesTrans.position = currentCubeTrans.position;
        }
    }
    public void OnCubeReachedDestination(Cube cube)
    {
        // Arrivals of cubes other than the current one are ignored, as are arrivals within the
        // same zone.
        if (cube == CubeController.Instance.CurrentCube)
        {
            if (cube.ZoneIndex != currentZone)
            {
                currentZone = cube.ZoneIndex;
                SetColors();
            }
        }
    }
    private void SetColors()
    {
        // StopEmitting lets live particles fade out while the new group starts. Index i is read
        // from both groups, so the new group needs at least as many systems as the old one.
        for (int i = 0; i < ps.Length; i++)
        {
            ps[i].Stop(false, ParticleSystemStopBehavior.StopEmitting);
            zoneColorMap[currentZone][i].Play();
        }
        ps = zoneColorMap[currentZone];
    }

    public void ParticleQualityChanged(List<ParticleSystem> systems)
    {
        for(int i = 0; i < systems.Count; i++)
        {
            Transform trans = GameObject.Find("Cloud Particles").transform;
            // Only systems under the object named Cloud Particles are stopped and cleared.
            if(systems[i].transform.IsChildOf(trans))
            {
                systems[i].Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }

        // ps already refers to the current zone's group here, so this loop and SetColors both stop
        // and replay the same systems, and any of them cleared above emit again.
        for (int i = 0; i < ps.Length; i++)
        {
            ps[i].Stop(false, ParticleSystemStopBehavior.StopEmitting);
            zoneColorMap[currentZone][i].Play();
        }
        SetColors();
    }
}
