/*
 * Runs a scripted, step-by-step tutorial across zones 0 to 8. StartTutorial loads the prompt texts
 * from an XML resource, subscribes to game events and picks a starting step and waypoint for the
 * saved zone. Event callbacks and per-frame key polling then move it forward. Each routed event
 * goes, by a cube's zone index, to one ZoneN method. That method compares the shared
 * tutorialIndex, and sometimes cube position, tile type or cube colour, to decide whether to
 * advance, show a prompt, move the waypoint marker or lock movement. ShowText and the ClosePrompt
 * coroutine open and close a prompt bar that Update eases toward its target scale, and Timer shows
 * a hint after 20 seconds unless it is cancelled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;


public class Introduction : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to be enabled. A later instance logs an error and leaves this
    /// pointing at the first one.
    /// </summary>
    public static Introduction Instance { get; protected set; }

    /// <summary>
    /// Step number within the current zone's script, and the index into that zone's text list. It
    /// is shared across zones, so the value one zone ends on is the entry condition of the next.
    /// For example, Zone2 ends at step 2 with the marker at (202, 0.5, 122), and Zone3 waits for
    /// step 2 at that spot.
    /// </summary>
    int tutorialIndex;
    /// <summary>
    /// Maps a stage element name such as "Stage_0" to its prompt strings in document order, so a
    /// step number picks a string by position.
    /// </summary>
    Dictionary<string, List<string>> tutorialTextMap;
    /// <summary>
    /// Only set on StartTutorial's zone 0–8 path. While false, Update returns before polling keys
    /// or animating the bar.
    /// </summary>
    bool inTutorial;
    /// <summary>
    /// One marker is moved from goal to goal. Zone 5 also uses it as the template for its three
    /// clones.
    /// </summary>
    [SerializeField] GameObject waypointMarker;

    /// <summary>
    /// Re-read from CubeController on every access, so it follows whichever cube is currently
    /// selected rather than the cube passed to a handler.
    /// </summary>
    private Cube currentCube => CubeController.Instance.CurrentCube;

    [SerializeField] RectTransform bar;
    /// <summary>
    /// Index 0 collapses the bar's x scale to zero (hidden) and index 1 is full size (shown);
    /// promptOut selects between them.
    /// </summary>
    private Vector3[] barScales;

    [SerializeField] Text promptText;
    /// <summary>
    /// 0 while the prompt is closed, 1 while a text is showing; used directly as an index into
    /// barScales.
    /// </summary>
    int promptOut;

    /// <summary>
    /// Shown alongside prompts that Enter can dismiss, and hidden again by ClosePrompt.
    /// </summary>
    [SerializeField] GameObject enterText;

    public bool AllowCubeMovement { get; set; }

    [SerializeField] GameObject panel;

    bool useReturn;

    /// <summary>
    /// Clones of waypointMarker created for zone 5. A non-empty list marks zone 5 setup as done, so
    /// Zone5 does not clone again.
    /// </summary>
    List<GameObject> extraWaypoints;

    /// <summary>
    /// The pending 20-second hint coroutine, or null when none is running. Callers only start a new
    /// one when this is null. They stop it and null it when the player reaches the goal in time, so
    /// at most one hint timer runs at once.
    /// </summary>
    IEnumerator timerCoroutine;

    /// <summary>
    /// Registers the singleton and starts with movement allowed. A duplicate returns early without
    /// changing Instance or AllowCubeMovement.
    /// </summary>
    void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("-- Introduction -- You cannot have two of these.");
            return;
        }
        Instance = this;

        AllowCubeMovement = true;
    }

    /// <summary>
    /// Must run before any handler or Update does useful work, because it creates tutorialTextMap,
    /// barScales and extraWaypoints and sets inTutorial.
    /// </summary>
    public void StartTutorial()
    {
        // Zones past 8 only get the texts and bar scales. No callbacks are registered and
        // inTutorial stays false, so no zone step ever runs.
        if (Prefs.GetInt("Current_Zone") > 8)
        {
            tutorialTextMap = new Dictionary<string, List<string>>();

            TextAsset textAssetData = Resources.Load("TutorialData/TutorialTexts") as TextAsset;
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(textAssetData.text);

            // Starts at the first child of the document's second top-level node and walks its
            // siblings. Each sibling becomes a key named after its element; each of its children
            // adds the value of its own first attribute. A repeated element name makes
            // Dictionary.Add throw.
            XmlNode node = xmldoc.ChildNodes[1].ChildNodes[0];

            while (node != null)
            {
                tutorialTextMap.Add(node.Name, new List<string>());

                XmlNode attNode = node.FirstChild;

                while (attNode != null)
                {
                    tutorialTextMap[node.Name].Add(attNode.Attributes[0].Value);

                    attNode = attNode.NextSibling;
                }

                node = node.NextSibling;
            }

            barScales = new Vector3[]
            {
                new Vector3(0, 1, 1),
                new Vector3(1, 1, 1)
            };

            return;
        }

        // extraWaypoints is only created on this path, so Zone5 and the zone 5 start below depend
        // on StartTutorial having reached here.
        extraWaypoints = new List<GameObject>();

        inTutorial = true;

        // Death, swap-countdown, camera, Enter and placement events all feed the zone dispatchers
        // below. The death and swap callbacks remove themselves after their first call.
        CubeDeath.Instance.RegisterColoredCubeDeath(OnColoredCubeDeath);
        CubeSwap.Instance.RegisterSwapCountdownCallback(OnSwapCountdownEnded);

        CameraController.Instance.RegisterCamDirectionChanged(OnCameraRotated);

        // FindObjectOfType needs an InputController to exist in the scene at this point.
        FindObjectOfType<InputController>().RegisterEnterPressed(OnEnterPressed);

        LevelController.Instance.Level.RegisterCubePlaced(OnCubePlaced);

        // Same parsing as the zones-past-8 branch: element name as key, first attribute of each
        // child as the texts in order.
        tutorialTextMap = new Dictionary<string, List<string>>();

        TextAsset tData = Resources.Load("TutorialData/TutorialTexts") as TextAsset;
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(tData.text);

        XmlNode xNode = doc.ChildNodes[1].ChildNodes[0];

        while (xNode != null)
        {
            tutorialTextMap.Add(xNode.Name, new List<string>());

            XmlNode attNode = xNode.FirstChild;

            while (attNode != null)
            {
                tutorialTextMap[xNode.Name].Add(attNode.Attributes[0].Value);

                attNode = attNode.NextSibling;
            }

            xNode = xNode.NextSibling;
        }

        barScales = new Vector3[]
        {
            new Vector3(0, 1, 1),
            new Vector3(1, 1, 1)
        };

        LevelController.Instance.Level.RegisterCubePlaced(OnCubePlaced);

        // Chooses a resume point for the saved zone: the step number, marker position and any
        // opening prompt that the zone's handlers check for.
        switch (Prefs.GetInt("Current_Zone"))
        {
            // Zone 0 starts fully locked: no camera turns, no return and no movement.
            // FirstTextPrompt is invoked by name one second later to unlock movement and show the
            // first text.
            case 0:

                CameraController.Instance.canRotate = false;
                CubeReturn.Instance.canReturn = false;
                AllowCubeMovement = false;

                Invoke("FirstTextPrompt", 1f);

                break;

            case 1:
                
                // Return stays off until Zone1 sees the cube at Z 75 on step 1.
                CubeReturn.Instance.canReturn = false;
                tutorialIndex = 1;

                ShowText("Stage_1", tutorialIndex);

                StartCoroutine("ClosePrompt", true);

                break;

            case 2:

                // If the Pink_Cube preference is not 1, the game resumes at step 1 with the marker
                // at Z 99, so Zone2's arrival checks run. Otherwise it skips ahead to step 2 with
                // the marker at (202, 0.5, 122), the spot Zone3 waits for.
                if (Prefs.GetInt("Pink_Cube") != 1)
                {
                    waypointMarker.transform.position = new Vector3(202, 2.5f, 99);
                    waypointMarker.SetActive(true);

                    tutorialIndex = 1;
                }
                else
                {
                    tutorialIndex = 2;

                    waypointMarker.transform.position = new Vector3(202, 0.5f, 122);
                    waypointMarker.SetActive(true);
                }

                break;

            case 3:

                // Step 1 with the marker at (215, 1.5, 122) is the same state that pressing F on
                // step 0 produces in CheckOtherInput_Zone3.
                tutorialIndex = 1;

                StartCoroutine("ClosePrompt", true);
                ShowText("Stage_3", tutorialIndex);

                waypointMarker.transform.position = new Vector3(215, 1.5f, 122);
                waypointMarker.SetActive(true);
                enterText.SetActive(true);

                break;

            case 4:

                // Puts the marker at (202, 0.5, 167), where Zone5 starts its setup for any step
                // other than 1.
                tutorialIndex = 0;

                waypointMarker.transform.position = new Vector3(202, 0.5f, 167);
                waypointMarker.SetActive(true);

                break;

            case 5:

                // Repeats Zone5's setup: step 1, three marker clones and a 20-second hint for
                // Stage_5 text 2. The filled extraWaypoints list stops Zone5 from cloning again.
                tutorialIndex = 1;

                GameObject wayOne = Instantiate(waypointMarker);
                wayOne.transform.position = new Vector3(199, 0.5f, 171);
                wayOne.SetActive(true);
                GameObject wayTwo = Instantiate(waypointMarker);
                wayTwo.transform.position = new Vector3(205, 0.5f, 179);
                wayTwo.SetActive(true);
                GameObject wayThree = Instantiate(waypointMarker);
                wayThree.transform.position = new Vector3(199, 0.5f, 187);
                wayThree.SetActive(true);

                extraWaypoints.Add(wayOne);
                extraWaypoints.Add(wayTwo);
                extraWaypoints.Add(wayThree);

                if (timerCoroutine == null)
                {
                    timerCoroutine = Timer("Stage_5", 2);
                    StartCoroutine(timerCoroutine);
                }

                break;

            case 6:

                // Zones 6 to 8 all resume at step 0 with the marker at (202, 0.5, 256), the first
                // point Zone8 checks.
                tutorialIndex = 0;

                waypointMarker.transform.position = new Vector3(202, 0.5f, 256);
                waypointMarker.SetActive(true);

                break;

            case 7:

                tutorialIndex = 0;

                waypointMarker.transform.position = new Vector3(202, 0.5f, 256);
                waypointMarker.SetActive(true);

                break;

            case 8:

                tutorialIndex = 0;


                waypointMarker.transform.position = new Vector3(202, 0.5f, 256);
                waypointMarker.SetActive(true);

                break;

            default:
                
                break;
        }
    }

    /// <summary>
    /// Invoked by name one second after zone 0 starts. It places the marker at (199, 2.5, 22),
    /// which Zone0 checks on step 0, and shows Stage_0 text 0.
    /// </summary>
    void FirstTextPrompt()
    {
        waypointMarker.transform.position = new Vector3(199, 2.5f, 22);
        waypointMarker.SetActive(true);
        ShowText("Stage_0", 0);
        useReturn = false;
        enterText.SetActive(false);
        AllowCubeMovement = true;
    }

    /// <summary>
    /// A one-shot handler: it unregisters itself before acting, so later R presses show nothing.
    /// </summary>
    void OnRPressed()
    {
        FindObjectOfType<InputController>().UnregisterRPressed(OnRPressed);

        ShowText("Neutral", 1);

        StartCoroutine("ClosePrompt", true);
    }

    /// <summary>
    /// Routes by the zone of the cube passed in, not currentCube. Zone indexes outside 0–8 are
    /// ignored.
    /// </summary>
    public void OnEnterPressed(Cube cube)
    {
        switch (cube.ZoneIndex)
        {
            case 0:
                Zone0(TriggerType.EnterPressed);
                break;

            case 1:
                Zone1(TriggerType.EnterPressed);
                break;

            case 2:
                Zone2(TriggerType.EnterPressed);
                break;

            case 3:
                Zone3(TriggerType.EnterPressed);
                break;

            case 4:
                Zone4(TriggerType.EnterPressed);
                break;

            case 5:
                Zone5(TriggerType.EnterPressed);
                break;

            case 6:
                Zone6(TriggerType.EnterPressed);
                break;

            case 7:
                Zone7(TriggerType.EnterPressed);
                break;

            case 8:
                Zone8(TriggerType.EnterPressed);
                break;
        }
    }

    /// <summary>
    /// Routes by the arriving cube's zone and passes that cube on, so the zone methods can check
    /// its X, Z and current tile.
    /// </summary>
    public void OnCubeReachedDestination(Cube cube, List<Tile> nTiles)
    {
        switch (cube.ZoneIndex)
        {
            case 0:
                Zone0(TriggerType.Destination, cube);
                break;

            case 1:
                Zone1(TriggerType.Destination, cube);
                break;

            case 2:
                Zone2(TriggerType.Destination, cube);
                break;

            case 3:
                Zone3(TriggerType.Destination, cube);
                break;

            case 4:
                Zone4(TriggerType.Destination, cube);
                break;

            case 5:
                Zone5(TriggerType.Destination, cube);
                break;

            case 6:
                Zone6(TriggerType.Destination, cube);
                break;

            case 7:
                Zone7(TriggerType.Destination, cube);
                break;

            case 8:
                Zone8(TriggerType.Destination, cube);
                break;
        }
    }

    /// <summary>
    /// Turns flagged by CameraController.falseTrigger are dropped. Others are routed by
    /// currentCube's zone, and only the new direction is passed on.
    /// </summary>
    void OnCameraRotated(List<Cube> cubes, Direction dir)
    {
        if (CameraController.Instance.falseTrigger)
            return;

        switch (currentCube.ZoneIndex)
        {
            case 0:
                Zone0(TriggerType.Rotate, null, dir);
                break;

            case 1:
                Zone1(TriggerType.Rotate, null, dir);
                break;

            case 2:
                Zone2(TriggerType.Rotate, null, dir);
                break;

            case 3:
                Zone3(TriggerType.Rotate, null, dir);
                break;

            case 4:
                Zone4(TriggerType.Rotate, null, dir);
                break;

            case 5:
                Zone5(TriggerType.Rotate, null, dir);
                break;

            case 6:
                Zone6(TriggerType.Rotate, null, dir);
                break;

            case 7:
                Zone7(TriggerType.Rotate, null, dir);
                break;

            case 8:
                Zone8(TriggerType.Rotate, null, dir);
                break;
        }
    }

    /// <summary>
    /// The zone comes from currentCube, but the placed cube itself is what the zone method
    /// receives.
    /// </summary>
    void OnCubePlaced(Cube cube)
    {
        switch (currentCube.ZoneIndex)
        {
            case 0:
                Zone0(TriggerType.Placed, cube);
                break;

            case 1:
                Zone1(TriggerType.Placed, cube);
                break;
                
            case 2:
                Zone2(TriggerType.Placed, cube);
                break;
                
            case 3:
                Zone3(TriggerType.Placed, cube);
                break;
                
            case 4:
                Zone4(TriggerType.Placed, cube);
                break;
                
            case 5:
                Zone5(TriggerType.Placed, cube);
                break;
                
            case 6:
                Zone6(TriggerType.Placed, cube);
                break;
                
            case 7:
                Zone7(TriggerType.Placed, cube);
                break;
                
            case 8:
                Zone8(TriggerType.Placed, cube);
                break;
        }
    }

    /// <summary>
    /// Only "Cube" and "Relic" objects are routed. Zone 0 reacts only to cubes and zone 1 only to
    /// relics. Direction.North is passed just to reach the installedObject parameter.
    /// </summary>
    public void OnCubeCollected(InstalledObject obj)
    {
        if (obj.ObjectType == "Cube")
        {
            switch (currentCube.ZoneIndex)
            {
                case 0:
                    Zone0(TriggerType.Collected, null, Direction.North, obj);
                    break;

                case 2:
                    Zone2(TriggerType.Collected, null, Direction.North, obj);
                    break;
                    
                case 3:
                    Zone3(TriggerType.Collected, null, Direction.North, obj);
                    break;
                    
                case 4:
                    Zone4(TriggerType.Collected, null, Direction.North, obj);
                    break;

                case 5:
                    Zone5(TriggerType.Collected, null, Direction.North, obj);
                    break;

                case 6:
                    Zone6(TriggerType.Collected, null, Direction.North, obj);
                    break;
                    
                case 7:
                    Zone7(TriggerType.Collected, null, Direction.North, obj);
                    break;
                    
                case 8:
                    Zone8(TriggerType.Collected, null, Direction.North, obj);
                    break;
            }
        }

        if (obj.ObjectType == "Relic")
        {
            switch (currentCube.ZoneIndex)
            {
                case 1:
                    Zone1(TriggerType.Collected, null, Direction.North, obj);
                    break;

                case 2:
                    Zone2(TriggerType.Collected, null, Direction.North, obj);
                    break;
                    
                case 3:
                    Zone3(TriggerType.Collected, null, Direction.North, obj);
                    break;
                    
                case 4:
                    Zone4(TriggerType.Collected, null, Direction.North, obj);
                    break;

                case 5:
                    Zone5(TriggerType.Collected, null, Direction.North, obj);
                    break;

                case 6:
                    Zone6(TriggerType.Collected, null, Direction.North, obj);
                    break;
                    
                case 7:
                    Zone7(TriggerType.Collected, null, Direction.North, obj);
                    break;
                    
                case 8:
                    Zone8(TriggerType.Collected, null, Direction.North, obj);
                    break;
            }
        }
    }

    /// <summary>
    /// Removes itself first, so it reacts to at most one countdown. At step 5, which is Zone8's
    /// swap step, it moves on to Stage_8 text 6, the same result as pressing X in
    /// CheckOtherInput_Zone8.
    /// </summary>
    void OnSwapCountdownEnded()
    {
        CubeSwap.Instance.UnregisterSwapCountdownCallback(OnSwapCountdownEnded);

        if (tutorialIndex == 5)
        {
            tutorialIndex++;

            AllowCubeMovement = true;

            ShowText("Stage_8", tutorialIndex);
            enterText.SetActive(true);

            StartCoroutine("ClosePrompt", true);
        }
    }

    /// <summary>
    /// One-shot: it shows Neutral text 0 with the Enter hint and closes it after five seconds.
    /// Restarting ClosePrompt makes the five seconds count from this death.
    /// </summary>
    void OnColoredCubeDeath()
    {
        CubeDeath.Instance.UnregisterColoredCubeDeath(OnColoredCubeDeath);

        ShowText("Neutral", 0);
        enterText.SetActive(true);
        StopCoroutine("ClosePrompt");
        StartCoroutine("ClosePrompt", true);
    }

    /// <summary>
    /// The kind of event handed to a ZoneN method, which picks the switch branch to run.
    /// </summary>
    enum TriggerType
    {
        Destination,
        Placed,
        Rotate,
        Death,
        Collected,
        EnterPressed
    }

    /// <summary>
    /// Zone 0 walks step 0 to 9: reach (199, 22), turn the camera east, step on the button, collect
    /// a cube, press X, press S, place a cube, press Space if it was not green, then head to (202,
    /// 4.5, 49).
    /// </summary>
    void Zone0(TriggerType triggerType, Cube cube = null, Direction dir = Direction.North, InstalledObject installedObject = null)
    {
        switch (triggerType)
        {
            case TriggerType.Destination:

                // Reaching Z 16 on step 0 hides the opening prompt at once, while the marker stays
                // up.
                if (tutorialIndex == 0 && cube.Z == 16)
                {
                    StartCoroutine("ClosePrompt", false);
                }
                else if (tutorialIndex == 0 && cube.X == 199 && cube.Z == 22)
                {
                    // At the first marker, movement locks and camera rotation unlocks. Movement
                    // comes back only after the east turn in the Rotate branch.
                    tutorialIndex++;
                    waypointMarker.SetActive(false);
                    CameraController.Instance.canRotate = true;
                    AllowCubeMovement = false;

                    ShowText("Stage_0", tutorialIndex);                    
                }
                else if(tutorialIndex == 1 && cube.CurrTile.VisibleType == TileType.Button)
                {
                    // Standing on a button tile on step 1 moves to step 2 and sets zone 0's return
                    // point to (208, 2.5, 22).
                    tutorialIndex++;
                    waypointMarker.SetActive(false);
                    enterText.SetActive(true);
                    ShowText("Stage_0", tutorialIndex);
                    StartCoroutine("ClosePrompt", true);

                    ZoneController.Instance.returnTilePositions[0] = new Vector3(208, 2.5f, 22);
                }
                else if(tutorialIndex == 2 || tutorialIndex == 1)
                {
                    if(cube.Z == 40 && timerCoroutine == null)
                    {
                        timerCoroutine = Timer("Stage_0", 8);
                        StartCoroutine(timerCoroutine);
                    }
                    else if(cube.Z == 46 && timerCoroutine != null)
                    {
                        tutorialIndex = 2;

                        ZoneController.Instance.returnTilePositions[0] = new Vector3(208, 2.5f, 22);
                        waypointMarker.SetActive(false);
                        StopCoroutine(timerCoroutine);
                        timerCoroutine = null;
                    }
                }

                break;

            case TriggerType.Placed:

                // Checks the colour of currentCube, not the placed cube. Non-green goes to step 6
                // and waits for Space. Green jumps straight to step 7, which is the same setup the
                // Space branch in CheckOtherInput_Zone0 does.
                if (tutorialIndex == 5)
                {                    
                    if (currentCube.CubeType != CubeType.Green)
                    {
                        tutorialIndex++;
                        ShowText("Stage_0", tutorialIndex);
                    }
                    else
                    {
                        if (timerCoroutine == null)
                        {
                            timerCoroutine = Timer("Stage_0", 9);
                            StartCoroutine(timerCoroutine);
                        }

                        tutorialIndex = 7;
                        AllowCubeMovement = true;
                        waypointMarker.transform.position = new Vector3(202, 4.5f, 49);
                        waypointMarker.SetActive(true);                        
                        ShowText("Stage_0", tutorialIndex);

                        StartCoroutine("ClosePrompt", true);
                    }
                }

                break;

            case TriggerType.Rotate:

                // Only an east-facing turn on step 1 counts. It frees movement, closes the prompt
                // and shows the marker at (208, 0.5, 31).
                if (tutorialIndex == 1 && dir == Direction.East)
                {
                    AllowCubeMovement = true;
                    StartCoroutine("ClosePrompt", false);
                    waypointMarker.transform.position = new Vector3(208, 0.5f, 31);
                    waypointMarker.SetActive(true);
                }

                break;

            case TriggerType.Death:
                break;

            case TriggerType.Collected:

                // Collecting a cube on step 2 locks both placement and movement. Step 3 then waits
                // for X in CheckOtherInput_Zone0.
                if (tutorialIndex == 2)
                {
                    tutorialIndex++;

                    CubeActivation.Instance.canPlace = false;

                    AllowCubeMovement = false;

                    ShowText("Stage_0", tutorialIndex);
                }

                break;

            case TriggerType.EnterPressed:

                // On these steps Enter closes the prompt immediately instead of waiting the five
                // seconds.
                if(tutorialIndex == 2 || tutorialIndex == 7 || tutorialIndex == 8 || tutorialIndex == 9)
                {
                    StopCoroutine("ClosePrompt");
                    StartCoroutine("ClosePrompt", false);
                }

                break;
        }
    }

    /// <summary>
    /// Zone 1 continues from zone 0's step 7, then follows Z 57 and the sun relic to Z 75, where
    /// return is switched on.
    /// </summary>
    void Zone1(TriggerType triggerType, Cube cube = null, Direction dir = Direction.North, InstalledObject installedObject = null)
    {
        switch (triggerType)
        {
            case TriggerType.Destination:
                // Stepping on a button while still on zone 0's final step cancels any pending
                // Stage_0 text 9 hint and restarts numbering at Stage_1 text 0.
                if (tutorialIndex == 7 && cube.CurrTile.VisibleType == TileType.Button) 
                {
                    if(timerCoroutine != null)
                    {
                        StopCoroutine(timerCoroutine);
                        timerCoroutine = null;
                    }

                    tutorialIndex = 0;
                    waypointMarker.SetActive(false);
                    enterText.SetActive(true);
                    ShowText("Stage_1", tutorialIndex);
                    StartCoroutine("ClosePrompt", true);
                }
                else if (tutorialIndex == 0 && cube.Z == 57)
                {
                    tutorialIndex++;
                    ShowText("Stage_1", tutorialIndex);
                    enterText.SetActive(true);
                    StartCoroutine("ClosePrompt", true);
                }
                else if(tutorialIndex == 1 && cube.Z == 75)
                {
                    if (timerCoroutine != null)
                    {
                        StopCoroutine(timerCoroutine);
                        timerCoroutine = null;
                    }

                    waypointMarker.SetActive(false);
                    CubeReturn.Instance.canReturn = true;
                }

                break;

            case TriggerType.Placed:
                break;

            case TriggerType.Rotate:

                break;

            case TriggerType.Death:

                break;

            case TriggerType.Collected:
                // Collecting the sun relic on step 1 starts a 20-second hint for Stage_1 text 2
                // and marks (202, 4.5, 75).
                if (tutorialIndex == 1 && installedObject.relicType == RelicType.Sun)
                {
                    if(timerCoroutine == null)
                    {
                        timerCoroutine = Timer("Stage_1", 2);
                        StartCoroutine(timerCoroutine);
                    }

                    waypointMarker.transform.position = new Vector3(202, 4.5f, 75);
                    waypointMarker.SetActive(true);
                }

                break;

            case TriggerType.EnterPressed:

                if (tutorialIndex == 0 || tutorialIndex == 1)
                {
                    StopCoroutine("ClosePrompt");
                    StartCoroutine("ClosePrompt", false);
                }

                break;
        }
    }

    void Zone2(TriggerType triggerType, Cube cube = null, Direction dir = Direction.North, InstalledObject installedObject = null)
    {
        switch (triggerType)
        {
            case TriggerType.Destination:

                // Arriving at Z 99 on step 1 drops to step 0 for Stage_2 text 0, and Z 101 then
                // returns to step 1 for text 1. Coming back to Z 99 on step 1 runs the pair again.
                if(tutorialIndex == 1 && cube.Z == 99)
                {
                    tutorialIndex = 0;
                    enterText.SetActive(true);
                    ShowText("Stage_2", tutorialIndex);
                    StartCoroutine("ClosePrompt", true);
                }
                else if(tutorialIndex == 0 && cube.Z == 101)
                {
                    tutorialIndex++;
                    enterText.SetActive(true);
                    ShowText("Stage_2", tutorialIndex);
                    StartCoroutine("ClosePrompt", true);
                }

                break;

            case TriggerType.Placed:

                break;

            case TriggerType.Rotate:

                break;

            case TriggerType.Death:

                break;

            case TriggerType.Collected:

                // Any routed collection on step 1 (a cube or a relic) moves to step 2 and marks
                // (202, 0.5, 122), where Zone3 picks up.
                if (tutorialIndex == 1)
                {
                    tutorialIndex++;

                    waypointMarker.transform.position = new Vector3(202, 0.5f, 122);
                    waypointMarker.SetActive(true);
                }

                break;

            case TriggerType.EnterPressed:
                if (tutorialIndex == 0 || tutorialIndex == 1)
                {
                    StopCoroutine("ClosePrompt");
                    StartCoroutine("ClosePrompt", false);
                }

                break;
        }
    }

    /// <summary>
    /// Zone 3 teaches swapping to a pink cube. It goes F, the trip to (215, 122) on the green cube,
    /// placing a third cube if no pink one exists, X on pink, S, then Enter.
    /// </summary>
    void Zone3(TriggerType triggerType, Cube cube = null, Direction dir = Direction.North, InstalledObject installedObject = null)
    {
        switch (triggerType)
        {
            case TriggerType.Destination:

                // Step 2 at (202, 122) locks movement and shows Stage_3 text 0. Step 0 then waits
                // for F in CheckOtherInput_Zone3.
                if(tutorialIndex == 2 && cube.Z == 122 && cube.X == 202)
                {
                    tutorialIndex = 0;
                    AllowCubeMovement = false;
                    waypointMarker.SetActive(false);

                    ShowText("Stage_3", tutorialIndex);
                }
                else if(tutorialIndex == 1 && cube.X == 215 && cube.Z == 122 && currentCube.CubeType == CubeType.Green)
                {
                    bool pinkFound = false;

                    for (int i = 0; i < CubeController.Instance.Cubes.Count; i++)
                    {
                        if (CubeController.Instance.Cubes[i].CubeType == CubeType.Pink)
                        {
                            pinkFound = true;
                        }
                    }

                    waypointMarker.SetActive(false);
                    AllowCubeMovement = false;

                    if (!pinkFound)
                    {
                        tutorialIndex++;

                        ShowText("Stage_3", tutorialIndex);
                    }
                    else
                    {
                        tutorialIndex = 3;

                        ShowText("Stage_3", tutorialIndex);
                    }
                }

                break;

            case TriggerType.Placed:
                
                // Fires on any placement at step 2 once CubeController holds exactly three cubes.
                if(tutorialIndex == 2 && CubeController.Instance.Cubes.Count == 3)
                {
                    tutorialIndex++;
                    AllowCubeMovement = false;

                    ShowText("Stage_3", tutorialIndex);
                }

                break;

            case TriggerType.Rotate:

                break;

            case TriggerType.Death:

                break;

            case TriggerType.Collected:

                break;

            case TriggerType.EnterPressed:
                if(tutorialIndex == 1)
                {
                    StopCoroutine("ClosePrompt");
                    StartCoroutine("ClosePrompt", false);
                }
                else if(tutorialIndex == 5)
                {
                    tutorialIndex++;
                    AllowCubeMovement = true;

                    ShowText("Stage_3", tutorialIndex);
                    enterText.SetActive(true);
                    StartCoroutine("ClosePrompt", true);
                }
                else if(tutorialIndex == 6)
                {
                    StartCoroutine("ClosePrompt", false);
                }

                break;
        }
    }

    /// <summary>
    /// Zone 4 only relies on zone 3's step 6. Arriving at Z 132 marks (202, 0.5, 167), where Zone5
    /// begins.
    /// </summary>
    void Zone4(TriggerType triggerType, Cube cube = null, Direction dir = Direction.North, InstalledObject installedObject = null)
    {
        switch (triggerType)
        {
            case TriggerType.Destination:

                if(tutorialIndex == 6 && cube.Z == 132)
                {
                    waypointMarker.transform.position = new Vector3(202, 0.5f, 167);
                    waypointMarker.SetActive(true);
                }

                break;

            case TriggerType.Placed:

                break;

            case TriggerType.Rotate:

                break;

            case TriggerType.Death:

                break;

            case TriggerType.Collected:

                break;

            case TriggerType.EnterPressed:

                if(tutorialIndex == 6)
                {
                    StopCoroutine("ClosePrompt");
                    StartCoroutine("ClosePrompt", false);
                }

                break;
        }
    }

    /// <summary>
    /// Zone 5 marks three spots and then waits for a cube to stand on or next to the button near
    /// (199, 171). That ends the zone with step 0, as Zone8 expects.
    /// </summary>
    void Zone5(TriggerType triggerType, Cube cube = null, Direction dir = Direction.North, InstalledObject installedObject = null)
    {
        switch (triggerType)
        {
            case TriggerType.Destination:

                // Any step other than 1 at (202, 167) starts zone 5 once. The marker clones kept in
                // extraWaypoints stop this branch from running again on later arrivals, also after
                // the button step sets step 0.
                if(tutorialIndex != 1 && extraWaypoints.Count == 0 && cube.X == 202 && cube.Z == 167)
                {
                    if(timerCoroutine == null)
                    {
                        timerCoroutine = Timer("Stage_5", 2);
                        StartCoroutine(timerCoroutine);
                    }

                    tutorialIndex = 1;
                    waypointMarker.SetActive(false);
                    ShowText("Stage_5", tutorialIndex);
                    enterText.SetActive(true);
                    StartCoroutine("ClosePrompt", true);

                    GameObject wayOne = Instantiate(waypointMarker);
                    wayOne.transform.position = new Vector3(199, 0.5f, 171);
                    wayOne.SetActive(true);
                    GameObject wayTwo = Instantiate(waypointMarker);
                    wayTwo.transform.position = new Vector3(205, 0.5f, 179);
                    wayTwo.SetActive(true);
                    GameObject wayThree = Instantiate(waypointMarker);
                    wayThree.transform.position = new Vector3(199, 0.5f, 187);
                    wayThree.SetActive(true);

                    extraWaypoints.Add(wayOne);
                    extraWaypoints.Add(wayTwo);
                    extraWaypoints.Add(wayThree);
                }
                else if(tutorialIndex == 1 && cube.Z == 171 && cube.CurrTile.VisibleType == TileType.Button)
                {
                    Tile[] tiles = new Tile[4];

                    tiles[0] = LevelController.Instance.Level.GetTileAt(199, 170);
                    tiles[1] = LevelController.Instance.Level.GetTileAt(199, 171);
                    tiles[2] = LevelController.Instance.Level.GetTileAt(200, 171);
                    tiles[3] = LevelController.Instance.Level.GetTileAt(199, 172);

                    // If any of the four tiles holds an installed cube, the Stage_5 hint is
                    // cancelled, the first three clones are hidden and the step drops to 0. The
                    // break only leaves this for loop. The main marker then moves to (202, 0.5,
                    // 256) whether or not a cube was found.
                    for (int i = 0; i < 4; i++)
                    {
                        if(tiles[i].InstalledCubes.Count > 0)
                        {
                            if (timerCoroutine != null)
                            {
                                StopCoroutine(timerCoroutine);
                                timerCoroutine = null;
                            }

                            for (int j = 0; j < 3; j++)
                            {
                                extraWaypoints[j].SetActive(false);
                            }

                            tutorialIndex = 0;

                            break;
                        }
                    }

                    waypointMarker.transform.position = new Vector3(202, 0.5f, 256);
                    waypointMarker.SetActive(true);
                }

                break;

            case TriggerType.Placed:
                break;

            case TriggerType.Rotate:

                break;

            case TriggerType.Death:

                break;

            case TriggerType.Collected:

                break;

            case TriggerType.EnterPressed:

                if(tutorialIndex == 1)
                {
                    StopCoroutine("ClosePrompt");
                    StartCoroutine("ClosePrompt", false);
                }

                break;
        }
    }

    /// <summary>
    /// Zone 6 ignores every trigger.
    /// </summary>
    void Zone6(TriggerType triggerType, Cube cube = null, Direction dir = Direction.North, InstalledObject installedObject = null)
    {
        switch (triggerType)
        {
            case TriggerType.Destination:

                break;

            case TriggerType.Placed:

                break;

            case TriggerType.Rotate:

                break;

            case TriggerType.Death:

                break;

            case TriggerType.Collected:

                break;

            case TriggerType.EnterPressed:

                break;
        }
    }

    /// <summary>
    /// Zone 7 ignores every trigger.
    /// </summary>
    void Zone7(TriggerType triggerType, Cube cube = null, Direction dir = Direction.North, InstalledObject installedObject = null)
    {
        switch (triggerType)
        {
            case TriggerType.Destination:



                break;

            case TriggerType.Placed:

                break;

            case TriggerType.Rotate:

                break;

            case TriggerType.Death:

                break;

            case TriggerType.Collected:

                break;

            case TriggerType.EnterPressed:

                break;
        }
    }

    /// <summary>
    /// Zone 8 teaches the yellow cube. It goes (202, 256), then (215, 260), then placing a yellow
    /// cube if none exists, X on yellow, S, Enter, and X or the end of the swap countdown.
    /// </summary>
    void Zone8(TriggerType triggerType, Cube cube = null, Direction dir = Direction.North, InstalledObject installedObject = null)
    {
        switch (triggerType)
        {

            case TriggerType.Destination:

                // The step stays 0 here, so the same step's (215, 260) check below applies next.
                // The marker moves there, and the text closes after five seconds.
                if(tutorialIndex == 0 && cube.X == 202 && cube.Z == 256)
                {
                    tutorialIndex = 0;
                    waypointMarker.transform.position = new Vector3(215, 0.5f, 260);
                    waypointMarker.SetActive(true);
                    ShowText("Stage_8", tutorialIndex);
                    enterText.SetActive(true);
                    StartCoroutine("ClosePrompt", true);
                }
                else if(tutorialIndex == 0 && cube.X == 215 && cube.Z == 260)
                {
                    bool yellowFound = false;

                    for (int i = 0; i < CubeController.Instance.Cubes.Count; i++)
                    {
                        if (CubeController.Instance.Cubes[i].CubeType == CubeType.Yellow)
                        {
                            yellowFound = true;
                        }
                    }

                    waypointMarker.SetActive(false);
                    AllowCubeMovement = false;

                    if (!yellowFound)
                    {
                        tutorialIndex++;

                        ShowText("Stage_8", tutorialIndex);
                    }
                    else
                    {
                        tutorialIndex = 2;

                        ShowText("Stage_8", tutorialIndex);
                    }
                }

                break;

            case TriggerType.Placed:
                // Unlike Zone0, this checks the colour of the placed cube itself.
                if (tutorialIndex == 1 && cube.CubeType == CubeType.Yellow)
                {
                    tutorialIndex++;
                    ShowText("Stage_8", tutorialIndex);
                }

                break;

            case TriggerType.Rotate:

                break;

            case TriggerType.Death:

                break;

            case TriggerType.Collected:

                break;

            case TriggerType.EnterPressed:

                // Enter on step 4 only advances the text; step 5 then waits for X or the swap
                // countdown.
                if (tutorialIndex == 4)
                {
                    tutorialIndex++;

                    ShowText("Stage_8", tutorialIndex);
                    enterText.SetActive(false);
                }
                else if (tutorialIndex == 6)
                {
                    StopCoroutine("ClosePrompt");
                    StartCoroutine("ClosePrompt", false);
                }

                break;
        }
    }

    /// <summary>
    /// Polled every frame by Update while currentCube is in zone 0. GetKeyDown is true only on the
    /// press frame, and the branches are else-if, so one press advances at most one step.
    /// </summary>
    void CheckOtherInput_Zone0()
    {
        if (tutorialIndex == 3 && Input.GetKeyDown(KeyCode.X))
        {
            tutorialIndex++;

            ShowText("Stage_0", tutorialIndex);
        }
        else if (tutorialIndex == 4 && Input.GetKeyDown(KeyCode.S))
        {
            // S on step 4 re-enables placement, which the step-2 collection turned off.
            CubeActivation.Instance.canPlace = true;
            tutorialIndex++;

            ShowText("Stage_0", tutorialIndex);
        }       
        else if(tutorialIndex == 6 && Input.GetKeyDown(KeyCode.Space))
        {
            // Same outcome as placing a green cube on step 5: a 20-second hint for Stage_0 text 9,
            // movement back on and the marker at (202, 4.5, 49).
            if (timerCoroutine == null)
            {
                timerCoroutine = Timer("Stage_0", 9);
                StartCoroutine(timerCoroutine);
            }

            tutorialIndex++;
            AllowCubeMovement = true;
            waypointMarker.transform.position = new Vector3(202, 4.5f, 49);
            waypointMarker.SetActive(true);
            enterText.SetActive(true);
            ShowText("Stage_0", tutorialIndex);

            StartCoroutine("ClosePrompt", true);
        }
    }

    void CheckOtherInput_Zone1()
    {

    }

    void CheckOtherInput_Zone2()
    {

    }

    /// <summary>
    /// Polled every frame while currentCube is in zone 3; each press advances at most one step.
    /// </summary>
    void CheckOtherInput_Zone3()
    {
        if (tutorialIndex == 0 && Input.GetKeyDown(KeyCode.F))
        {
            tutorialIndex++;
            waypointMarker.transform.position = new Vector3(215, 1.5f, 122);
            waypointMarker.SetActive(true);
            AllowCubeMovement = true;
            enterText.SetActive(true);
            ShowText("Stage_3", tutorialIndex);
            StartCoroutine("ClosePrompt", true);
        }
        else if (tutorialIndex == 3 && Input.GetKeyDown(KeyCode.X) && currentCube.CubeType == CubeType.Pink)
        {
            tutorialIndex++;
            enterText.SetActive(false);
            ShowText("Stage_3", tutorialIndex);
        }
        else if (tutorialIndex == 4 && Input.GetKeyDown(KeyCode.S))
        {
            AllowCubeMovement = true;
            tutorialIndex++;

            ShowText("Stage_3", tutorialIndex);
        }
    }

    void CheckOtherInput_Zone4()
    {
    }

    void CheckOtherInput_Zone5()
    {

    }

    void CheckOtherInput_Zone6()
    {
    }

    void CheckOtherInput_Zone7()
    {

    }

    /// <summary>
    /// Polled every frame while currentCube is in zone 8.
    /// </summary>
    void CheckOtherInput_Zone8()
    {
        // X on step 2 only counts once the selected cube is yellow.
        if (tutorialIndex == 2 && Input.GetKeyDown(KeyCode.X) && currentCube.CubeType == CubeType.Yellow)
        {
            tutorialIndex++; 

            ShowText("Stage_8", tutorialIndex);
        }
        else if (tutorialIndex == 3 && Input.GetKeyDown(KeyCode.S))
        {
            AllowCubeMovement = true;
            tutorialIndex++;

            ShowText("Stage_8", tutorialIndex);
            enterText.SetActive(false);
        }
        else if(tutorialIndex == 5 && Input.GetKeyDown(KeyCode.X))
        {
            tutorialIndex++;
            AllowCubeMovement = true;
            ShowText("Stage_8", tutorialIndex);
            enterText.SetActive(true);
            StartCoroutine("ClosePrompt", true);
        }
    }

    /// <summary>
    /// Runs only after StartTutorial has taken its zone 0–8 path, so barScales is set before it is
    /// read.
    /// </summary>
    void Update()
    {
        if (!inTutorial)
            return;

        // Key polling follows currentCube's zone, so switching cubes can switch which zone's keys
        // are checked.
        switch (currentCube.ZoneIndex)
        {
            case 0:
                CheckOtherInput_Zone0();
                break;            

            case 1:
                CheckOtherInput_Zone1();
                break;            

            case 2:
                CheckOtherInput_Zone2();
                break;            

            case 3:
                CheckOtherInput_Zone3();
                break;            

            case 4:
                CheckOtherInput_Zone4();
                break;            

            case 5:
                CheckOtherInput_Zone5();
                break;
            case 6:
                CheckOtherInput_Zone6();
                break;            

            case 7:
                CheckOtherInput_Zone7();
                break;            

            case 8:
                CheckOtherInput_Zone8();
                break;
        }

        // Moves a fixed share of the remaining gap each frame. At 60 fps, 8 × 0.0167 ≈ 0.13, so
        // about 13% of the distance to the target scale is covered per frame.
        bar.localScale = Vector3.Lerp(bar.localScale, barScales[promptOut], 8f * Time.deltaTime);
    }

    /// <summary>
    /// Stops any ClosePrompt coroutines first, so a new text is not cleared by an earlier pending
    /// close. Anyone who wants the new text to auto-close must start ClosePrompt after this call.
    /// An unknown stage or an index past its list throws.
    /// </summary>
    void ShowText(string stage, int index)
    {
        StopCoroutine("ClosePrompt");

        promptText.text = tutorialTextMap[stage][index];
        promptOut = 1;
    }

    /// <summary>
    /// With wait true, it closes after five seconds unless ShowText or another
    /// StopCoroutine("ClosePrompt") cancels it first. With wait false, it closes on the next
    /// coroutine step.
    /// </summary>
    IEnumerator ClosePrompt(bool wait)
    {
        if (wait)
            yield return new WaitForSeconds(5);

        promptOut = 0;
        promptText.text = string.Empty;
        enterText.SetActive(false);
    }

    /// <summary>
    /// A hint shown if the player has not reached the goal within 20 seconds. ShowText must come
    /// before the new ClosePrompt, or it would stop that close. Clearing timerCoroutine at the end
    /// lets a later step start another hint.
    /// </summary>
    IEnumerator Timer(string stage, int index)
    {
        yield return new WaitForSeconds(20);

        ShowText(stage, index);
        StartCoroutine("ClosePrompt", true);
        enterText.SetActive(true);
        timerCoroutine = null;
    }
}
