/*
 * Keeps a pool of enemy objects and allows at most one active enemy at a time. Start fills the
 * pool with ten inactive prefab instances. SpawnEnemy reuses the first inactive one, grows the
 * pool when none is free, stores it as activeEnemy and gives it a spawn tile from
 * TileDistanceController for the current cube. Enemy clears activeEnemy itself when it retires.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    public static EnemyController Instance { get; protected set; }

    [SerializeField]
    private GameObject enemyPrefab;
    public GameObject activeEnemy;

    private List<GameObject> enemyPool;

    private Level level
    {
        get { return LevelController.Instance.Level; }
    }
    private Cube currentCube
    {
        get { return CubeController.Instance.CurrentCube; }
    }
    private TileDistanceController tileDistanceController
    {
        get { return TileDistanceController.Instance; }
    }

    private void OnEnable()
    {
        // A second instance only logs an error, and the first stays as Instance.
        if (Instance != null)
        {
            Debug.LogError("-- EnemyController -- You cannot have two of these");
            return;
        }
        Instance = this;
    }

    private void Start()
    {
        enemyPool = new List<GameObject>();
        for (int i = 0; i < 10; i++)
        {
            GameObject g = Instantiate<GameObject>(enemyPrefab);
            g.SetActive(false);
            enemyPool.Add(g);
        }
    }

    void Update()
    {
    }

    public void OnInstalledObjectCollected(InstalledObject obj)
    {
    }

    private void SpawnEnemy()
    {
        if (activeEnemy != null)
            return;

        GameObject e = null;
        for (int i = 0; i < enemyPool.Count; i++)
        {
            if (!enemyPool[i].activeInHierarchy)
            {
                e = enemyPool[i];
                break;
            }
        }

        if (e == null)
        {
            e = Instantiate(enemyPrefab);
            e.SetActive(false);
            enemyPool.Add(e);
        }

        activeEnemy = e;
        e.SetActive(true);
        // SpawnTile is assigned after SetActive(true) because Enemy.StartPathing does nothing on
        // an inactive object.
        e.GetComponent<Enemy>().SpawnTile = tileDistanceController.GetEnemySpawnTile(currentCube);
    }
}
