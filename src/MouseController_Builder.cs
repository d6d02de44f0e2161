/*
 * Turns mouse input into building actions on level tiles, plus camera pan and zoom. Each frame it
 * first restores the tiles it previewed last frame, then collects the tiles in the rectangle from
 * the drag start to the mouse. Dragging off limits that to one tile. It saves each collected
 * tile's type and height, shows it as Empty and spawns a pooled cursor over it. Releasing the left
 * button calls DoBuild on the tiles under those cursors. The tiles and cursors lists carry the
 * preview between frames, and every frame must both restore and rebuild it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MouseController_Builder : MonoBehaviour {

    /// <summary>
    /// True from left-button press until release; while true, hovering over UI does not cancel the
    /// preview and the drag start stays fixed.
    /// </summary>
    bool dragging;

    GameObject cameraParent;

    [SerializeField]
    GameObject[] cursorPrefabs;
    [SerializeField]    
    Dropdown typeDropdown;

    [SerializeField]
    Text countText;
    [SerializeField]
    Text coordText;
    [SerializeField]
    Text zoneText;

    Vector3 lastFramePosition;

    public GameObject cursor;
    
    RaycastHit hit;
    Ray ray;

    /// <summary>
    /// When false, both the preview and the build cover only one tile; changed through SetDrag.
    /// </summary>
    bool canDrag = true;

    Vector3 dragStartPosition;

    List<GameObject> cursors;

    /// <summary>
    /// Tiles previewed last frame; their TempType and TempHeight hold the values to put back before
    /// the next preview.
    /// </summary>
    List<Tile> tiles;
    int startX, startZ, endX, endZ;

    public float fastSpeedMultiplier = 2f;
    public float keyScrollSpeed = 2f;

    public static MouseController_Builder Instance { get; protected set; }

    /// <summary>
    /// CheckZoom changes orthographicSize in steps of zoomSpeed, using zoomMax as the smallest size
    /// and zoomMin as the largest.
    /// </summary>
    int zoomSpeed = 1;
    int zoomMax = 5;
    int zoomMin = 80;
    
    void OnEnable ()
    {
        // A second instance only logs an error, and Instance keeps pointing at the first one.
        if (Instance != null)
        {
            Debug.LogError("-- MouseController_Builder -- You cannot have two of these");
        }
        else
            Instance = this;
    }

    void Start()
    {
        cursors = new List<GameObject>();
        tiles = new List<Tile>();
        cameraParent = GameObject.Find("Camera Parent");
    }

	// Update is called once per frame
	void Update () {

        // Over UI with no drag active, it restores the previewed tiles and despawns the cursors so
        // no preview lingers under panels, then skips all input handling.
        if (EventSystem.current.IsPointerOverGameObject() && !dragging)
        {
            for (int j = 0; j < tiles.Count; j++)
            {
                tiles[j].ChangeTileTypeOrHeight(tiles[j].TempType, tiles[j].TempHeight);
            }
            tiles.Clear();
            for (int j = 0; j < cursors.Count; j++)
            {
                ObjectPool.Despawn(cursors[j]);
            }
            cursors.Clear();
            return;
        }

        // Until a press, the start follows the mouse, so the rectangle is just the tile under it.
        // For example, a world point of (3.4, y, 7.6) gives start and end (3, 8), which is one
        // tile.
        if (!dragging)
        {
            dragStartPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            startX = Mathf.RoundToInt(dragStartPosition.x);
            startZ = Mathf.RoundToInt(dragStartPosition.z);
        }

        CheckZoom();

        // Runs before CursorPreview, so a release builds from the cursors spawned last frame.
        CheckMouseButtonDown();

        CheckMouseScroll();

        CursorPreview();
	}

    void CheckMouseButtonDown()
    {
        if (EventSystem.current.IsPointerOverGameObject() && !dragging)
        {
            return;            
        }

        if (Input.GetMouseButtonDown(0))
        {            
            dragging = true;

            // Hides the mesh of the cursor template object.
            cursor.GetComponent<MeshRenderer>().enabled = false;
            
            dragStartPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            startX = Mathf.RoundToInt(dragStartPosition.x);
            startZ = Mathf.RoundToInt(dragStartPosition.z);
        }
        if (Input.GetMouseButtonUp(0))
        {
            BuildModeController_Builder bc = FindObjectOfType<BuildModeController_Builder>();
            if (dragging)
            {
                dragging = false;

                // With dragging off, only the tile at the press point is built.
                if (!canDrag)
                {
                    Tile t = LevelController.Instance.Level.GetTileAt(Mathf.RoundToInt(dragStartPosition.x), Mathf.RoundToInt(dragStartPosition.z));
                    if (t != null)
                    {
                        bc.DoBuild(t);
                    }
                }
                else
                {                    
                    // With dragging on, each cursor's rounded x and z pick the tile for one
                    // DoBuild call.
                    for (int i = 0; i < cursors.Count; i++)
                    {
                        Tile t = LevelController.Instance.Level.GetTileAt(Mathf.RoundToInt(cursors[i].transform.position.x), Mathf.RoundToInt(cursors[i].transform.position.z));
					if (t != null) {						
						bc.DoBuild (t);
					}
                    }
                }                
            }
        }
    }

    void CursorPreview()
    {
        // Restores last frame's tiles before this frame's set replaces the list.
        for (int i = 0; i < tiles.Count; i++)
        {
            if (tiles[i] != null)
            {
                tiles[i].ChangeTileTypeOrHeight(tiles[i].TempType, tiles[i].TempHeight);
            }
        }
        tiles.Clear();

        tiles = GetTilesUnderCursor();        

        countText.text = "Count: " + tiles.Count;

        // With no tile under the mouse, the coordinate and zone labels keep their previous values.
        if (tiles.Count > 0 && tiles[0] != null)
        {
            coordText.text = "X= " + tiles[0].X + "\nY= " + tiles[0].VisibleY + "\nZ= " + tiles[0].Z;
            zoneText.text = "Zone= " + tiles[0].ZoneIndex;
        }



        for (int i = 0; i < tiles.Count; i++)
        {
            // The visible values are saved before the tile becomes Empty; the next restore reads
            // them back.
            tiles[i].TempType = tiles[i].VisibleType;
            tiles[i].TempHeight = tiles[i].VisibleY;
            tiles[i].ChangeTileTypeOrHeight(TileType.Empty, tiles[i].TempHeight);

        }

        for (int i = 0; i < cursors.Count; i++)
        {
            ObjectPool.Despawn(cursors[i]);
        }
        cursors.Clear();
        
        for (int i = 0; i < tiles.Count; i++)
        {
            // Cursors sit at height 0 and are parented to this object while keeping their world
            // position.
            GameObject go = ObjectPool.Spawn(cursor, new Vector3(tiles[i].X, 0f, tiles[i].Z), Quaternion.identity);
            go.transform.SetParent(transform, true);
            cursors.Add(go);
            go.GetComponent<MeshRenderer>().enabled = true;
        }
    }

    List<Tile> GetTilesUnderCursor()
    {

        List<Tile> newTiles = new List<Tile>();
        
        // The start is read again from dragStartPosition, which undoes the previous frame's swap.
        startX = Mathf.RoundToInt(dragStartPosition.x);
        startZ = Mathf.RoundToInt(dragStartPosition.z);

        endX = Mathf.RoundToInt(Camera.main.ScreenToWorldPoint(Input.mousePosition).x);
        // The swaps make both loops run upward. For example, a start x of 5 with the mouse at 2
        // loops x from 2 to 5, and with z from 1 to 3 that is 12 tiles.
        if (endX < startX)
        {
            int tmp = startX;
            startX = endX;
            endX = tmp;
        }

        endZ = Mathf.RoundToInt(Camera.main.ScreenToWorldPoint(Input.mousePosition).z);
        if (endZ < startZ)
        {
            int tmp = startZ;
            startZ = endZ;
            endZ = tmp;
        }

        for (int x = startX; x <= endX; x++)
        {
            for (int z = startZ; z <= endZ; z++)
            {
                Tile t = LevelController.Instance.Level.GetTileAt(x, z);
                if (t != null)
                {
                    newTiles.Add(t);
                    if (newTiles.Count > 0)
                    {
                        // Without dragging, the first tile found is returned alone.
                        if (!canDrag)
                        {
                            return newTiles;
                        }
                    }
                }
            }
        }
        return newTiles;
    }

    void CheckMouseScroll()
    {
        if (Input.GetMouseButton(1))
        {
            // Right-drag pans by the world offset since last frame, and MoveTowards caps each step
            // at 5 units.
            Vector3 scrollDiff = lastFramePosition - Camera.main.ScreenToWorldPoint(Input.mousePosition);
            cameraParent.transform.position = Vector3.MoveTowards(cameraParent.transform.position, cameraParent.transform.position + scrollDiff, 5f);
        }
        
        // Updated every frame, even with no button held, so the first frame of a pan does not
        // jump.
        lastFramePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    void CheckKeyboardScroll()
    {
        float horInput = Input.GetAxis("Horizontal");
        float vertInput = Input.GetAxis("Vertical");

        // Move the camera on it's XZ plane
        if (Input.GetKey(KeyCode.LeftShift))
        {
            cameraParent.transform.Translate(horInput * fastSpeedMultiplier * keyScrollSpeed, 0, vertInput * fastSpeedMultiplier * keyScrollSpeed);
        }
        else
        {
            cameraParent.transform.Translate(horInput * keyScrollSpeed, 0, vertInput * keyScrollSpeed);
        }

        
    }

    void CheckZoom()
    {
        if (Input.GetAxis("Mouse ScrollWheel") > 0f && Camera.main.orthographicSize > zoomMax) // forward
        {
            Camera.main.orthographicSize -= zoomSpeed;
        }
        if (Input.GetAxis("Mouse ScrollWheel") < 0f && Camera.main.orthographicSize < zoomMin) // backwards
        {
            Camera.main.orthographicSize += zoomSpeed;
        }
    }

    public void SetCursor()
    {
        cursor.SetActive(false);
        // The dropdown index must be within cursorPrefabs.
        cursor = cursorPrefabs[typeDropdown.value];
        cursor.SetActive(true);
    }

    public void SetCursorForObjects(GameObject obj)
    {
        cursor.SetActive(false);
        // Any given object becomes the template that CursorPreview spawns.
        cursor = obj;
        cursor.SetActive(true);        
    }

    public void SetDrag(bool canDrag)
    {
        this.canDrag = canDrag;
    }
}
