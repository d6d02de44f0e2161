/*
 * Plays the game's sound effects, menu clicks, a drifting background static and a shuffled
 * background-music playlist. It loads its clips from Resources when it starts, and looks up its
 * scene audio sources once "Level 0" loads. Sound-effect calls find the AudioSource on a cube or
 * tile through the visuals controllers' maps and play a one-shot at SoundEffectsVolume. The
 * playlist alternates between two sources so tracks can overlap while they fade. PlayTrackList
 * queues the next track, and PlayClip, PlayLoop and the fade coroutines shape each source's
 * volume. Setting playPlaylist to false ends the playlist so that the zone-99 or final track can
 * take over.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioController : MonoBehaviour
{
    public static AudioController Instance { get; protected set; } // Singleton

    [HideInInspector]
    public AudioSource cubeSource;

    private Dictionary<Tile, GameObject> tileMap
    {
        get { return VisualsController.Instance.tileGameObjectMap; }
    }

    private Dictionary<Cube, GameObject> cubeMap
    {
        get { return CubeVisualsController.Instance.cubeMap; }
    }

    private Cube currentCube
    {
        get { return CubeController.Instance.CurrentCube; }
    }

    private Dictionary<string, AudioClip> audioClipMap;
    private List<AudioClip> backgroundTracks;

    [SerializeField]
    private AudioSource backgroundStaticSource;
    private float staticTimer;
    private float staticVolume;
    private float staticPitch;
    private float staticStereo;

    [SerializeField]
    private AudioSource backgroundTrackSource;
    [SerializeField]
    private AudioSource backgroundSecondSource;
    [SerializeField]
    private AudioSource menuSource;
    private AudioClip menuClick;
    private AudioClip menuSlide;

    /// <summary>
    /// Target level for music and static. 0 silences the playlist, and going from 0 to above 0
    /// restarts it.
    /// </summary>
    private float backgroundVolume = 1.0f;
    public float BackgroundVolume
    {
        get { return backgroundVolume; }
        set
        {
            // StopAllCoroutines at 0 halts the playlist chain, so a new playlist must be built
            // when volume comes back, except in zones 99 and 100, which have their own track.
            if (value > 0 && backgroundVolume == 0 && Prefs.GetInt("Current_Zone") != 99 && Prefs.GetInt("Current_Zone") != 100)
                FillPlaylist();
            backgroundVolume = value;
            backgroundTrackSource.volume = value;
            backgroundSecondSource.volume = value;
            if (value == 0)
            {
                backgroundTrackSource.Stop();
                backgroundSecondSource.Stop();
                StopAllCoroutines();
            }
        }
    }

    private float soundEffectsVolume;
    public float SoundEffectsVolume
    {
        get { return soundEffectsVolume; }
        set { soundEffectsVolume = value; }
    }

    public bool playBackgroundAudio;
    public bool playSoundEffects;

    private bool loaded;

    /// <summary>
    /// A second instance logs an error and returns before subscribing, so only the first one
    /// receives scene events.
    /// </summary>
    private void OnEnable()
    {
        if (Instance != null) { Debug.LogError("-- AudioController -- You cannot have two of these"); return; }
        Instance = this;

        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    /// <summary>
    /// Runs its setup only for "Level 0" and then unsubscribes, so the sources are found and the
    /// playlist started once. Setting loaded lets Update drive the static loop.
    /// </summary>
    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "Level 0") { return; }

        backgroundStaticSource = GameObject.Find("Orb").GetComponent<AudioSource>();
        backgroundTrackSource = GameObject.Find("Background Audio").GetComponent<AudioSource>();
        backgroundSecondSource = GameObject.Find("Second Source").GetComponent<AudioSource>();
        menuSource = GameObject.Find("Menu Container").GetComponent<AudioSource>();

        MenuControl.Instance.RegisterOnNavigation(OnMenuNavigation);
        loaded = true;
        FillPlaylist();

        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    private void Start()
    {
        backgroundTracks = new List<AudioClip>();
        StartCoroutine(LoadResources());
    }

    private void Update()
    {
        if (!loaded) { return; }

        StaticLoop();
    }

    /// <summary>
    /// Loads clips one at a time, yielding a frame while each request is pending. Effects are keyed
    /// by their resource name. The tracks fill backgroundTracks in order: loop_0 and loop_1 at
    /// indices 0–1, then sound_0 to sound_13 at 2–15, 16 in all.
    /// </summary>
    private IEnumerator LoadResources()
    {
        ResourceRequest req = new ResourceRequest();

        audioClipMap = new Dictionary<string, AudioClip>();
        string[] names = { "Activate_Cubes_Clip", "Button_Depress_Clip", "Button_Press_Clip", "Cube_Dropped_Clip",
            "Cube_Moved_Clip", "Deactivate_Cubes_Clip", "In_Clip", "Out_Clip", "Pickup_Cube_Clip", "Place_Cube_Clip",
            "Camera_Rotate_Clip", "Cube_Death_Drop_Clip", "Cube_Falling_Clip", "Invalid_Move_Clip" };

        for (int i = 0; i < names.Length; i++)
        {
            req = Resources.LoadAsync<AudioClip>("Audio/Sound Effects/" + names[i]);
            while (!req.isDone)
            {
                yield return 0;
            }
            audioClipMap.Add(names[i], req.asset as AudioClip);
            req = null;
        }

        yield return new WaitForEndOfFrame();

        for (int i = 0; i < 2; i++)
        {
            req = Resources.LoadAsync<AudioClip>("Audio/Background Tracks/loop_" + i);
            while (!req.isDone)
            {
                yield return 0;
            }
            backgroundTracks.Add(req.asset as AudioClip);
            req = null;
        }

        for (int i = 0; i < 14; i++)
        {
            req = Resources.LoadAsync<AudioClip>("Audio/Background Tracks/sound_" + i);
            while (!req.isDone)
            {
                yield return 0;
            }
            backgroundTracks.Add(req.asset as AudioClip);
            req = null;
        }

        // The two menu clips are loaded synchronously.
        menuClick = Resources.Load("Audio/Sound Effects/Menu_Click") as AudioClip;
        menuSlide = Resources.Load("Audio/Sound Effects/Menu_Slide") as AudioClip;
    }

    public void OnCurrentCubeChanged()
    {
        cubeSource = cubeMap[currentCube].GetComponent<AudioSource>();
    }

    public void OnCubeMoved(Cube cube)
    {
        if (cubeSource == null) { cubeSource = cubeMap[currentCube].GetComponent<AudioSource>(); }
        if (cube == currentCube)
        {
            cubeSource.volume = SoundEffectsVolume;
            cubeSource.PlayOneShot(audioClipMap["Cube_Moved_Clip"]);
        }

        // OnZone99Entered returns at once unless the current cube is far enough along Z. After it
        // succeeds, playPlaylist is false and this check stops calling it.
        if (playPlaylist && cube.ZoneIndex == 99)
            OnZone99Entered();
    }

    public void OnInvalidMove(Cube cube)
    {
        if (cubeSource == null) { cubeSource = cubeMap[currentCube].GetComponent<AudioSource>(); }
        if (cube == currentCube)
        {
            cubeSource.volume = SoundEffectsVolume;
            cubeSource.PlayOneShot(audioClipMap["Invalid_Move_Clip"]);
        }
    }

    public void OnCubeDropped(Cube droppedCube)
    {
        cubeMap[droppedCube].GetComponent<AudioSource>().volume = SoundEffectsVolume;
        cubeMap[droppedCube].GetComponent<AudioSource>().PlayOneShot(audioClipMap["Cube_Dropped_Clip"]);
    }

    public void PlayOutClip(Cube cube)
    {
        cubeMap[cube].GetComponent<AudioSource>().volume = SoundEffectsVolume;
        cubeMap[cube].GetComponent<AudioSource>().PlayOneShot(audioClipMap["Out_Clip"]);
    }

    public void PlayInClip(Cube cube)
    {
        cubeMap[cube].GetComponent<AudioSource>().volume = SoundEffectsVolume;
        cubeMap[cube].GetComponent<AudioSource>().PlayOneShot(audioClipMap["In_Clip"]);
    }

    public void OnButtonPressed(Tile tile)
    {
        if (tileMap[tile] != null)
        {
            tileMap[tile].GetComponent<AudioSource>().volume = SoundEffectsVolume;
            tileMap[tile].GetComponent<AudioSource>().PlayOneShot(audioClipMap["Button_Press_Clip"]);
        }
    }

    public void OnButtonReleased(Tile tile)
    {
        if (tileMap[tile] != null)
        {
            tileMap[tile].GetComponent<AudioSource>().volume = SoundEffectsVolume;
            tileMap[tile].GetComponent<AudioSource>().PlayOneShot(audioClipMap["Button_Depress_Clip"]);
        }
    }

    public void OnCubesActivated()
    {
        cubeSource.volume = SoundEffectsVolume;
        cubeSource.PlayOneShot(audioClipMap["Activate_Cubes_Clip"]);
    }

    public void OnCubesDeactivated()
    {
        cubeSource.volume = SoundEffectsVolume;
        cubeSource.PlayOneShot(audioClipMap["Deactivate_Cubes_Clip"]);
    }

    public void OnCubePlaced()
    {
        cubeSource.volume = SoundEffectsVolume;
        cubeSource.PlayOneShot(audioClipMap["Place_Cube_Clip"]);
    }

    public void OnCubePickup()
    {
        cubeSource.volume = SoundEffectsVolume;
        cubeSource.PlayOneShot(audioClipMap["Pickup_Cube_Clip"]);
    }

    public void OnCameraRotate()
    {
        cubeSource.volume = SoundEffectsVolume;
        cubeSource.PlayOneShot(audioClipMap["Camera_Rotate_Clip"]);
    }

    /// <summary>
    /// Uses Play with an assigned clip rather than PlayOneShot, so that OnWhiteCubeRespawn's Stop
    /// can cut the falling sound off.
    /// </summary>
    public void OnWhiteCubeDeath()
    {
        cubeSource.volume = SoundEffectsVolume;
        cubeSource.clip = audioClipMap["Cube_Falling_Clip"];
        cubeSource.Play();
    }

    /// <summary>
    /// Does not set volume, so the one-shot plays at whatever volume the source was last given.
    /// </summary>
    public void OnWhiteCubeRespawn()
    {
        cubeSource.Stop();
        cubeSource.PlayOneShot(audioClipMap["Cube_Death_Drop_Clip"]);
    }

    public void OnEnemySpawn(AudioSource source)
    {
        source.volume = SoundEffectsVolume;
        source.clip = audioClipMap["Cube_Falling_Clip"];
        source.Play();
    }

    public void OnEnemyLand(AudioSource source)
    {
        source.volume = SoundEffectsVolume;
        source.PlayOneShot(audioClipMap["Cube_Death_Drop_Clip"]);
    }

    public void OnEnemyMove(AudioSource source)
    {
        // Enemy moves play at half the effect volume.
        source.volume = SoundEffectsVolume / 2.0f;
        source.PlayOneShot(audioClipMap["Cube_Moved_Clip"]);
    }

    public void OnEnemyElevator(AudioSource source)
    {
        source.volume = SoundEffectsVolume;
        source.PlayOneShot(audioClipMap["Out_Clip"]);
    }

    /// <summary>
    /// Every 2 seconds it picks new targets: volume between BackgroundVolume − 0.2 (clamped at 0)
    /// and BackgroundVolume, pitch 0.8–1.2, and pan ±0.2. Each frame the source eases toward them
    /// by 0.8·deltaTime of the gap, about 1.3% per frame at 60 fps, so changes drift slowly.
    /// </summary>
    private void StaticLoop()
    {
        staticTimer += Time.deltaTime;

        if (staticTimer >= 2.0f)
        {
            staticVolume = Random.Range(Mathf.Clamp(BackgroundVolume - 0.2f, 0.0f, 1.0f), BackgroundVolume);
            staticPitch = Random.Range(0.8f, 1.2f);
            staticStereo = Random.Range(-0.2f, 0.2f);
            staticTimer = 0.0f;
        }

        backgroundStaticSource.volume = Mathf.Lerp(backgroundStaticSource.volume, staticVolume, 0.8f * Time.deltaTime);
        backgroundStaticSource.pitch = Mathf.Lerp(backgroundStaticSource.pitch, staticPitch, 0.8f * Time.deltaTime);
        backgroundStaticSource.panStereo = Mathf.Lerp(backgroundStaticSource.panStereo, staticStereo, 0.8f * Time.deltaTime);
    }

    /// <summary>
    /// Zones 99 and 100 skip the playlist and hand over to the zone-99 track after 2 s.
    /// </summary>
    private void FillPlaylist()
    {
        if (Prefs.GetInt("Current_Zone") == 99 || Prefs.GetInt("Current_Zone") == 100)
        {
            Invoke("OnZone99Entered", 2.0f);
            return;
        }

        playlistOrder = new List<int>();

        // Integer division sets the playlist length from the zone. For example, zone 4 gives 3 + 2
        // = 5 tracks, indices 0–4, so higher zones reach further into backgroundTracks.
        int length = (3 + Prefs.GetInt("Current_Zone") / 2);

        for (int i = 0; i < length; i++)
        {
            playlistOrder.Add(i);
        }

        // Fisher–Yates shuffle: each slot i swaps with a random slot from i up to the end, so
        // every order is equally likely.
        for (int i = 0; i < length; i++)
        {
            int temp = playlistOrder[i];
            int randomIndex = UnityEngine.Random.Range(i, length);

            playlistOrder[i] = playlistOrder[randomIndex];
            playlistOrder[randomIndex] = temp;
        }

        playlistIndex = 0;
        // Started by name so that StopCoroutine("PlayTrackList") in OnZone99Entered and
        // OnFinalRelicsPlaced can halt it.
        StartCoroutine("PlayTrackList");
    }

    /// <summary>
    /// While true, fades run and loops repeat; once false, they stop early so the final fades and
    /// tracks control the sources.
    /// </summary>
    bool playPlaylist = true;
    private List<int> playlistOrder;
    private int playlistIndex;
    private bool useSecondSource;
    private int loopCount;
    private IEnumerator PlayTrackList()
    {
        AudioSource source;

        // "Level 0" can load before Start or before LoadResources has all 16 tracks, so the
        // playlist waits for them.
        while (backgroundTracks == null || backgroundTracks.Count < 16)
            yield return null;

        // Alternates the two sources on each track, starting with backgroundTrackSource, so the
        // next track starts on the other source while the last one fades.
        if (useSecondSource == false)
        {
            useSecondSource = true;
            source = backgroundTrackSource;
        }
        else
        {
            useSecondSource = false;
            source = backgroundSecondSource;
        }

        loopCount = 0;
       
        // A plain track hands over 1 s before it ends, which matches the FadeOut that PlayClip
        // schedules.
        float waitTime = backgroundTracks[playlistOrder[playlistIndex]].length - 1.0f;

        if (backgroundTracks[playlistOrder[playlistIndex]].name.Contains("loop")) 
        {
            // Loop tracks play loopCount times in all, each repeat starting 5.1 s before the
            // previous one ends. For example, a 30 s clip with loopCount 5 gives (29 + 2)·5 − 5·6
            // = 125 s before the next track.
            loopCount = UnityEngine.Random.Range(5, 10);
            waitTime = (waitTime + 2.0f) * loopCount - (5 * (loopCount + 1));
        }
        
        StartCoroutine(PlayClip(source, backgroundTracks[playlistOrder[playlistIndex]], loopCount));
        yield return new WaitForSeconds(waitTime);

        // After the last shuffled entry, a fresh shuffle starts, so the playlist repeats forever.
        if (playlistIndex == playlistOrder.Count - 1)
        {
            FillPlaylist();
        }
        else
        {
            playlistIndex++;
            StartCoroutine("PlayTrackList");
        }
    }

    /// <summary>
    /// Fading in at 0.08 per second, 0 to 1 takes 12.5 s. If BackgroundVolume is 0, the loop never
    /// runs; it stops when the playlist ends, so the fade-out that ends it can take the source.
    /// </summary>
    private IEnumerator PlayClip(AudioSource source, AudioClip clip, int loopCount)
    {
        source.volume = 0.0f;
        source.clip = clip;
        source.Play();

        // Loop tracks hand their repeats to PlayLoop. Other tracks fade out 1 s before their end.
        if (loopCount > 0)
        {
            StartCoroutine(PlayLoop(source, clip, loopCount));
        }
        else
        {
            StartCoroutine(FadeOut(source, clip.length - 1.0f));
        }

        while (source.volume < BackgroundVolume && playPlaylist)
        {
            source.volume = Mathf.MoveTowards(source.volume, BackgroundVolume, 0.08f * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Each call uses up one repeat. When none remain, it only fades the current source. Otherwise
    /// it fades the current source and, after clip.length − 5.1 s, starts the same clip on the
    /// other source with a fade-in, chaining another call. For example, loopCount 5 from PlayClip
    /// gives four more starts.
    /// </summary>
    private IEnumerator PlayLoop(AudioSource currentSource, AudioClip clip, int loopCount)
    {
        loopCount--;

        if (loopCount == 0)
        {
            StartCoroutine(CrossFadeOut(currentSource, clip.length - 5.1f));
        }
        else
        {
            StartCoroutine(CrossFadeOut(currentSource, clip.length - 5.1f));

            AudioSource source;
            if (useSecondSource == false)
            {
                useSecondSource = true;
                source = backgroundTrackSource;
            }
            else
            {
                useSecondSource = false;
                source = backgroundSecondSource;
            }

            float waitTime = clip.length - 5.1f;

            yield return new WaitForSeconds(waitTime);

            // After the playlist ends, no further repeat is started.
            if (playPlaylist)
            {
                source.volume = 0.0f;
                StartCoroutine(CrossFadeIn(source));
                source.clip = clip;
                source.Play();
                StartCoroutine(PlayLoop(source, clip, loopCount));
            }
        }
    }

    private IEnumerator CrossFadeIn(AudioSource source)
    {
        if (playPlaylist)
        {
            // Lerp only nears the target, so it stops within 0.01 and then snaps to
            // BackgroundVolume.
            while (source.volume < BackgroundVolume - 0.01f)
            {
                // Once the playlist ends, the fade-out that ends it takes the source.
                if (!playPlaylist) { yield break; }
                source.volume = Mathf.Lerp(source.volume, BackgroundVolume, 0.5f * Time.deltaTime);
                yield return null;
            }
            source.volume = BackgroundVolume;
        }
    }

    private IEnumerator CrossFadeOut(AudioSource source, float waitTime)
    {
        // Lerp at 0.5·deltaTime eases the volume out, snapping to 0 once it falls to 0.01 or
        // below. Nothing fades if the playlist has already ended.
        yield return new WaitForSeconds(waitTime);

        if (playPlaylist)
        {
            while (source.volume > 0.01f)
            {
                source.volume = Mathf.Lerp(source.volume, 0.0f, 0.5f * Time.deltaTime);
                yield return null;
            }
            source.volume = 0.0f;
        }
    }

    private IEnumerator FadeOut(AudioSource source, float waitTime)
    {
        AudioClip clip = source.clip;
        yield return new WaitForSeconds(waitTime);

        // Fades only while the source keeps the clip it held when the fade was asked for, so the
        // fades that end the playlist run and none fades a later track. MoveTowards reaches
        // exactly 0, taking 12.5 s from volume 1.
        while (source.volume > 0.0f && source.clip == clip)
        {
            source.volume = Mathf.MoveTowards(source.volume, 0.0f, 0.08f * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Registered with MenuControl once "Level 0" loads. The flag selects the slide clip or the
    /// click clip.
    /// </summary>
    private void OnMenuNavigation(bool slide)
    {
        menuSource.volume = soundEffectsVolume;
        if (slide)
        {
            menuSource.PlayOneShot(menuSlide);
        }
        else
        {
            menuSource.PlayOneShot(menuClick);
        }
    }

    public void OnZone99Entered()
    {
        // Does nothing until the current cube's Z is at least 690, so OnCubeMoved can call it on
        // every zone-99 move.
        if (currentCube.Z < 690.0f)
            return;

        playPlaylist = false;
        StopCoroutine("PlayTrackList");
        // Both playlist sources fade out after 1 s, while PlayZone99Track waits 2 s before taking
        // backgroundTrackSource.
        StartCoroutine(FadeOut(backgroundTrackSource, 1.0f));
        StartCoroutine(FadeOut(backgroundSecondSource, 1.0f));
        StartCoroutine("PlayZone99Track");
    }

    private IEnumerator PlayZone99Track()
    {
        yield return new WaitForSeconds(2.0f);

        backgroundTrackSource.Stop();
        // Index 12 is sound_10, from the load order in LoadResources.
        backgroundTrackSource.clip = backgroundTracks[12];
        backgroundTrackSource.volume = 0.0f;
        backgroundTrackSource.loop = true;
        backgroundTrackSource.Play();

        while (backgroundTrackSource.volume < BackgroundVolume)
        {
            // Fades in at 2 per second, so 0 to 1 takes 0.5 s. The source loops until something
            // stops it.
            backgroundTrackSource.volume = Mathf.MoveTowards(backgroundTrackSource.volume, BackgroundVolume, 2.0f * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Ends the playlist the same way OnZone99Entered does, but starts no track. PlayFinalTrack
    /// starts one separately.
    /// </summary>
    public void OnFinalRelicsPlaced()
    {
        playPlaylist = false;
        StopCoroutine("PlayTrackList");
        StartCoroutine(FadeOut(backgroundTrackSource, 1.0f));
        StartCoroutine(FadeOut(backgroundSecondSource, 1.0f));
    }

    public void PlayFinalTrack()
    {
        backgroundTrackSource.volume = BackgroundVolume;
        // Index 13 is sound_11. It starts at full BackgroundVolume with no fade-in.
        backgroundTrackSource.clip = backgroundTracks[13];
        backgroundTrackSource.Play();
    }
}
