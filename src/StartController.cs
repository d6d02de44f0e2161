/*
 * Runs the start screen. It grows a line, then preloads pooled tiles in batches of 50, one batch
 * per frame. A key press other than a mouse button or Escape hides the credits button, changes
 * client state and starts LoadLevel. LoadLevel waits until 3000 tiles are pooled, then loads build
 * scene 1 asynchronously. When the load is done, OnGUI destroys this object. Awake keeps this
 * object, the audio controller, tile parent and prefab across the load so the pool survives.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class StartController : MonoBehaviour {

    public static StartController Instance { get; protected set; }
    [SerializeField]
    private Transform line;
    [SerializeField]
    private GameObject audioController;
    [SerializeField]
    private GameObject tileParent;
    [SerializeField]
    private GameObject tilePrefab;
    [SerializeField]
    private GameObject cube;
    [SerializeField]
    private GameObject prompt;
    private AsyncOperation Async;
    private bool loading;
    private int tileCount;
    void Awake()
    {
        // Resets time scale so WaitForSeconds and the deltaTime blends below advance.
        Time.timeScale = 1;
        DontDestroyOnLoad(this.gameObject);
        DontDestroyOnLoad(audioController);
        DontDestroyOnLoad(tileParent);
        DontDestroyOnLoad(tilePrefab);
    }

    // Use this for initialization
    void Start () {
        Cursor.visible = true;
        Debug.Log("Perso version: 1.0.0");
        CloudXML.ReadFile();
        StartCoroutine(GrowLine());
    }

    void Update()
    {
        // anyKeyDown also fires for mouse buttons, which are filtered out next. The loading flag
        // stops a second press from starting another load.
        if(!loading && Input.anyKeyDown)
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
                return;
            }
            else if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2) ) { return; }

            loading = true;
            GameObject.Find("Open Credits Button").SetActive(false);
            PersoClient.Instance.ChangeState();

            StartCoroutine(LoadLevel(1));
        }
    }

    void OnGUI()
    {
        if (Async != null && Async.isDone)
        {
            // Clearing Async first means Destroy is requested only once.
            Async = null;
            Destroy(this.gameObject);
        } 
    }
    IEnumerator LoadTiles()
    {
        tileCount = 0;
        // 3100 tiles take 62 batches. LoadLevel resumes after the 60th batch, so the last two
        // batches overlap the scene load.
        while (tileCount < 3100)
        {
            ObjectPool.Preload(tilePrefab, 50, tileParent.transform);
            tileCount += 50;
            yield return null;
        }
    }
    IEnumerator LoadLevel(int index)
    {
        prompt.SetActive(false);
        cube.SetActive(true);
        // Before GrowLine finishes, tileCount is still 0, so a key press waits here until
        // preloading has reached 3000.
        while(tileCount < 3000)
        {
            yield return null;
        }
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        Async = SceneManager.LoadSceneAsync(index);
        yield return Async;


    }
    IEnumerator GrowLine()
    {
        yield return new WaitForSeconds(1);
        // After a one-second pause, the scale closes 5 × deltaTime of the gap each frame until x
        // passes 0.95, and then tile preloading starts.
        while (line.localScale.x < 0.95f)
        {
            line.localScale = Vector3.Lerp(line.localScale, Vector3.one, 5 * Time.deltaTime);
            yield return null;
        }
        StartCoroutine(LoadTiles());
    }
}
