/*
 * Drives one enemy that drops onto a spawn tile, follows an A* path toward a tile beside the
 * player's current cube or toward a random tile, and attacks the cube when it stands next to it at
 * the same height. Each frame, Update calls SetDestination to take the next path step after a
 * wait, then Move or MoveVertical to lerp between CurrTile and DestTile, and SetVisualPosition to
 * write the lerped point to the transform. Coroutines handle the spawn drop, elevator rides,
 * attacking the cube, falling off the level and running off the edge. The flags
 * performingSeperateAction, falling, running and findingPath block Update and the callbacks while
 * these coroutines run. Player, camera, cube-swap and tile callbacks call NewPath to rebuild the
 * route, and after three falls the enemy unregisters everything and deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    private Path_AStar path;
    private Path_TileGraph tileGraph;

    /// <summary>
    /// Counts path ends reached while not heading for the cube; NewPath sends the enemy running off
    /// the edge once this exceeds 5, and KillEnemy resets it.
    /// </summary>
    private int pathAttempts = 0;

    [SerializeField]
    private Color emissionOnColor;

    [SerializeField]
    private Color emissionOffColor;

    /// <summary>
    /// True while NewPath is building a route, so callbacks and SetDestination do not start a
    /// second one at the same time.
    /// </summary>
    private bool findingPath = false;
    /// <summary>
    /// Set by RunOffEdge; while true, Update stops taking path steps and Move kills the enemy when
    /// it reaches its destination.
    /// </summary>
    private bool running = false;
    /// <summary>
    /// Counts drops off the level; at 3 or more the enemy is retired instead of respawned.
    /// </summary>
    private int falls = 0;
    private Tile currTile;
    /// <summary>
    /// True when the current path leads to the tile beside the cube; it shortens the step wait and
    /// selects the emission colour.
    /// </summary>
    private bool pathToCube = false;
    private float speed = 6;
    private float pulseStrength;

    /// <summary>
    /// When false, OnPlayerMoved and OnDirectionChanged ignore changes, so random wandering paths
    /// are not rebuilt on every player move.
    /// </summary>
    private bool findPath = true;
    /// <summary>
    /// Set when the horizontal part of a step is done but the height still differs; Update then
    /// runs MoveVertical instead of Move.
    /// </summary>
    private bool moveVertical = false;
    /// <summary>
    /// Progress from 0 to 1 of the height lerp read by Y.
    /// </summary>
    private float yMovementPercentage = 0;
    /// <summary>
    /// Progress from 0 to 1 of the horizontal lerp read by X and Z.
    /// </summary>
    private float movementPercentage = 0;
    /// <summary>
    /// Holds the running KillCurrentCube coroutine so that only one runs; the coroutine sets it
    /// back to null when it ends.
    /// </summary>
    private IEnumerator coKillCurrentCube;
    private float errorTimer;
    /// <summary>
    /// Seconds gathered toward GetWaitTime before the next step; KillCurrentCube also uses it as a
    /// timer.
    /// </summary>
    private float wait;
    /// <summary>
    /// Direction RunOffEdge keeps running in; Vector3.zero makes it pick a new random neighbour.
    /// </summary>
    private Vector3 runningDir;
    /// <summary>
    /// True while a coroutine moves the transform itself (spawn, elevator, attack); SetDestination
    /// then does nothing and SetVisualPosition stops writing the position.
    /// </summary>
    private bool performingSeperateAction;

    /// <summary>
    /// Set when CurrTile reaches DestTile; Update then only refreshes the visual position until a
    /// new DestTile is assigned.
    /// </summary>
    private bool atDest;

    private Tile spawnTile;
    private Tile destTile;
    private bool haveCallback = false;
    /// <summary>
    /// Starts true so Update does nothing until SpawnFall lands the enemy; KillEnemy sets it again
    /// for the drop.
    /// </summary>
    private bool falling = true;

    public Path_TileGraph TileGraph
    {
        get { return tileGraph; }
        set { tileGraph = value; }
    }

    /// <summary>
    /// Read from CubeController on every access, so a cube swap is seen at once.
    /// </summary>
    private Cube currentCube
    {
        get { return CubeController.Instance.CurrentCube; }
    }

    private Tile CurrTile
    {                  // The Tile object that represents where the character currently is in our world space.
        get { return currTile; }
        set
        {                            // If I use an event/delegate like this, somewhere I need to register an observer. The observer has to `RegisterTileChangedCallback`.
            if (currTile != null)
            {          // Unregister the old Tile before overriding it.
                currTile.UnregisterTileChangedCallback(OnCurrTileChanged);
            }

            currTile = value;

            currTile.RegisterTileChangedCallback(OnCurrTileChanged);    // On every Setter call, there is a new character position. And whenever the character position is updated, we must trigger OnCurrTileChanged.
        }
    }


    // The Lerp functions taking current tile and the destination tile. Because we need the easing between two points.
    private float X
    {
        get
        {
            return Mathf.Lerp(CurrTile.X, DestTile.X, movementPercentage);
        }
    }
    private float Z
    {
        get
        {
            return Mathf.Lerp(CurrTile.Z, DestTile.Z, movementPercentage);
        }
    }
    /// <summary>
    /// Height is VisibleY + 0.5, the standing height above a tile; SpawnFall and MoveIntoElevator
    /// aim for the same offset.
    /// </summary>
    private float Y
    {
        get
        {
            return Mathf.Lerp(CurrTile.VisibleY + 0.5f, DestTile.VisibleY + 0.5f, yMovementPercentage);
        }
    }

    public Tile SpawnTile
    {
        get { return spawnTile; }
        set
        {
            // Camera and swap callbacks are registered only while spawnTile is null, which holds
            // on first spawn and again after retirement nulls it.
            if (spawnTile == null)
            {
                CameraController.Instance.RegisterCamDirectionChanged(OnDirectionChanged);
                CubeController.Instance.RegisterControlSwappedCallback(OnCubeSwapped);
            }
            spawnTile = value;
            CurrTile = value;
            // With both tiles set to the spawn tile, X and Z give the spawn position whatever
            // movementPercentage holds.
            destTile = value;

            StartPathing();
        }
    }

    private Tile DestTile
    {
        get { return destTile; }
        set
        {
            destTile = value;
            // Each new destination clears atDest so Update resumes moving.
            atDest = false;
        }
    }



    private void StartPathing()
    {
        // StartCoroutine cannot run on an inactive object, so nothing is set up until the enemy is
        // active.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // The player-moved callback is registered once per life; retirement clears haveCallback so
        // the next life registers it again.
        if (!haveCallback)
        {
            haveCallback = true;
            TileDistanceController.Instance.RegisterPlayerMovedCallback(OnPlayerMoved);
        }

        // Puts the enemy at height 100 above the spawn tile; SpawnFall then drops it to standing
        // height.
        transform.position = new Vector3(SpawnTile.X, 100, SpawnTile.Z);

        StartCoroutine(SpawnFall(new Vector3(SpawnTile.X, SpawnTile.VisibleY + 0.5f, SpawnTile.Z)));
    }

    private void Update()
    {
        // Nothing moves until a landing in SpawnFall clears falling.
        if (falling)
        {
            return;
        }

        // While running, RunOffEdge chooses destinations instead of the path.
        if (!running)
            SetDestination();

        SetVisualPosition();

        if (atDest)
            return;

        if (moveVertical)
        {
            MoveVertical();
            return;
        }

        Move();
    }

    /// <summary>
    /// Waits GetWaitTime, then takes the next path step; blocked steps, wrong-coloured elevators
    /// and exhausted paths request a new path, and nothing happens while path is null.
    /// </summary>
    private void SetDestination()
    {
        if (performingSeperateAction)
            return;

        if (wait < GetWaitTime() && !performingSeperateAction)
        {
            wait += Time.deltaTime;
            return;
        }

        if (path != null)
        {
            Tile tempDest = path.GetNextTile();

            if (tempDest != null)
            {
                // A fresh path can start on the tile the enemy stands on, so that step is skipped.
                if (tempDest == CurrTile)
                {
                    tempDest = path.GetNextTile();

                    if (tempDest == null)
                    {
                        if (!findingPath)
                        {
                            path = null;
                            NewPath();
                        }
                        return;
                    }
                }

                // An occupied step means the path is stale; it is rebuilt and the wait starts
                // over.
                if (tempDest.InstalledCubes.Count > 0 || tempDest.InstalledObject != null)
                {
                    path = null;
                    NewPath();
                    wait = 0;
                    return;
                }
                else
                {
                    // An elevator one level up is entered only when its colour is orange, null or
                    // red; MoveIntoElevator then handles the ride.
                    if (tempDest.VisibleType == TileType.Elevator && tempDest.VisibleY == CurrTile.VisibleY + 1)
                    {
                        if (tempDest.TileColor == CubeType.Orange || tempDest.TileColor == CubeType.Null || tempDest.TileColor == CubeType.Red)
                        {
                            performingSeperateAction = true;
                            AudioController.Instance.OnEnemyElevator(GetComponent<AudioSource>());
                            wait = 0;
                            DestTile = tempDest;
                            StartCoroutine(MoveIntoElevator(tempDest));
                            return;
                        }
                        else
                        {
                            if (!findingPath)
                            {
                                path = null;
                                NewPath();
                            }

                            wait = 0;
                            return;
                        }
                    }

                    AudioController.Instance.OnEnemyMove(GetComponent<AudioSource>());
                    wait = 0;
                    DestTile = tempDest;
                }
            }
            else
            {
                // The path has run out; when the enemy was not chasing the cube, this counts
                // toward the pathAttempts limit.
                if (!pathToCube)
                    pathAttempts++;

                if (!findingPath)
                {
                    path = null;
                    NewPath();
                }
            }
        }
    }

    // Visually moves our game object.
    private void SetVisualPosition()
    {
        // While a coroutine moves the transform, the lerped position would overwrite it.
        if (!performingSeperateAction)
            transform.position = new Vector3(X, Y, Z);
    }

    /// <summary>
    /// Adds speed times deltaTime over the horizontal step length; at speed 6 and deltaTime 0.0167,
    /// a 1-unit step gains about 0.1 per frame and ends in ten frames. When CurrTile equals
    /// DestTile the length is 0, the gain is infinite and the step ends at once.
    /// </summary>
    private void Move()
    {
        speed = 6;

        float dist = Vector3.Distance(new Vector3(CurrTile.X, 0, CurrTile.Z), new Vector3(DestTile.X, 0, DestTile.Z));

        float moveThisFrame = speed * Time.deltaTime;
        float percentageIncrease = moveThisFrame / dist;

        movementPercentage += percentageIncrease;

        // While a coroutine owns the movement, as after MoveIntoElevator sets DestTile, the step
        // ends at once so CurrTile catches up.
        if (performingSeperateAction)
            movementPercentage = 1;

        if (movementPercentage >= 1)
        {
            // Same height or a step up ends the move directly, and Y switches to the new tile's
            // height; a step down to a non-floor tile goes through MoveVertical.
            if (CurrTile.VisibleY == DestTile.VisibleY)
            {
                CurrTile = DestTile;
                movementPercentage = 0;
            }
            else if (DestTile.VisibleType == TileType.Floor || DestTile.VisibleY > CurrTile.VisibleY)
            {
                CurrTile = DestTile;
                movementPercentage = 0;
            }
            else
            {
                moveVertical = true;
            }
        }

        if (CurrTile == DestTile)
        {
            atDest = true;
            // Running ends in a fall when the tile is floor, hidden or above the enemy; otherwise
            // RunOffEdge picks the next tile in the same direction.
            if (running)
            {
                if (CurrTile.VisibleType == TileType.Floor || CurrTile.VisibleType == TileType.Hidden || CurrTile.VisibleY > transform.position.y)
                {
                    StartCoroutine(KillEnemy(CurrTile, false));
                }
                else
                {
                    StartCoroutine(RunOffEdge());
                }
                wait = 0;
                return;
            }
            else if (Vector2.Distance(new Vector2(currentCube.CurrTile.X, currentCube.CurrTile.Z), new Vector2(CurrTile.X, CurrTile.Z)) < 1.1f && currentCube.CurrTile.VisibleY == CurrTile.VisibleY && currentCube.CubeType != CubeType.Null)
            {
                performingSeperateAction = true;
                if (coKillCurrentCube == null)
                {
                    coKillCurrentCube = KillCurrentCube(currentCube);
                    StartCoroutine(coKillCurrentCube);
                }
            }
        }
    }

    /// <summary>
    /// The distance is measured from the live transform height, which the lerp also changes, so it
    /// shrinks each frame and the per-frame gain grows until the drop ends.
    /// </summary>
    private void MoveVertical()
    {
        speed = 9;

        float dist = Mathf.Abs(transform.position.y - DestTile.VisibleY - 0.5f);

        float moveThisFrame = speed * Time.deltaTime;
        float percentageIncrease = moveThisFrame / dist;

        yMovementPercentage += percentageIncrease;

        if (yMovementPercentage >= 1)
        {
            CurrTile = DestTile;
            yMovementPercentage = 0;
            movementPercentage = 0;
            speed = 6;
            moveVertical = false;
            // Landing lets player and camera changes rebuild the path again.
            findPath = true;
        }
    }

    private List<Tile> FindNeighbourTiles(int fallingHeight)
    {
        // Scans a square of side 11 plus twice the floored height, centred on the enemy; at height
        // 2 the side is 15, covering x-7 to x+7 and z-7 to z+7.
        int neighbourLength = 11 + (Mathf.FloorToInt(transform.position.y) * 2);

        List<Tile> neighbourTiles = new List<Tile>();

        int xMin = (int)(transform.position.x) - neighbourLength / 2;
        int zMin = (int)(transform.position.z) - neighbourLength / 2;

        for (int x = (int)(transform.position.x) - neighbourLength / 2; x < xMin + neighbourLength; x++)
        {
            for (int z = (int)(transform.position.z) - neighbourLength / 2; z < zMin + neighbourLength; z++)
            {
                if (LevelController.Instance.Level.GetTileAt(x, z) != null && LevelController.Instance.Level.GetTileAt(x, z) != null && VisualsController.Instance.tileGameObjectMap[LevelController.Instance.Level.GetTileAt(x, z)] != null)
                    neighbourTiles.Add(LevelController.Instance.Level.GetTileAt(x, z));
            }
        }

        return neighbourTiles;
    }

    /// <summary>
    /// After a spawn sound and a 3 second pause, drops the enemy and speeds up by 0.5 each frame. A
    /// floor or hidden spawn tile makes it fall through, counting a fall; otherwise it lands and
    /// builds its first path.
    /// </summary>
    private IEnumerator SpawnFall(Vector3 finalTilePos)
    {
        performingSeperateAction = true;
        findPath = false;

        float fallSpeed = 15;

        AudioController.Instance.OnEnemySpawn(GetComponent<AudioSource>());

        yield return new WaitForSeconds(3);

        // MoveTowards returns the target exactly once it is within reach, so this equality loop
        // ends.
        while (transform.position != finalTilePos)
        {
            fallSpeed += 0.5f;
            transform.position = Vector3.MoveTowards(transform.position, finalTilePos, fallSpeed * Time.deltaTime);
            yield return null;
        }

        if (SpawnTile.VisibleType == TileType.Floor || SpawnTile.VisibleType == TileType.Hidden)
        {
            AudioController.Instance.OnEnemySpawn(GetComponent<AudioSource>());
            Vector3 pos = new Vector3(finalTilePos.x, -80, finalTilePos.z);
            while (transform.position != pos)
            {
                transform.position = Vector3.MoveTowards(transform.position, pos, fallSpeed * Time.deltaTime);
                yield return null;
            }
            falls++;
            // Retirement: every callback is removed and the active slot freed; otherwise assigning
            // SpawnTile restarts the whole spawn.
            if (falls >= 3)
            {
                TileDistanceController.Instance.UnregisterPlayerMovedCallback(OnPlayerMoved);
                haveCallback = false;
                if (CurrTile != null)
                    CurrTile.UnregisterTileChangedCallback(OnCurrTileChanged);

                CameraController.Instance.UnregisterCamDirectionChanged(OnDirectionChanged);
                CubeController.Instance.UnregisterControlSwappedCallback(OnCubeSwapped);
                // Clearing spawnTile makes the next SpawnTile assignment register the camera and
                // swap callbacks again.
                spawnTile = null;

                falls = 0;
                EnemyController.Instance.activeEnemy = null;
                gameObject.SetActive(false);
            }
            else
            {
                SpawnTile = TileDistanceController.Instance.GetEnemySpawnTile(currentCube);
            }
        }
        else
        {
            // Landed on a usable tile; the enemy first tries to reach the cube and falls back to
            // random tiles.
            running = false;
            falling = false;
            AudioController.Instance.OnEnemyLand(GetComponent<AudioSource>());

            Path_AStar p;
            if (currentCube.CubeType != CubeType.Null)
            {
                TileGraph = null;
                p = new Path_AStar(GetComponent<Enemy>(), LevelController.Instance.Level, spawnTile, GetTileAdjacentToCurrent());
                if (p.path != null)
                {
                    pathToCube = true;
                }
                else
                {
                    pathToCube = false;
                }
            }
            else
            {
                p = null;
                pathToCube = false;
            }
            SetEmission();

            int infiniteCheck = 0;

            if (p == null || p.path == null)
            {
                TileGraph = null;
                p = new Path_AStar(GetComponent<Enemy>(), LevelController.Instance.Level, spawnTile, GetRandomDestTile());

                // Tries a new random target once per frame; after 20 failures the enemy runs off
                // the edge, and the loop exits with infiniteCheck at 21, which skips the setup
                // below.
                while (p.path == null)
                {
                    infiniteCheck++;
                    if (infiniteCheck > 20)
                    {
                        Debug.Log("Can't find path");
                        runningDir = Vector3.zero;
                        performingSeperateAction = false;
                        StartCoroutine(RunOffEdge());
                        break;
                    }
                    p = new Path_AStar(GetComponent<Enemy>(), LevelController.Instance.Level, spawnTile, GetRandomDestTile());
                    yield return null;
                }
                pathToCube = false;
                SetEmission();
            }

            if (infiniteCheck < 21)
            {
                path = p;
                atDest = false;
                performingSeperateAction = false;
                falling = false;
                wait = 0;
                // The wait was just reset to 0, so this call only starts the delay before the
                // first step.
                SetDestination();
                findingPath = false;
                // Only a path to the cube follows player and camera changes.
                if (pathToCube)
                    findPath = true;
                else
                    findPath = false;
            }

        }
    }

    private Tile GetRandomDestTile()
    {
        List<Tile> tiles = TileDistanceController.Instance.GetAllTiles();

        // Draws tiles at random until one holds no cube and no installed object.
        Tile t = tiles[Random.Range(0, tiles.Count)];

        while (t.InstalledCubes.Count > 0 || t.InstalledObject != null)
            t = tiles[Random.Range(0, tiles.Count)];

        return t;
    }

    private float GetWaitTime()
    {
        // Called every frame while waiting, so for random paths the threshold is drawn again each
        // time between 0.5 and 0.8 seconds.
        if (pathToCube)
            return 0.3f;
        else
            return Random.Range(0.5f, 0.8f);
    }

    public void OnPlayerMoved()
    {
        if (!findPath || running || falling)
            return;

        if (!findingPath)
            NewPath();
    }

    /// <summary>
    /// A swap changes which cube is chased, so the old path is dropped even when findPath is false.
    /// </summary>
    private void OnCubeSwapped(bool cb)
    {
        if (running || falling)
            return;

        if (!findingPath)
        {
            path = null;
            NewPath();
        }
    }

    private void OnDirectionChanged(List<Cube> cubes, Direction dir)
    {
        if (!findPath || running || falling)
            return;

        if (!findingPath)
            NewPath();
    }

    /// <summary>
    /// Called through the callback registered on CurrTile; the path is dropped because the tile
    /// under the enemy changed.
    /// </summary>
    private void OnCurrTileChanged(Tile t)
    {
        if (falling)
        {
            return;
        }

        path = null;

        // A tile that became floor or hidden drops the enemy after a 0.3 second delay.
        if (t.VisibleType == TileType.Floor || t.VisibleType == TileType.Hidden)
        {
            findPath = false;
            StartCoroutine(KillEnemy(t, true));
        }
        else
        {
            // The tile's height no longer matches the enemy's standing height, so it moves
            // vertically before following paths again.
            if (t.VisibleY != transform.position.y - 0.5f)
            {
                findPath = false;
                moveVertical = true;
            }

            if (!findingPath)
                NewPath();
        }
    }

    /// <summary>
    /// Plans from DestTile, the tile the current step ends on, first toward the tile beside the
    /// cube and then toward up to 20 random tiles in the same frame; after more than 5 failed
    /// attempts, or 20 failed targets, it runs off the edge.
    /// </summary>
    private void NewPath()
    {
        findingPath = true;
        if (pathAttempts > 5)
        {
            pathAttempts = 0;
            runningDir = Vector3.zero;
            StartCoroutine(RunOffEdge());
        }
        else
        {
            if (!running)
            {
                TileGraph = null;
                Path_AStar p;

                if (currentCube.CubeType != CubeType.Null)
                {
                    p = new Path_AStar(GetComponent<Enemy>(), LevelController.Instance.Level, DestTile, GetTileAdjacentToCurrent());
                    if (p.path != null)
                    {
                        pathToCube = true;
                    }
                    else
                    {
                        pathToCube = false;
                    }
                }
                else
                {
                    pathToCube = false;
                    p = null;
                }
                SetEmission();

                if (p == null || p.path == null)
                {
                    TileGraph = null;
                    p = new Path_AStar(GetComponent<Enemy>(), LevelController.Instance.Level, DestTile, GetRandomDestTile());
                    int infiniteCheck = 0;

                    while (p.path == null)
                    {
                        infiniteCheck++;
                        if (infiniteCheck > 20)
                        {
                            Debug.Log("Can't find path");
                            StartCoroutine(RunOffEdge());
                            findingPath = false;
                            return;
                        }
                        p = new Path_AStar(GetComponent<Enemy>(), LevelController.Instance.Level, DestTile, GetRandomDestTile());
                    }
                    pathToCube = false;
                    SetEmission();
                }

                path = p;
                atDest = false;
                // Starts the step wait on the new path, or takes the first step if the wait is
                // already done.
                SetDestination();
                findingPath = false;
            }
        }
    }

    /// <summary>
    /// Sets falling so Update and callbacks stop, optionally waits 0.3 seconds, waits for any
    /// coroutine that owns the transform, then drops to -80 with rising speed and retires or
    /// respawns like SpawnFall.
    /// </summary>
    private IEnumerator KillEnemy(Tile t, bool wait)
    {
        pathAttempts = 0;
        falling = true;

        if (wait)
        {
            yield return new WaitForSeconds(0.3f);
        }

        falls++;
        while (performingSeperateAction)
        {
            yield return null;
        }

        float fallSpeed = 15;
        Vector3 pos = new Vector3(t.X, -80, t.Z);

        while (transform.position != pos)
        {
            fallSpeed += 0.5f;
            transform.position = Vector3.MoveTowards(transform.position, pos, fallSpeed * Time.deltaTime);
            yield return null;
        }

        if (falls >= 3)
        {
            TileDistanceController.Instance.UnregisterPlayerMovedCallback(OnPlayerMoved);
            haveCallback = false;
            if (CurrTile != null)
                CurrTile.UnregisterTileChangedCallback(OnCurrTileChanged);

            CameraController.Instance.UnregisterCamDirectionChanged(OnDirectionChanged);
            CubeController.Instance.UnregisterControlSwappedCallback(OnCubeSwapped);
            spawnTile = null;

            falls = 0;
            EnemyController.Instance.activeEnemy = null;
            gameObject.SetActive(false);
        }
        else
        {
            SpawnTile = TileDistanceController.Instance.GetEnemySpawnTile(currentCube);
        }
    }

    /// <summary>
    /// Slides onto the elevator while shrinking toward zero scale, then rises toward its standing
    /// height while growing back; the rise ends when the scale is 1 again. Afterwards it attacks
    /// the cube if it is adjacent; otherwise it hands control back to Update.
    /// </summary>
    private IEnumerator MoveIntoElevator(Tile t)
    {
        performingSeperateAction = true;

        while (transform.position.x != t.X || transform.position.z != t.Z)
        {
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(t.X, transform.position.y, t.Z), 10 * Time.deltaTime);
            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, 10 * Time.deltaTime);
            yield return null;
        }
        // Setting DestTile lets Move end the step next frame, because performingSeperateAction
        // forces movementPercentage to 1.
        DestTile = t;

        while (transform.localScale.x != 1)
        {
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(t.X, t.VisibleY + 0.5f, t.Z), 10 * Time.deltaTime);
            transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one, 10 * Time.deltaTime);
            yield return null;
        }

        if (Vector2.Distance(new Vector2(currentCube.CurrTile.X, currentCube.CurrTile.Z), new Vector2(CurrTile.X, CurrTile.Z)) < 1.1f && currentCube.CurrTile.VisibleY == CurrTile.VisibleY && currentCube.CubeType != CubeType.Null)
        {
            if (coKillCurrentCube == null)
            {
                coKillCurrentCube = KillCurrentCube(currentCube);
                StartCoroutine(coKillCurrentCube);
            }
        }
        else
        {
            performingSeperateAction = false;
        }
    }

    private void SetEmission()
    {
        // Renderer.material gives this renderer its own material, so the colour change affects
        // only this enemy.
        Material mat = GetComponent<Renderer>().material;
        mat.EnableKeyword("_EMISSION");

        if (pathToCube)
            mat.SetColor("_EmissionColor", emissionOnColor);
        else
            mat.SetColor("_EmissionColor", emissionOffColor);
    }

    /// <summary>
    /// Returns the cube's neighbour at the cube's height that is nearest to the enemy. If no
    /// neighbour has that height, the first neighbour is returned.
    /// </summary>
    private Tile GetTileAdjacentToCurrent()
    {
        Tile t = null;
        Tile[] all = currentCube.CurrTile.GetNeighbours();
        t = all[0];
        if (all[0].VisibleY != currentCube.CurrTile.VisibleY)
        {
            for (int i = 1; i < all.Length; i++)
            {
                if (all[i].VisibleY == currentCube.CurrTile.VisibleY)
                {
                    t = all[i];
                    break;
                }
            }
        }

        for (int i = 1; i < all.Length; i++)
        {
            // All candidates are compared at y 0 from the same position, so the height term is
            // equal and only horizontal distance decides.
            if (Vector3.Distance(transform.position, new Vector3(all[i].X, 0, all[i].Z)) < Vector3.Distance(transform.position, new Vector3(t.X, 0, t.Z)) && all[i].VisibleY == currentCube.CurrTile.VisibleY)
                t = all[i];
        }

        return t;
    }

    /// <summary>
    /// Waits out the step delay unless a coroutine owns the transform, then picks the next tile in
    /// runningDir, or a random neighbour when no direction is set. Each refusal restarts the
    /// coroutine with a new direction.
    /// </summary>
    private IEnumerator RunOffEdge()
    {
        running = true;
        while (wait < GetWaitTime() && !performingSeperateAction)
        {
            wait += Time.deltaTime;
            yield return null;
        }

        Tile t = null;

        if (runningDir == Vector3.zero)
        {
            Tile[] tiles = CurrTile.GetNeighbours();
            t = tiles[Random.Range(0, tiles.Length)];
            runningDir = new Vector3(t.X, transform.position.y, t.Z) - transform.position;

            // A blocked tile restarts the coroutine with a new random direction a frame later, and t
            // is cleared so this run does nothing more.
            if (t.InstalledCubes.Count > 0 || t.InstalledObject != null)
            {
                t = null;
                runningDir = Vector3.zero;
                yield return null;
                StartCoroutine(RunOffEdge());
            }
        }
        else
        {
            // Steps one runningDir offset from the current position; the int casts truncate toward
            // zero.
            t = LevelController.Instance.Level.GetTileAt((int)transform.position.x + (int)runningDir.x, (int)transform.position.z + (int)runningDir.z);

            // Past the level's edge there is no tile, so the enemy falls from the one it stands on.
            if (t == null)
                StartCoroutine(KillEnemy(CurrTile, false));
            else if (t.InstalledCubes.Count > 0 || t.InstalledObject != null)
            {
                t = null;
                runningDir = Vector3.zero;
                StartCoroutine(RunOffEdge());
            }
        }


        if (t != null)
        {
            // The same elevator colour rule as SetDestination; other colours make it choose
            // another direction a frame later.
            if (t.VisibleType == TileType.Elevator && t.VisibleY == CurrTile.VisibleY + 1)
            {
                if (t.TileColor == CubeType.Orange || t.TileColor == CubeType.Null || t.TileColor == CubeType.Red)
                {
                    AudioController.Instance.OnEnemyElevator(GetComponent<AudioSource>());
                    StartCoroutine(MoveIntoElevator(t));
                }
                else
                {
                    t = null;
                    runningDir = Vector3.zero;
                    yield return null;
                    StartCoroutine(RunOffEdge());
                }
            }
            else if (t.VisibleType == TileType.Teleport)
            {
                // Teleport tiles are never run onto, so another direction is drawn a frame later.
                t = null;
                runningDir = Vector3.zero;
                yield return null;
                StartCoroutine(RunOffEdge());
            }
            else
            {
                AudioController.Instance.OnEnemyMove(GetComponent<AudioSource>());
                wait = 0;
                // Arriving at this tile while running makes Move either kill the enemy or call
                // RunOffEdge again, continuing the run.
                DestTile = t;
            }
        }
    }

    /// <summary>
    /// After 0.3 seconds it checks again, against the cube's destination tile, whether the cube is
    /// still beside it at the same height; if so, it reports the kill, slides onto the cube's tile
    /// and runs off the edge.
    /// </summary>
    private IEnumerator KillCurrentCube(Cube c)
    {
        wait = 0;
        while (wait < 0.3f)
        {
            wait += Time.deltaTime;
            yield return null;
        }

        if (Vector2.Distance(new Vector2(currentCube.DestTile.X, currentCube.DestTile.Z), new Vector2(CurrTile.X, CurrTile.Z)) < 1.1f && currentCube.CurrTile.VisibleY == CurrTile.VisibleY && currentCube.CubeType != CubeType.Null)
        {
            wait = 0;
            DestTile = currentCube.CurrTile;
            CubeDeath.Instance.EnemyKilledCube(currentCube);
            while (transform.position.x != DestTile.X || transform.position.z != DestTile.Z)
            {
                transform.position = Vector3.MoveTowards(transform.position, new Vector3(c.CurrTile.X, transform.position.y, c.CurrTile.Z), 10 * Time.deltaTime);
                yield return null;
            }

            performingSeperateAction = false;
            // Set to 4 so the coming fall raises it to 5 in KillEnemy, past the limit of 3, and
            // the enemy is retired instead of respawned.
            falls = 4;

            StartCoroutine(RunOffEdge());
        }

        performingSeperateAction = false;
        // Cleared on both outcomes so a later attack can start a new coroutine.
        coKillCurrentCube = null;
    }
}
