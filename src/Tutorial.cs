using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Steps the player through the tutorial. tutorialIndex picks the current step and its text in
/// tutorialTexts, and is saved to Prefs under "TutorialIndex" after each advance so a restart
/// resumes there.
/// </summary>
public class Tutorial : MonoBehaviour {

    //singleton for instance wide accessibility
    public static Tutorial Instance {
        get;
        protected set;
    }

    public bool tutorialRunning;

    List<string> tutorialTexts;

    //index for in front and behind the visual prompt
    int promptOut;
    //used to track when move on to next tutorial event
    int tutorialIndex;

    //what type of cube during the cube tutorial we are possibly on
    bool atFirstPuzzle;
    bool usedFirstReturn;
    bool pressedFirstButton;
    bool firstCubePlaced;

    //if you have completed the cube activation/collect tutorial, its used for jumping to where character selection should start
    bool skipCubes;

    //specify when cube movement at all is valid
    public bool allowCubeMovement = true;
    /// <summary>
    /// While false, Return cannot dismiss a shown prompt; the step waits for its own key or event.
    /// </summary>
    bool useReturn = true;

    [Header("Pertinent Prompt Objects")]
    [SerializeField]
    Text promptText;
    [SerializeField]
    RectTransform promptPanel;
    /// <summary>
    /// Indexed by promptOut, which must stay 0 or 1. At 0 the panel slides 800 units left and the
    /// bar flattens; at 1 both are shown.
    /// </summary>
    Vector3[] promptPositions;

    [SerializeField]
    GameObject returnText;

    [SerializeField]
    RectTransform bar;
    Vector3[] barScales;

    //begins the tutorial
    public void StartTutorial() {
        //we cant have multple tutorials going, this is a singleton
        if (Instance != null) {
            // A second call leaves the running tutorial alone and loads nothing.
            Debug.LogError("-- Tutorial -- You cannot have to of these");
            return;
        }
        Instance = this;

        tutorialRunning = true;
        tutorialTexts = new List<string>();
        TextAsset xml = Resources.Load("TutorialData/TutorialTexts") as TextAsset;
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml.text);
        // Index 1 assumes a node precedes the root. Each child's first attribute is one step's
        // text, in document order.
        for (XmlNode node = doc.ChildNodes[1].ChildNodes[0]; node != null; node = node.NextSibling) {
            tutorialTexts.Add(node.Attributes[0].Value);
        }

        //set up our scale and position data
        barScales = new Vector3[2];
        barScales[0] = new Vector3(1, 0, 1);
        barScales[1] = new Vector3(1, 1, 1);

        promptPositions = new Vector3[2];
        promptPositions[0] = new Vector3(-800, 0, 0);
        promptPositions[1] = new Vector3(0, 0, 0);
        
        //see if we are in process of having our first cube placed
        LevelController.Instance.Level.RegisterCubePlaced(OnFirstCubePlaced);

        // Saved steps 0 to 3 restart at 0, and 4 to 7 resume as saved with activation, unlocked
        // at step 3, left on. Anything above 7 jumps to 11 with the cube steps marked done, so a
        // saved 9 resumes at 11.
        tutorialIndex = Prefs.GetInt("TutorialIndex");
        if (tutorialIndex <= 3) tutorialIndex = 0;
        if (tutorialIndex > 7) {
            skipCubes = true;
            atFirstPuzzle = true;
            pressedFirstButton = true;
            firstCubePlaced = true;
            tutorialIndex = 11; //this is where they will first select a character
            // Returning here skips the input lockout and intro, leaving movement allowed.
            return;
        }

        //lockout input functions to start
        CameraController.Instance.canRotate = false;
        CubeActivation.Instance.canActivate = tutorialIndex > 3;
        CubeReturn.Instance.canReturn = false;
        //start the introduction
        Invoke("FirstTextPrompt", 3f);
        allowCubeMovement = false;
    }

    //special case for starting, doesnt allow for pressing enter to continue
    void FirstTextPrompt() {
        promptText.text = tutorialTexts[tutorialIndex];
        promptOut = 1;
        //spcial lockout to have user press A or D
        useReturn = false;
        returnText.SetActive(false);
        allowCubeMovement = true;
    }

    void Update() {
        
        //were not in the tutorial, leave this instance in the case that it ever needs to be loaded again
        if (Instance == null)
            return;

        //check for related input
        CheckInput();

        // Eases toward the target by 8 × deltaTime per frame, about 13% at 60 fps.
        bar.transform.localScale = Vector3.Lerp(bar.transform.localScale, barScales[promptOut], 8f * Time.deltaTime);

        promptPanel.transform.localPosition = Vector3.Lerp(promptPanel.transform.localPosition, promptPositions[promptOut], 8f * Time.deltaTime);
    }

    //tell tutorial this cube was collected
    public void OnCubeCollected(InstalledObject obj) {

        // String compares: ObjectType and ObjectColor must match these names exactly. No branch
        // advances tutorialIndex; each shows the current step's text and locks movement.
        if (obj.ObjectType == "Cube") {

            switch (obj.ObjectColor) {

                case "Pink":
                    promptText.text = tutorialTexts[tutorialIndex];
                    promptOut = 1;
                    //spcial lockout to have user press Move or ajust
                    useReturn = false;
                    allowCubeMovement = false;
                    returnText.SetActive(true);

                    //play particle effects
                    VisualsController.Instance.installedObjectMap[VisualsController.Instance.GreenCubeObject].GetComponentInChildren<ParticleSystem>().Play();
                    VisualsController.Instance.installedObjectMap[VisualsController.Instance.BlueCubeObject].GetComponentInChildren<ParticleSystem>().Play();
                    VisualsController.Instance.installedObjectMap[VisualsController.Instance.YellowCubeObject].GetComponentInChildren<ParticleSystem>().Play();

                    break;

                case "Green":
                    // Green and Blue prompts are skipped for players past the cube steps; Pink and
                    // Yellow always show.
                    if (skipCubes) return;

                    promptText.text = tutorialTexts[tutorialIndex];
                    promptOut = 1;
                    //spcial lockout to have user press Move or ajust
                    allowCubeMovement = false;
                    returnText.SetActive(true);

                    break;

                case "Blue":
                    if (skipCubes) return;

                    promptText.text = tutorialTexts[tutorialIndex];
                    promptOut = 1;
                    //spcial lockout to have user press Move or ajust
                    allowCubeMovement = false;
                    returnText.SetActive(true);

                    break;

                case "Yellow":

                    promptText.text = tutorialTexts[tutorialIndex];
                    promptOut = 1;
                    //spcial lockout to have user press Move or ajust
                    useReturn = false;
                    allowCubeMovement = false;
                    returnText.SetActive(true);

                    break;
            }
        }
    }

    void OnFirstCubePlaced(Cube cube) {

        // White placements never count.
        if (cube.CubeType == CubeType.White)
            return;

        //if we have placed the first cube, continue the tutorial
        if( firstCubePlaced ) {
            // After the first placement, only a Yellow placement advances, once, and then stops
            // listening. Players resumed past step 7 start with firstCubePlaced set, so they only
            // wait for Yellow.
            if( cube.CubeType == CubeType.Yellow ) {
                allowCubeMovement = false;
                returnText.SetActive(false);

                useReturn = false;
                tutorialIndex++;
                Prefs.SetInt("TutorialIndex", tutorialIndex);
                promptText.text = tutorialTexts[tutorialIndex];

                //done with tutorial, unregister this event
                LevelController.Instance.Level.UnregisterCubePlaced(OnFirstCubePlaced);
            }
            return;
        }

        allowCubeMovement = false;

        // The first non-White placement advances one step.
        firstCubePlaced = true;
        tutorialIndex++;
        Prefs.SetInt("TutorialIndex", tutorialIndex);
        promptText.text = tutorialTexts[tutorialIndex];
    }

    void OnFirstReturn() {
        //check if we special case
        if (usedFirstReturn) {
            return;
        }

        // Shows at most once. usedFirstReturn is shared with the step 18 arrival check, so
        // whichever runs first blocks the other.
        allowCubeMovement = false;
        usedFirstReturn = true;
        promptText.text = tutorialTexts[tutorialIndex];
        promptOut = 1;
    }

    public void OnCubeReachedDestination(Cube cube, List<Tile> nTiles) {

        // The first arrival at Z 218 or beyond unlocks rotation. This branch and the first-button
        // branch return early, so the checks below only run on other arrivals.
        if (!atFirstPuzzle && cube.CurrTile.Z >= 218) {
            //first time at puzzle allow rotations and notify player with prompt
            CameraController.Instance.canRotate = true;
            allowCubeMovement = false;
            atFirstPuzzle = true;

            promptText.text = tutorialTexts[tutorialIndex];
            promptOut = 1;
            return;
        }
        else if (!pressedFirstButton && cube.CurrTile.VisibleType == TileType.Button) {
            allowCubeMovement = false;
            pressedFirstButton = true;

            promptText.text = tutorialTexts[tutorialIndex];
            promptOut = 1;
            return;
        }
        
        // Uses an exact float comparison, so only a cube at Z exactly 277 during step 18 triggers
        // this.
        if( tutorialIndex == 18 && (cube.Z == 277f )) {

            //check if we special case
            if (usedFirstReturn) {
                return;
            }

            usedFirstReturn = true;
            promptText.text = tutorialTexts[tutorialIndex];
            promptOut = 1;

            cube.UnregisterCubeAtDestCallback(OnCubeReachedDestination);
        }
        

        //base case of when we run into a wall on first move
        if (tutorialIndex == 0 && !useReturn) {
            promptOut = 0;
            useReturn = false;
            tutorialIndex++;
            Prefs.SetInt("TutorialIndex", tutorialIndex);
        }
    }

    //allows user to proceed with specific input
    void CheckInput() {

        //first prompt thing
        if (promptOut == 1 && tutorialIndex == 1) {
            // At step 1 with the prompt out, A or D unlocks rotation and movement, hides the
            // prompt and re-enables Return. The branches are exclusive, so at most one step
            // advances per frame.
            if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.D)) {
                CameraController.Instance.canRotate = true;
                allowCubeMovement = true;
                tutorialIndex++;
                Prefs.SetInt("TutorialIndex", tutorialIndex);
                promptOut = 0;
                returnText.SetActive(true);
                useReturn = true;
            }
        }
        //rotations to make tower vertical
        else if(tutorialIndex == 4 && Input.GetKeyDown(KeyCode.X)) {
            tutorialIndex++;
            Prefs.SetInt("TutorialIndex", tutorialIndex);
            promptText.text = tutorialTexts[tutorialIndex];
        }
        //cube activation
        else if(tutorialIndex == 5 && Input.GetKeyDown(KeyCode.S)) {
            allowCubeMovement = true;
            tutorialIndex++;
            Prefs.SetInt("TutorialIndex", tutorialIndex);
            promptText.text = tutorialTexts[tutorialIndex];

        }
        //color swapping
        else if (tutorialIndex == 7 && Input.GetKeyDown(KeyCode.Space)) {
            returnText.SetActive(true);
            useReturn = true;
            tutorialIndex++;
            Prefs.SetInt("TutorialIndex", tutorialIndex);
            promptText.text = tutorialTexts[tutorialIndex];
        }
        //cube return movement
        else if(tutorialIndex == 12 && Input.GetKeyDown(KeyCode.Space)) {
            // Step 12 only re-enables movement; it does not advance.
            allowCubeMovement = true;
        }
        //cube return stack pickup
        else if(tutorialIndex == 13 && Input.GetKeyDown(KeyCode.C )) {
            tutorialIndex++;
            Prefs.SetInt("TutorialIndex", tutorialIndex);
            promptText.text = tutorialTexts[tutorialIndex];
        }
        //cube move after return
        else if( tutorialIndex == 16 && Input.GetKeyDown(KeyCode.F )) {
            CubeReturn.Instance.canReturn = true;
            allowCubeMovement = true;
            tutorialIndex++;
            Prefs.SetInt("TutorialIndex", tutorialIndex);
            promptText.text = tutorialTexts[tutorialIndex];
        }
        //cube stack return unlock
        else if(tutorialIndex == 17 && Input.GetKeyDown(KeyCode.R )) {
            allowCubeMovement = true;
            returnText.SetActive(true);
            useReturn = true;
        
            tutorialIndex++;
            Prefs.SetInt("TutorialIndex", tutorialIndex);
            promptOut = 0;
        }
        //various sections lockout
        //check for enter key hit while in front of prompt
        else if (Input.GetKeyDown(KeyCode.Return) && promptOut == 1) {
            
            //first ever cube activation
            if (tutorialIndex == 3 || tutorialIndex == 11) {
                // Step 11 is where players resumed past step 7 start, so they also get activation
                // from this branch.
                CubeActivation.Instance.canActivate = true;
                returnText.SetActive(false);

                tutorialIndex++;
                Prefs.SetInt("TutorialIndex", tutorialIndex);
                promptText.text = tutorialTexts[tutorialIndex];
                return;
            }
            //first cube return
            else if(tutorialIndex == 14) {
                returnText.SetActive(true);
                allowCubeMovement = true;

                tutorialIndex++;
                Prefs.SetInt("TutorialIndex", tutorialIndex);
                promptText.text = tutorialTexts[tutorialIndex];
                return;
            }
            //second cube return
            else if(tutorialIndex == 15) {
                returnText.SetActive(false);
                allowCubeMovement = true;

                tutorialIndex++;
                Prefs.SetInt("TutorialIndex", tutorialIndex);
                promptText.text = tutorialTexts[tutorialIndex];
                return;
            }

            //if we apply our lockout, dont move to back of prompt
            if ( !useReturn) return;

            // Generic dismissal for every other step while Return is allowed.
            allowCubeMovement = true;
            promptOut = 0;
            tutorialIndex++;
            Prefs.SetInt("TutorialIndex", tutorialIndex);
        }
    }
}
