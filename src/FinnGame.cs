/*
 * Runs one play session of a launch-and-fly game. Awake loads tuning values from a JSON game-data
 * text, writes the physics constants into a PlayMaker FSM, and keeps references to the FSM
 * variables for speed, energy and kick power, which other scripts share. The per-frame step
 * methods finnFly, finnCloud and finnPlane integrate speed and move the character. They also spawn
 * pooled bonuses and monsters ahead of it, recycle those left behind, and drive the camera and
 * parallax scroll. NotificationCenter observers handle collisions, sandwiches, transforms,
 * trampolines, new tiles and tutorial hiding. After a crash, a timed sequence shows a record flag,
 * trophy cards and a coin tally, and saves progress to PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DoozyUI;
using System;

public class FinnGame : BGBehaviour
{
    /// <summary>
    /// Frame rate that predictPosition multiplies a time delta by, to turn per-frame speed into a
    /// displacement.
    /// </summary>
    private float baseFPS = 60;
    private Vector3 camCurrentPos;
    private Transform cameraTarget;
    /// <summary>
    /// Local y of the ground in the space of Finn's parent. Altitude, crash tests, spawn heights
    /// and the camera zoom are all measured from it.
    /// </summary>
    public float GroundPosition;
    public Transform finn;
    private Vector3 finnStartPos;
    private ParallaxContainer level;
    private bool zooming = false;
    private Vector3 camStartPos;
    private PlayMakerFSM gameManager;
    private float gravity;
    private float friction;
    private float frictionMinSpeed;
    private float frictionRatio1;
    /// <summary>
    /// Slingshot pull length that zoomSlingshot maps to a camera move. Being static, it keeps its
    /// value across instances and scene loads, so Awake sets it back to zero.
    /// </summary>
    public static float stringLength = 0;
    public GameObject topLeftInfos; //top left corner infos
    public GameObject bottomInfos; //bottom infos
    public GameObject bottomLine;
    public GameObject tower;

    public GameObject kickAnimPrefab;
    public Transform bonusAndMonsters; //parent for bonuses and monsters
    public GameObject bamPrefab;

    /// <summary>
    /// Factor applied to the whole speed vector when a monster is hit outside the CLOUD state, read
    /// from newSpeedOnMonsterHit.
    /// </summary>
    private float new_speed_on_monster_hit;

    private float minCamZ = -750;
    /// <summary>
    /// Example: altitude = round((y - GroundPosition) / 20), so a point 400 units above ground
    /// reads as 20 m.
    /// </summary>
    private float yRatio = 20; //height of 1 meeter in yUnits
    private float altitude = 0;
    /// <summary>
    /// These hold the FSM variable objects themselves, so writing .Value changes what the FSM and
    /// any other reader see.
    /// </summary>
    private HutongGames.PlayMaker.FsmInt currentEnergy, EnergyMax;
    /// <summary>
    /// Per-frame displacement in the local units of Finn's parent. The step methods add it to the
    /// position once per call, with no time scaling.
    /// </summary>
    public HutongGames.PlayMaker.FsmVector2 currentSpeed;
    private HutongGames.PlayMaker.FsmVector2 kickPower;
    /// <summary>
    /// One pool per prefab path from gamedata "prefabs". Spawned items are renamed to their key so
    /// that cleanBonusAndMonsters can find their pool.
    /// </summary>
    private Dictionary<string, ObjectPool> poolsList;
    /// <summary>
    /// Entries with "pos" in metres and optional "text" and "picture". lastTowerIndex points at the
    /// next tower not yet passed.
    /// </summary>
    private List<JSONObject> towersPositions;
    private NotifData notifData;
    /// <summary>
    /// Armed when a tower is passed in updateBottomLine and cleared by checkTower, so each tower is
    /// placed once.
    /// </summary>
    private bool towerChecked = true;
    private float cloudDuration = 0, planeDuration = 0, planeRatio = 0,
        cloudRatio = 0, trampolineRatio = 0, lastTrampolineTime = -10000, trampolineCoolDown = 30;
    private bool trampolineIsActive = false;
    private float cloudSpeedMultiplier, planeSpeedMultiplier, cloudMinSpeed, planeMinSpeed, displaySpeedMultiplier;
    private float globalZCamOffset = 0;
    private bool IsGlobalZCamOffsetActive = true;
    private DragCloudScript dragCloudScript;
    private PlaneControllerScript planeController;
    private GameObject scorePanel;
    private int numMonsters = 0;
    /// <summary>
    /// maxSpeedReached keeps the raw speed magnitude, not the displayed value. maxSpeedAllowed is
    /// scaled by the global PowerRatio in finnFly.
    /// </summary>
    private float maxSpeedReached = 0, maxSpeedAllowed, maxVerticalSpeed;
    private Animator kickAlert;

    //tutos
    private Transform tutos;
    private HideTutoMissions hideTutoMissionsScripts;
    private HideTutoKick hideTutoKickScript;
    private HideTutoPlane hideTutoPlaneScript;
    private HideTutoCloud hideTutoCloudScript;

    public TMPro.TextMeshProUGUI coinsText;
    private GameObject trophyAnimation;
    private List<int> beforeTrophees;
    /// <summary>
    /// While true, every spawn slot becomes a sandwich as long as energy is below maximum. It turns
    /// false once the first one is placed.
    /// </summary>
    private bool firstSandwich = false;
    private bool tutoIsPlaying = false;
    private bool isPaused = false;
    private bool firstLaunch = true;
    private int trampolineNum = 0;
    private float sandwichRatio = 1;
    /// <summary>
    /// Scales the kick returned by kickAss. It becomes 1 half a second after the kick window opens
    /// and 0.2 half a second after it closes.
    /// </summary>
    private float kickMultiplier = 1;
    private Transform checkPoints;
    private int lastTowerIndex = 0;
    private bool endReached = false;
    private bool highPriorityNotifPlaying = false;
    private float lastFlagPos = 0;
    private float bestDistance = 0;
    private int crashCount = 0;
    /// <summary>
    /// True while the low-altitude kick window is open in the finnDown state. It also decides
    /// whether a punch shows its banner.
    /// </summary>
    private bool isKickMultiplierFull = false;
    /// <summary>
    /// Spawning works in batches 5 m wide, starting 10 m ahead of the last generated distance.
    /// checkTower also uses the 10 m look-ahead.
    /// </summary>
    private float distGenerInterv = 5;
    private float aheadDistGener = 10;
    private GameObject trampoline;
    private float planeSine = 0;
    private string finnState;
    /// <summary>
    /// Fraction of the gap between the current and target camera offset that zoomCam closes per
    /// call. Example: 0.1 closes 10% each frame.
    /// </summary>
    private float camSmoothingRatio = 0.1f;
    private Vector3 refVel = Vector2.zero;
    /// <summary>
    /// smoothFollowRatio eases levelSpeed toward the current speed in moveLevel.
    /// smoothedCenterRatio is raised to 0.5 on crash.
    /// </summary>
    public float smoothFollowRatio = 0.05f;
    public float smoothedCenterRatio = 0.02f;
    /// <summary>
    /// The target offset is what camera events request. The current offset is what zoomCam actually
    /// adds to the followed point, and it eases toward the target.
    /// </summary>
    private Vector3 targetCamTargetOffset;
    private Vector3 currentCamTargetOffset;
    private JSONObject gamedata;
    private List<JSONObject> objectsSpawnsData;
    /// <summary>
    /// Distance in metres up to which spawn batches have been triggered. It grows by
    /// distGenerInterv per batch.
    /// </summary>
    private float distGenerated = 0;
    private Vector2 levelSpeed;
    private float distToCenter;

    void Awake()
    {
        // The ads controller may be absent in a scene, so the callback is only subscribed when an
        // instance exists. A finished ad resumes the game.
        if (AdsController.Instance) {
            AdsController.Instance.AdFinished += AdFinished;
        }
        tutoIsPlaying = false;

        // Motion is added once per frame with no deltaTime, so the frame rate sets the game speed.
        // For that reason it is pinned to 60.
        Application.targetFrameRate = 60;
        distToCenter = 0;
        crashCount = 0;
        // stringLength is static, and the other fields are set again here so that a reloaded scene
        // starts a run from the same values.
        stringLength = 0;
        globalZCamOffset = 0;
        IsGlobalZCamOffsetActive = true;
        camSmoothingRatio = 0.1f;
        towerChecked = true;
        lastTrampolineTime = -10000;
        trampolineCoolDown = 30;

        checkPoints = bottomLine.transform.Find("checkPoints");
        lastTowerIndex = 0;
        numMonsters = 0;
        maxSpeedReached = 0;
        endReached = false;

        // Each registration names a notification; handlers with matching names follow in this
        // class.
        NotificationCenter.DefaultCenter.AddObserver(this, ParallaxPlan.NEW_TILE);
        NotificationCenter.DefaultCenter.AddObserver(this, GameEvents.FOE_COLLISION);
        NotificationCenter.DefaultCenter.AddObserver(this, GameEvents.CLOUD_TRANSFORM);
        NotificationCenter.DefaultCenter.AddObserver(this, GameEvents.PLANE_TRANSFORM);
        NotificationCenter.DefaultCenter.AddObserver(this, GameEvents.HIT_TRAMPOLINE);
        NotificationCenter.DefaultCenter.AddObserver(this, GameEvents.EAT_SANDWICH);

        //tutos
        NotificationCenter.DefaultCenter.AddObserver(this, "showTutoLaunch");
        NotificationCenter.DefaultCenter.AddObserver(this, "hideTutoLaunch");
        NotificationCenter.DefaultCenter.AddObserver(this, "hideTutoKick");
        NotificationCenter.DefaultCenter.AddObserver(this, "hideTutoCloud");
        NotificationCenter.DefaultCenter.AddObserver(this, "hideTutoPlane");
        NotificationCenter.DefaultCenter.AddObserver(this, "hideTutoMissions");

        // camStartPos is the rest position that zoomSlingshot interpolates away from.
        camStartPos = Camera.main.transform.localPosition;
        camCurrentPos = Camera.main.transform.localPosition;

        gameManager = GameObject.Find("GameManager").GetComponent<PlayMakerFSM>();
        level = transform.Find("level").GetComponent<ParallaxContainer>();
        level.scrollX = 0;
        level.scrollY = 0;
        altitude = 0;
        poolsList = new Dictionary<string, ObjectPool>();

        // The tuning JSON comes from a text lookup under the key gameData. Only maxSpeed and
        // maxVerticalSpeed are optional, with fallbacks of 97 and 10; the other fields read here
        // are expected to be present.
        gamedata = new JSONObject(Trad.GetGDText("gameData"));
        objectsSpawnsData = gamedata["objectsSpawns"].list;
        new_speed_on_monster_hit = gamedata["newSpeedOnMonsterHit"].n;
        cloudSpeedMultiplier = gamedata["cloudSpeedMultiplier"].n;
        planeSpeedMultiplier = gamedata["planeSpeedMultiplier"].n;
        displaySpeedMultiplier = gamedata["displaySpeedMultiplier"].n;
        cloudMinSpeed = gamedata["cloudMinSpeed"].n;
        planeMinSpeed = gamedata["planeMinSpeed"].n;
        if (gamedata.HasField("maxSpeed"))
        {
            maxSpeedAllowed = gamedata["maxSpeed"].n;
        }
        else
        {
            maxSpeedAllowed = 97;
        }

        if (gamedata.HasField("maxVerticalSpeed"))
        {
            maxVerticalSpeed = gamedata["maxVerticalSpeed"].n;
        }
        else
        {
            maxVerticalSpeed = 10;
        }

        // Each chained assignment writes the same value both to the FSM variable and to the local
        // field that finnFly reads.
        gameManager.Fsm.Variables.GetFsmFloat("BASE_SPEED").Value = gamedata["baseSpeed"].n;
        gameManager.Fsm.Variables.GetFsmFloat("GRAVITY").Value = gravity = gamedata["gravity"].n;
        gameManager.Fsm.Variables.GetFsmFloat("FRICTION").Value = friction = gamedata["friction"].n;
        gameManager.Fsm.Variables.GetFsmFloat("FRICTION_MIN_SPEED").Value = frictionMinSpeed = gamedata["frictionMinSpeed"].n;
        gameManager.Fsm.Variables.GetFsmFloat("FRICTION_RATIO_1").Value = frictionRatio1 = gamedata["frictionRatio1"].n;
        currentEnergy = gameManager.Fsm.Variables.GetFsmInt("currentEnergy");
        EnergyMax = PlayMakerGlobals.Instance.Variables.GetFsmInt("EnergyMax");
        currentSpeed = gameManager.Fsm.Variables.GetFsmVector2("currentSpeed");
        kickPower = gameManager.Fsm.Variables.GetFsmVector2("KICK_POWER");
        // kickPower is a two-element JSON array [x, y] stored as the FSM's KICK_POWER vector.
        kickPower.Value = new Vector2(gamedata["kickPower"][0].n, gamedata["kickPower"][1].n);

        towersPositions = gamedata["towersPositions"].list;
        // Shows only the finnRoll child of finnStates and records the state string that the
        // movement code compares against.
        setFinnState("finnRoll");
    }

    public void updateGameData()
    {
    }

    public void resetCoins()
    {
        // Zeroes the saved coin balance that showScore and addTrophyCoins add to.
        PlayerPrefs.SetInt("userBalance", 0);
    }

    public void AdFinished() => resumeGame();

    /// <summary>
    /// Losing focus pauses the game unless it is already paused or the FSM is in CRASHED, where the
    /// end sequence runs instead.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (gameManager.Fsm.ActiveStateName == "CRASHED")
        {
            return;
        }
        if (!hasFocus && !isPaused)
        {
            setPause();
        }
    }

    /// <summary>
    /// The first callback is skipped through firstLaunch. After that, only a pause that arrives
    /// while the game is not yet paused opens the pause screen.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (gameManager.Fsm.ActiveStateName == "CRASHED")
        {
            return;
        }
        if (!firstLaunch)
        {
            if (pauseStatus && isPaused != pauseStatus)
            {
                setPause();
            }
        }
        firstLaunch = false;
    }

    /// <summary>
    /// While a tutorial is showing, nothing happens. Time.timeScale 0 halts Invoke timers and
    /// WaitForSeconds, but per-frame calls continue, hence the isPaused checks in the step methods.
    /// </summary>
    public void setPause()
    {
        if (!tutoIsPlaying)
        {
            isPaused = true;
            Time.timeScale = 0;
            UIManager.ShowUiElement("PauseScreen", "HUD");
        }
    }

    public void resumeGame()
    {
        // Clears the flag that the step methods check, and restores normal time.
        isPaused = false;
        Time.timeScale = 1;
        UIManager.HideUiElement("PauseScreen", "HUD");
    }

    public void goToHome()
    {
        // Time is restored before the menu loads so the next scene does not start frozen. Bonus
        // energy from this run is also cleared.
        Time.timeScale = 1;
        resetEnergyMax();
        UIManager.SendGameEvent("LoadSceneAsync_Name_MainMenu");
    }

    void Start()
    {
        // A missing key defaults to 1, meaning the first sandwich has not been seen yet.
        // spawnObject stores 2 once it places one.
        firstSandwich = PlayerPrefs.GetInt("firstSandwich", 1) == 1;
        Time.timeScale = 1;
        notifData = FindObjectOfType<NotifData>();
        level.updateParallax();
        tower.SetActive(false);
        // The trail stays hidden until launchFinnGame turns it on.
        finn.transform.Find("trail").gameObject.SetActive(false);
        kickAlert = finn.transform.Find("finnStates").Find("finnDown").Find("kickAlert").GetComponent<Animator>();

        cameraTarget = finn;

        // The control and tutorial scripts are looked up once and disabled. They are enabled only
        // while a transform or its tutorial is active.
        dragCloudScript = FindObjectOfType<DragCloudScript>();
        dragCloudScript.enabled = false;
        planeController = FindObjectOfType<PlaneControllerScript>();
        planeController.enabled = false;

        hideTutoPlaneScript = FindObjectOfType<HideTutoPlane>();
        hideTutoPlaneScript.enabled = false;
        hideTutoCloudScript = FindObjectOfType<HideTutoCloud>();
        hideTutoCloudScript.enabled = false;
        hideTutoKickScript = FindObjectOfType<HideTutoKick>();
        hideTutoKickScript.enabled = false;
        hideTutoMissionsScripts = FindObjectOfType<HideTutoMissions>();
        hideTutoMissionsScripts.enabled = false;

        scorePanel = GameObject.Find("HUDCanvas").transform.Find("ScorePanel").gameObject;
        tutos = GameObject.Find("HUDCanvas").transform.Find("tutos");
        // All tutorial panels start hidden; Start or the tutorial triggers show one at a time.
        for (var i = 0; i < tutos.childCount; i++)
        {
            tutos.GetChild(i).gameObject.SetActive(false);
        }

        scorePanel.SetActive(true);

        //Prefabs
        for (var i = 0; i < gamedata["prefabs"].list.Count - 1; i += 2)
        {
            string path = gamedata["prefabs"][i].str;
            var count = (int)gamedata["prefabs"][i + 1].n;

            // The loaded prefab is instantiated under bonusAndMonsters and given the path as its
            // name before it is handed to the pool.
            GameObject prefab = Instantiate(Resources.Load<GameObject>("Prefabs/MainGame/" + path), bonusAndMonsters);
            prefab.name = path;
            if (prefab != null)
            {
                poolsList[path] = new ObjectPool(prefab, count, bonusAndMonsters);
            }
        }

        // Saved upgrade levels are applied through the same setters the debug toggles call. Each
        // level must be a valid index into its gamedata upgrades array.
        setEnergyMax(PlayerPrefs.GetInt("energyMax", 0));
        setPowerGaugeSpeed(PlayerPrefs.GetInt("powerGaugeSpeed", 0));
        setSandwich(PlayerPrefs.GetInt("sandwich", 0));
        setCloudLevel(PlayerPrefs.GetInt("cloud", 0));
        setTrampoline(PlayerPrefs.GetInt("trampoline", 0));
        setPlane(PlayerPrefs.GetInt("plane", 0));


        //display Active levels
        Transform upgrades = GameObject.Find("HUDCanvas").transform.Find("DEBUG_PANEL").Find("DebugButtons");
        if (upgrades)
        {
            // The toggle whose child index equals the saved level is switched on, mirroring the
            // current upgrade.
            upgrades.Find("SandwichToggleGroup").GetComponentsInChildren<UnityEngine.UI.Toggle>()[PlayerPrefs.GetInt("sandwich", 0)].isOn = true;
            upgrades.Find("PowerGaugeSpeedToggleGroup").GetComponentsInChildren<UnityEngine.UI.Toggle>()[PlayerPrefs.GetInt("powerGaugeSpeed", 0)].isOn = true;
            upgrades.Find("EnergyMaxToggleGroup").GetComponentsInChildren<UnityEngine.UI.Toggle>()[PlayerPrefs.GetInt("energyMax", 0)].isOn = true;
            upgrades.Find("CloudToggleGroup").GetComponentsInChildren<UnityEngine.UI.Toggle>()[PlayerPrefs.GetInt("cloud", 0)].isOn = true;
            upgrades.Find("TrampolineToggleGroup").GetComponentsInChildren<UnityEngine.UI.Toggle>()[PlayerPrefs.GetInt("trampoline", 0)].isOn = true;
            upgrades.Find("PlaneToggleGroup").GetComponentsInChildren<UnityEngine.UI.Toggle>()[PlayerPrefs.GetInt("plane", 0)].isOn = true;
        }

        //tuto
        if (PlayerPrefs.GetInt("tuto_launch", 0) == 0)
        {
            showTutoLaunch();
        }
        else if (PlayerPrefs.GetInt("tuto_missions", 0) == 0)
        {
            PlayerPrefs.SetInt("tuto_missions", 1);
            hideTutoMissionsScripts.enabled = true;
            tutoIsPlaying = true;
            tutos.Find("missions").gameObject.SetActive(true);
        }

        //best distance
        lastFlagPos = PlayerPrefs.GetFloat("lastFlagPos", 0);
        bestDistance = PlayerPrefs.GetFloat("bestDistance", 0);
        GameObject.Find("BestDistanceFlag").transform.position = new Vector3(-10000.0f, 0.0f, 0.0f);
        GameObject.Find("BestDistanceFlag").transform.GetChild(0).GetComponent<Animator>().enabled = false;
        // The Best marker on the bottom line starts at the farthest marker position saved by the
        // previous showScore.
        bottomLine.transform.Find("Best").localPosition = new Vector3(lastFlagPos, bottomLine.transform.Find("Best").localPosition.y, 0);

        //Trophees
        trophyAnimation = scorePanel.transform.parent.Find("TrophyAnimation").gameObject;
        trophyAnimation.SetActive(false);
        beforeTrophees = TropheesManager.getTropheesList();
    }

    public void showTutoLaunch()
    {

        // The guard lets the showTutoLaunch notification do nothing once the launch tutorial has
        // been completed.
        if (PlayerPrefs.GetInt("tuto_launch", 0) == 0)
        {
            tutos.Find("launch").gameObject.SetActive(true);
            tutoIsPlaying = true;
        }
    }

    public void hideTutoLaunch()
    {
        hideTutos();
    }

    public void hideTutoMissions()
    {
        hideTutos();
        // TUTO_END tells the FSM to leave its tutorial state.
        gameManager.Fsm.Event("TUTO_END");
    }

    public void hideTutoKick()
    {
        PlayerPrefs.SetInt("tuto_kick", 1);
        hideTutos();
        gameManager.Fsm.Event("TUTO_END");
    }

    public void hideTutoPlane()
    {
        // finnPlaneAnim skips scheduling the end of the transform while this tutorial shows, so
        // the plane duration starts counting here instead. endCloudTransform ends either
        // transform.
        PlayerPrefs.SetInt("tuto_plane", 1);
        hideTutos();
        Invoke("endCloudTransform", planeDuration);
        gameManager.Fsm.Event("TUTO_END_PLANE");
    }

    public void hideTutoCloud()
    {
        PlayerPrefs.SetInt("tuto_cloud", 1);
        hideTutos();
        // The cloud duration likewise starts only when its tutorial is dismissed.
        Invoke("endCloudTransform", cloudDuration);
        gameManager.Fsm.Event("TUTO_END_CLOUD");
    }

    private void hideTutos()
    {
        // Clearing tutoIsPlaying lets setPause work again.
        tutoIsPlaying = false;
        for (var i = 0; i < tutos.childCount; i++)
        {
            tutos.GetChild(i).gameObject.SetActive(false);
        }
    }

    //Debug
    public void resetTutos()
    {
        PlayerPrefs.SetInt("tuto_missions", 0);
        PlayerPrefs.SetInt("tuto_launch", 0);
        PlayerPrefs.SetInt("tuto_kick", 0);
        PlayerPrefs.SetInt("tuto_plane", 0);
        PlayerPrefs.SetInt("tuto_cloud", 0);
    }

    public void setSandwich(int i)
    {
        // The level i indexes the sandwich upgrade array. Its ratio scales the sandwich's spawn
        // chance in spawnObject, and 0 removes sandwiches including the first-sandwich override.
        sandwichRatio = gamedata["upgrades"]["sandwich"][i]["ratio"].n;
        PlayerPrefs.SetInt("sandwich", i);
    }

    public void setPowerGaugeSpeed(int i)
    {
        // PowerRatio also scales the speed cap in finnFly.
        PlayMakerGlobals.Instance.Variables.GetFsmFloat("PowerGaugeSpeed").Value = gamedata["upgrades"]["powerGaugeSpeed"][i]["v"].n;
        PlayMakerGlobals.Instance.Variables.GetFsmFloat("PowerRatio").Value = gamedata["upgrades"]["powerGaugeSpeed"][i]["power"].n;
        PlayerPrefs.SetInt("powerGaugeSpeed", i);
    }

    public void setEnergyMax(int i)
    {
        // Example: base value 3 at this level plus a saved BonusEnergy of 2 gives a maximum of 5.
        // setEnergy then fills the current energy to that maximum.
        EnergyMax.Value = (int)gamedata["upgrades"]["energyMax"][i]["v"].n + PlayerPrefs.GetInt("BonusEnergy", 0);
        PlayerPrefs.SetInt("energyMax", i);
        setEnergy(EnergyMax.Value);
    }

    public void setTrampoline(int i)
    {
        // Level 0 turns the trampoline off. Other levels read the bounce factor and cooldown, and
        // only replace the use count when the level has an "n" field.
        if (i == 0)
        {
            trampolineIsActive = false;
        }
        else
        {
            trampolineIsActive = true;
            trampolineRatio = gamedata["upgrades"]["trampoline"][i]["bounce"].n;
            trampolineCoolDown = gamedata["upgrades"]["trampoline"][i]["cd"].n;
            if (gamedata["upgrades"]["trampoline"][i].HasField("n"))
            {
                trampolineNum = (int)gamedata["upgrades"]["trampoline"][i]["n"].n;
            }
        }
        PlayerPrefs.SetInt("trampoline", i);
    }

    public void setCloudLevel(int i)
    {
        cloudDuration = gamedata["upgrades"]["cloud"][i]["duration"].n;
        // cloudDuration is the seconds until endCloudTransform is called; cloudRatio scales the
        // Cloud spawn chance.
        cloudRatio = gamedata["upgrades"]["cloud"][i]["ratio"].n;
        PlayerPrefs.SetInt("cloud", i);
    }

    public void setPlane(int i)
    {
        planeDuration = gamedata["upgrades"]["plane"][i]["duration"].n;
        planeRatio = gamedata["upgrades"]["plane"][i]["ratio"].n;
        PlayerPrefs.SetInt("plane", i);
    }

    public void alertTrophee(float time = 0)
    {
        // Invoke delays the banner so it can wait for an earlier notification, as in
        // updateBottomLine, which delays it 2 s.
        Invoke("delayedTrophee", time);
    }

    private void delayedTrophee()
    {
        // The banner goes through the shared NotifData object: text and picture are set first,
        // then GAME_NOTIFICATION is broadcast.
        if (notifData)
        {
            notifData.notifText = Trad.GetText("banner_trophee");
            notifData.notifPicture = "Trophee";
            broadCastFSMEvent("GAME_NOTIFICATION");
        }
    }

    public void showHideDebug()
    {
        GameObject upgrades = GameObject.Find("HUDCanvas").transform.Find("DEBUG_PANEL").Find("DebugButtons").gameObject;
        if (upgrades)
        {
            // Flips the debug button panel between shown and hidden.
            upgrades.SetActive(!upgrades.activeSelf);
        }
    }

    public void setEnergy(int i)
    {
        // Sets both the maximum and the current energy, and redraws the energy bar when one
        // exists.
        EnergyMax.Value = i;
        currentEnergy.Value = i;
        var fEB = FindObjectOfType<FinnEnergyBar>();
        if (fEB)
        {
            fEB.setTotalEnergy(i);
            fEB.updateEnergy(i);
        }
    }

    public void updateBottomInfo()
    {
        bottomInfos.transform.Find("altitude").GetComponent<UnityEngine.UI.Text>().text = "" + altitude;
        // Example: a speed magnitude of 20 with a display multiplier of 3 shows 60. The raw
        // magnitude is what maxSpeedReached keeps.
        int displaySpeed = (int)Mathf.Round(currentSpeed.Value.magnitude * displaySpeedMultiplier);
        if (currentSpeed.Value.magnitude > maxSpeedReached)
        {
            maxSpeedReached = currentSpeed.Value.magnitude;
        }
        bottomInfos.transform.Find("speed").GetComponent<UnityEngine.UI.Text>().text = "" + displaySpeed;
        // The distance shown is the level scroll in metres, rounded.
        topLeftInfos.transform.Find("distance").GetComponent<UnityEngine.UI.Text>().text = "" + Mathf.Round(level.scrollX);

        updateBottomLine();
    }

    private void resetHighPriority()
    {
        // Invoked after a tower banner, so that kick and punch banners may broadcast again.
        highPriorityNotifPlaying = false;
    }

    public void updateBottomLine()
    {
        // A tower counts as passed once the scroll reaches its pos. All but the last play the
        // princess reward and move lastTowerIndex on. At the last index, endReached is set instead
        // and the index stays put, so the marker math below keeps a valid index.
        if (!endReached && level.scrollX >= towersPositions[lastTowerIndex]["pos"].n)
        {
            if (lastTowerIndex + 1 < towersPositions.Count)
            {
                towerChecked = true;
                // The tower banner blocks others for 2 s. When a princess trophy is also queued at
                // 2 s, the block lasts 4 s so both can play.
                var hideHighPriority = 2f;
                highPriorityNotifPlaying = true;
                if (TropheesManager.savePrincess(lastTowerIndex))
                {
                    alertTrophee(2f);
                    hideHighPriority = 4f;
                }
                sfx("princess", 1);
                sfxWithDelay("kiss", 0.1f, 1);
                // Text and picture are optional per tower. Without them only the sounds and trophy
                // play, with no banner or hearts.
                if (towersPositions[lastTowerIndex].HasField("text"))
                {
                    notifData.notifText = Trad.GetText(towersPositions[lastTowerIndex]["text"].str);
                    notifData.notifPicture = towersPositions[lastTowerIndex]["picture"].str;
                    broadCastFSMEvent("GAME_NOTIFICATION");
                    highPriorityNotifPlaying = true;

                    // The hearts' particle speed follows the horizontal speed, 50 times vx.
                    finn.transform.Find("LoveAnim").GetComponent<ParticleSystem>().startSpeed = currentSpeed.Value.x * 50;
                    finn.transform.Find("LoveAnim").GetComponent<ParticleSystem>().Stop();
                    finn.transform.Find("LoveAnim").GetComponent<ParticleSystem>().Play();
                }
                Invoke("resetHighPriority", hideHighPriority);
                lastTowerIndex++;
            }
            else
            {
                endReached = true;
            }
        }

        // The Finn marker is interpolated between the previous and the next checkpoint. Example:
        // towers at 100 m and 300 m with checkpoints at x 50 and 250, and a scroll of 200 m: k =
        // (200 - 100) / 200 = 0.5, so x = 50 + 200 × 0.5 = 150. Before the first tower both starts
        // are 0.
        var newPos = new Vector3();
        float d1, pos1;
        if (lastTowerIndex - 1 >= 0)
        {
            d1 = towersPositions[lastTowerIndex - 1]["pos"].n;
            pos1 = checkPoints.GetChild(lastTowerIndex - 1).localPosition.x;
        }
        else
        {
            d1 = 0;
            pos1 = 0;
        }

        float d2 = towersPositions[lastTowerIndex]["pos"].n - d1;
        float pos2 = checkPoints.GetChild(lastTowerIndex).localPosition.x - pos1;

        float k = (level.scrollX - d1) / d2;
        k = Mathf.Min(k, 1);
        // On the final segment, k is eased with easeOutQuart, so the marker moves fast early and
        // slows as it nears the last checkpoint.
        if (lastTowerIndex == towersPositions.Count - 1)
        {
            k = LeanTween.easeOutQuart(0, 1, k);
        }
        newPos.x = pos1 + pos2 * k;
        bottomLine.transform.Find("Finn").localPosition = newPos;

        // lastFlagPos only grows. showScore saves it, and the next run places the Best marker
        // there.
        if (newPos.x > lastFlagPos)
        {
            lastFlagPos = newPos.x;
        }
    }

    //END SCORE

    private void showScore()
    {
        Invoke("showScorePanel", 0.01f);
        Invoke("showFinn", 0.5f);
        Invoke("showJack", 0.3f);
        Invoke("hideBestDistanceAnim", 0.5f);

        PlayerPrefs.SetFloat("lastFlagPos", lastFlagPos);

        SoundClip.killGroup("music", true);
        UIManager.HideUiElement("TopLeftInfos", "HUD");
        bottomLine.gameObject.SetActive(false);
        // The bottom line is hidden, then moved with zero duration after 0.3 s, and shown again as
        // that move starts, so it appears in its score-screen spot.
        LeanTween.moveLocal(bottomLine.gameObject, new Vector3(-294, 269, 0), 0).setDelay(0.3f).setOnStart(() => bottomLine.gameObject.SetActive(true));
        // The distance is the level scroll rounded to whole metres. It is saved as lastDistance
        // and checked against maxDistance.
        int displayDistance = (int)Mathf.Round(level.scrollX);
        int lastDistance = PlayerPrefs.GetInt("lastDistance", 0);
        PlayerPrefs.SetInt("lastDistance", displayDistance);
        testBestScore(displayDistance, "maxDistance", "distance");
        int displaySpeed = (int)(maxSpeedReached * displaySpeedMultiplier);
        testBestScore(displaySpeed, "maxSpeed", "speed");
        testBestScore(numMonsters, "maxMonsters", "monsters");

        scorePanel.transform.Find("distance").Find("num").GetComponent<UnityEngine.UI.Text>().text = "" + displayDistance + " M";
        scorePanel.transform.Find("speed").Find("num").GetComponent<UnityEngine.UI.Text>().text = "" + displaySpeed + " KM/H";
        scorePanel.transform.Find("monsters").Find("num").GetComponent<UnityEngine.UI.Text>().text = "" + numMonsters;

        //bonus
        bool isFreeToPlay = VersionManager.isFreeToPlay;
        JSONObject versionData;

        // Coin rates come from the fullVersion or freeToPlay block, depending on
        // VersionManager.isFreeToPlay.
        if (!isFreeToPlay)
        {
            versionData = gamedata["fullVersion"];
        }
        else
        {
            versionData = gamedata["freeToPlay"];
        }
        // Each value is truncated to int. Example: coinPerMeter 0.5 over 1234.6 m gives 617. Speed
        // coins use the raw maxSpeedReached, not the displayed km/h.
        int coinsFromDistance = (int)(versionData["coinPerMeter"].n * level.scrollX);
        int coinsFromSpeed = (int)(versionData["coinPerKmh"].n * maxSpeedReached);
        int coinsFromMonsters = (int)(versionData["coinPerEnemy"].n * numMonsters);

        scorePanel.transform.Find("distance").Find("coins").GetComponent<UnityEngine.UI.Text>().text = "" + 0;
        scorePanel.transform.Find("speed").Find("coins").GetComponent<UnityEngine.UI.Text>().text = "" + 0;
        scorePanel.transform.Find("monsters").Find("coins").GetComponent<UnityEngine.UI.Text>().text = "" + 0;
        scorePanel.transform.Find("total").Find("coins").GetComponent<UnityEngine.UI.Text>().text = "" + 0;

        StartCoroutine(incrementScore(coinsFromDistance, scorePanel.transform.Find("distance").Find("coins").GetComponent<UnityEngine.UI.Text>()));
        StartCoroutine(incrementScore(coinsFromSpeed, scorePanel.transform.Find("speed").Find("coins").GetComponent<UnityEngine.UI.Text>(), 1));
        StartCoroutine(incrementScore(coinsFromMonsters, scorePanel.transform.Find("monsters").Find("coins").GetComponent<UnityEngine.UI.Text>(), 2));
        // The rows start counting at 0, 1 and 2 s. The total waits 3 s when monster coins exist,
        // to follow the monster row, and 2.2 s otherwise.
        StartCoroutine(incrementScore(coinsFromDistance + coinsFromSpeed + coinsFromMonsters
            , scorePanel.transform.Find("total").Find("coins").GetComponent<UnityEngine.UI.Text>(), coinsFromMonsters > 0 ? 3 : 2.2f));


        // The balance is saved before the counter finishes, so leaving mid-animation still keeps
        // the coins.
        var currentCoins = PlayerPrefs.GetInt("userBalance", 0);
        StartCoroutine(incrementUserMoney(currentCoins, coinsFromDistance + coinsFromSpeed + coinsFromMonsters, coinsText, coinsFromMonsters > 0 ? 3 : 2.2f));
        currentCoins += coinsFromDistance + coinsFromSpeed + coinsFromMonsters;
        PlayerPrefs.SetInt("userBalance", currentCoins);
    }

    private void showScorePanel()
    {
        UIManager.ShowUiElement("ScorePanel", "HUD");
    }

    private void showFinn()
    {
        UIManager.ShowUiElement("finn", "ScorePannel");
    }

    private void showJack()
    {
        UIManager.ShowUiElement("jack", "ScorePannel");
    }

    private void hideBestDistanceAnim()
    {
        // Moves the best-distance flag back out to x = -10000.
        GameObject.Find("BestDistanceFlag").transform.position = new Vector3(-10000.0f, 0.0f, 0.0f);
    }

    /// <summary>
    /// Counts from 0 to value in steps of value / 10 and pauses 0.12 s only when the integer part
    /// goes up. Example: value 25 shows 2, 5, 7, 10, 12, 15, 17, 20, 22, then the final 25. For a
    /// value of 0 or less, the loop does not run and the label shows the value straight away.
    /// </summary>
    private IEnumerator incrementScore(int value, UnityEngine.UI.Text text, float delay = 0)
    {
        var oldValue = 0;
        yield return new WaitForSeconds(delay);
        // The total row also reveals the ScoreTotal panel with its own sound. Only the other rows
        // play the per-step money tick.
        if (text.transform.parent.name == "total")
        {
            UIManager.ShowUiElement("ScoreTotal", "HUD");
            sfx("SCORE_total", 0.4f);
        }
        LeanTween.scale(text.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 0.16f).setEaseOutQuad().setOnComplete(() =>
        {
            LeanTween.scale(text.gameObject, new Vector3(1f, 1f, 1f), 0.1f);
        });
        for (var i = 0f; i < value; i += value / 10f)
        {
            if ((int)i > oldValue)
            {
                oldValue = (int)i;
                text.text = "" + oldValue;
                if (text.transform.parent.name != "total")
                {
                    sfx("money", 0.4f);
                }
                yield return new WaitForSeconds(0.12f);
            }
        }
        text.text = "" + value;
    }

    /// <summary>
    /// Same stepping as incrementScore but with an " m" suffix. endGameAnims uses it for the new
    /// best distance.
    /// </summary>
    private IEnumerator incrementScoreCrash(int value, UnityEngine.UI.Text text, float delay = 0)
    {
        var oldValue = 0;
        yield return new WaitForSeconds(delay);
        LeanTween.scale(text.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 0.16f).setEaseOutQuad().setOnComplete(() =>
        {
            LeanTween.scale(text.gameObject, new Vector3(1f, 1f, 1f), 0.1f);
        });
        for (var i = 0f; i < value; i += value / 10f)
        {
            if ((int)i > oldValue)
            {
                oldValue = (int)i;
                text.text = "" + oldValue + " m";
                if (text.transform.parent.name != "total")
                {
                    sfx("money", 0.4f);
                }
                yield return new WaitForSeconds(0.12f);
            }
        }
        text.text = "" + value + " m";
    }

    /// <summary>
    /// Shows money + i at each step, so the label runs from the old balance to money + newMoney.
    /// The tick sound plays only when playSound is set.
    /// </summary>
    public IEnumerator incrementUserMoney(int money, int newMoney, TMPro.TextMeshProUGUI text, float delay = 0, bool playSound = false)
    {
        var oldValue = 0;
        yield return new WaitForSeconds(delay);
        for (var i = 0f; i < newMoney; i += newMoney / 10f)
        {
            if ((int)i > oldValue)
            {
                oldValue = (int)i;
                text.text = "" + (money + (int)i);
                if (playSound)
                {
                    sfx("money", 0.4f);
                }
                yield return new WaitForSeconds(0.12f);
            }
        }
        text.text = "" + (money + newMoney);
    }

    private void testBestScore(int newValue, string saveName, string textName)
    {
        // Only a strictly greater value counts as a record. It is saved, sets the badge and
        // colours the number. An equal value stays white with no badge. Only distance records are
        // reported to analytics.
        int oldBestValue = PlayerPrefs.GetInt(saveName, 0);
        if (newValue > oldBestValue)
        {
            PlayerPrefs.SetInt(saveName, newValue);
            if (saveName == "maxDistance")
            {
                AnalyticsController.Instance.BestDistanceReached(newValue);
            }
        }
        scorePanel.transform.Find(textName).Find("badge").gameObject.SetActive((newValue > oldBestValue));
        scorePanel.transform.Find(textName).Find("num").GetComponent<UnityEngine.UI.Text>().color = newValue <= oldBestValue ? Color.white : (Color)new Color32(249, 184, 8, 255);
    }

    public void hideBottomLine()
    {
        // StopAllCoroutines stops every coroutine started by this component, including any
        // count-ups still running.
        SoundClip.killGroup("sfx", true);
        bottomLine.gameObject.SetActive(false);
        UIManager.HideUiElement("ScorePanel", "HUD");
        UIManager.HideUiElement("ScoreTotal", "HUD");
        UIManager.HideUiElement("jack", "ScorePannel");
        UIManager.HideUiElement("finn", "ScorePannel");
        scorePanel.transform.Find("distance").Find("badge").gameObject.SetActive(false);
        scorePanel.transform.Find("speed").Find("badge").gameObject.SetActive(false);
        scorePanel.transform.Find("monsters").Find("badge").gameObject.SetActive(false);
        StopAllCoroutines();
    }

    //-------


    public void finnFly()
    {
        if (isPaused) // block things if paused
        {
            return;
        }
        // Each call subtracts gravity from vy. Above frictionMinSpeed, friction removes a share of
        // the speed eased by easeInSine. Example: min 10, frictionRatio1 30 and a magnitude of 20
        // give t = 0.5, easeInSine ≈ 0.293, so the speed drops by friction × 0.293 of itself.
        Vector3 newSpeed = currentSpeed.Value;
        newSpeed = new Vector2(newSpeed.x, newSpeed.y - gravity);
        if (newSpeed.magnitude > frictionMinSpeed)
        {
            newSpeed -= newSpeed * friction * LeanTween.easeInSine(0, 1, (newSpeed.magnitude - frictionMinSpeed) / (frictionRatio1 - frictionMinSpeed));
        }

        // The fall speed never goes below -maxVerticalSpeed; spawnObject's trajectory simulation
        // uses the same floor.
        newSpeed.y = Mathf.Max(newSpeed.y, -maxVerticalSpeed);
        currentSpeed.Value = newSpeed;
        var powerRatio = PlayMakerGlobals.Instance.Variables.GetFsmFloat("PowerRatio").Value;
        // Example: maxSpeedAllowed 97 with PowerRatio 0.8 caps the stored speed magnitude at 77.6,
        // keeping its direction.
        if (currentSpeed.Value.magnitude > maxSpeedAllowed * powerRatio)
        {
            currentSpeed.Value = currentSpeed.Value.normalized * maxSpeedAllowed * powerRatio;
        }

        var newPos = finn.transform.localPosition + newSpeed;
        // Ground contact is only handled in the FSM's FLYING state. Each call that finds Finn at
        // or below ground while not rising pins y to the ground and counts a contact. The second
        // contact zeroes speed and sends CRASH. crashCount is only reset in Awake.
        if (gameManager.Fsm.ActiveStateName == "FLYING")
        {
            if (newPos.y <= GroundPosition && newSpeed.y <= 0)
            {
                crashCount++;
                newPos.y = GroundPosition;
                if (crashCount == 2)
                {
                    newSpeed.y = 0;
                    newSpeed.x = 0;
                    currentSpeed.Value = newSpeed;
                    gameManager.Fsm.Event("CRASH");
                }
            }

            // Falling faster than 7 units per frame switches to finnDown, and any upward speed
            // switches to finnRoll. Between -7 and 0 the current state is kept.
            if (finnState != "finnDown" && newSpeed.y < -7)
            {
                setFinnState("finnDown");
                finn.transform.Find("finnStates").Find("finnDown").Find("anim").gameObject.GetComponent<AnimPlayer>().GotoAndPlay();
            }
            if (finnState != "finnRoll" && newSpeed.y > 0)
            {
                setFinnState("finnRoll");
            }
        }
        finn.transform.localPosition = newPos;
        updateAltitude();


        if (finnState == "finnRoll")
        {
            if (newSpeed.x > 0)
            {

                // The roll sprite turns clockwise by 2 + |vy| / 2 degrees per call while moving
                // right. Example: vy = 6 gives 5 degrees.
                finn.transform.Find("finnStates").Find("finnRoll").Rotate(new Vector3(0, 0, -2 - Mathf.Abs(newSpeed.y) / 2f) * smoothedTime());
            }
            isKickMultiplierFull = false;
        }
        else if (finnState == "finnDown")
        {
            Transform innerfinnDown = finn.transform.Find("finnStates").Find("finnDown");
            // The diving sprite's right axis is aligned with the velocity, so it points along the
            // path.
            innerfinnDown.right = currentSpeed.Value;
            // The kick window opens when energy is left and the altitude is below max(30, vy² ×
            // 0.22) m. Example: vy = -15 gives 49.5 m, while vy = -10 gives 22, so 30 applies. The
            // entry steps run once per opening, guarded by isKickMultiplierFull.
            if (currentEnergy.Value > 0 && altitude < Mathf.Max(30, Mathf.Abs(newSpeed.y * newSpeed.y) * 0.22f))
            {
                if (!isKickMultiplierFull)
                {
                    isKickMultiplierFull = true;
                    kickAlert.SetTrigger("alert");
                    string text = Trad.GetText("banner_kick");
                    notifData.notifText = text;
                    notifData.notifPicture = "Jake";
                    if (!highPriorityNotifPlaying)
                    {
                        broadCastFSMEvent("GAME_NOTIFICATION");
                    }
                    // Full kick strength half a second after the window opens.
                    Invoke("delayedSetKickMultiplierFull", 0.5f);

                    if (PlayerPrefs.GetInt("tuto_kick", 0) == 0)
                    {
                        gameManager.Fsm.Event("TUTO");
                        hideTutoKickScript.enabled = true;
                        tutoIsPlaying = true;
                        tutos.transform.Find("kick").gameObject.SetActive(true);
                        Vector3 viewportPoint = Camera.main.WorldToViewportPoint(finn.transform.position);
                        // Maps viewport 0..1 to a centred 1024×768 space. Example: viewport (0.75,
                        // 0.5) puts the mask at (256, 0).
                        tutos.transform.Find("kick").Find("highlight").Find("mask").localPosition = new Vector2(viewportPoint.x * 1024 - 512, viewportPoint.y * 768 - 384);
                    }

                }
            }
            else
            {
                // Leaving the window resets the alert and lowers the kick to 0.2 after 0.5 s. Both
                // delayed setters can be pending, and the last to fire wins.
                if (isKickMultiplierFull)
                {
                    isKickMultiplierFull = false;
                    kickAlert.SetTrigger("reset");
                    Invoke("delayedSetKickMultiplierSmall", 0.5f);
                }
            }
        }
        else
        {
            // Any other state, such as crashAnim, leaves the window closed.
            isKickMultiplierFull = false;
        }


        // Unlike finnCloud and finnPlane, this step does not call zoomCam or updateBottomInfo
        // itself.
        checkTower();
        generateStuffs();
        cleanBonusAndMonsters();
    }

    private void delayedSetKickMultiplierFull()
    {
        kickMultiplier = 1;
    }

    private void delayedSetKickMultiplierSmall()
    {
        kickMultiplier = 0.2f;
    }

    /// <summary>
    /// Returns true when the new position is at or below ground while not rising. In that case it
    /// stops Finn, disables both transform controllers, restores the default camera offset, and
    /// sends END_TRANSFORM then CRASH.
    /// </summary>
    private bool testCrash(Vector3 newPos)
    {
        if (newPos.y <= GroundPosition)
        { // finn is crashing
            if (currentSpeed.Value.y <= 0)
            {
                currentSpeed.Value = Vector3.zero;
                planeController.enabled = false;
                dragCloudScript.enabled = false;
                targetCamTargetOffset = new Vector3(0, 0, -700);
                IsGlobalZCamOffsetActive = true;
                gameManager.SendEvent("END_TRANSFORM");
                gameManager.Fsm.Event("CRASH");
                return true;
            }
        }
        return false;
    }

    private void updateAltitude()
    {
        // Altitude is whole metres above ground: units divided by yRatio, then rounded.
        altitude = Mathf.Round((finn.transform.localPosition.y - GroundPosition) / yRatio);
    }

    /// <summary>
    /// Runs once, 1.5 s after launch, when the trampoline upgrade is on. The trampoline is placed
    /// 500 units ahead of Finn, with its x converted into bonusAndMonsters space and its y fixed at
    /// -50. OnSpawn receives |vx| × 2.2.
    /// </summary>
    private void handleTrampolineSpawn()
    {
        if (!trampolineIsActive)
        {
            return;
        }
        Vector3 trampolinePos = new Vector3(finn.transform.localPosition.x + 500, GroundPosition);
        lastTrampolineTime = Time.time;

        var trampolinePosBonusCanvasSpace = localToLocal(finn.transform.parent, bonusAndMonsters, trampolinePos);
        if (poolsList["Trampoline"] != null)
        {
            trampoline = poolsList["Trampoline"].GetInstance();
            trampoline.name = "Trampoline";
            trampoline.GetComponent<BonusTrampoline>().OnSpawn(finn, gameManager.Fsm, Mathf.Abs(currentSpeed.Value.x * 2.2f));
            trampoline.transform.localPosition = new Vector3(trampolinePosBonusCanvasSpace.x, -50);
        }
    }

    public void finnCloud()
    {
        if (isPaused) // block things if paused
        {
            return;
        }
        // The first call in cloud mode turns the speed horizontal: max(cloudMinSpeed, |v| ×
        // cloudSpeedMultiplier). Example: |v| = 20, multiplier 1.5, minimum 25 gives (30, 0).
        // Later calls move by whatever currentSpeed then holds.
        Vector3 newSpeed = currentSpeed.Value;
        if (finnState != "finnCloud")
        {
            if (TropheesManager.transformIntoCloud())
            {
                alertTrophee();
            }

            StartCoroutine("finnCloudAnim");
            finnState = "finnCloud";
            newSpeed = new Vector2(Mathf.Max(cloudMinSpeed, newSpeed.magnitude * cloudSpeedMultiplier), 0);
            currentSpeed.Value = newSpeed;
            dragCloudScript.enabled = true;
            // Any earlier zoom-out is cancelled so that only one is pending. The altitude-based
            // zoom is switched off while the wider transform view is in use.
            CancelInvoke("delayedZoomOut");
            Invoke("delayedZoomOut", 0.2f);
            IsGlobalZCamOffsetActive = false;
        }
        Vector3 newPos = finn.transform.localPosition + newSpeed;
        // A cloud or plane cannot go lower than 400 units above ground, which is 20 m at yRatio
        // 20.
        newPos.y = Mathf.Max(GroundPosition + 400, newPos.y);
        if (testCrash(newPos))
        {
            newPos.y = GroundPosition;
            CancelInvoke("endCloudTransform");
        }
        // Jake follows the velocity exactly, while Finn's sprite uses a vertical component
        // flattened to 0.8.
        finn.transform.Find("finnStates").Find("finnCloud").Find("jake").right = currentSpeed.Value;
        finn.transform.Find("finnStates").Find("finnCloud").Find("finn").right = new Vector2(currentSpeed.Value.x, currentSpeed.Value.y * 0.8f);
        finn.transform.localPosition = newPos;
        updateAltitude();

        checkTower();
        generateStuffs();
        cleanBonusAndMonsters();
        // Cloud and plane steps update the camera and HUD here themselves.
        zoomCam();
        updateBottomInfo();
    }

    private void delayedZoomOut()
    {
        // Slower smoothing and a farther camera at z -1100 give the transform view. It is set 0.2
        // s after the transform starts.
        camSmoothingRatio = 0.05f;
        targetCamTargetOffset = new Vector3(0, 0, -1100);
    }

    public void finnPlane()
    {
        if (isPaused) // block things if paused
        {
            return;
        }
        Vector3 newSpeed = currentSpeed.Value;
        if (finnState != "finnPlane")
        {
            StartCoroutine("finnPlaneAnim");
            if (TropheesManager.transformIntoPlane())
            {
                alertTrophee();
            }
            finnState = "finnPlane";
            // Same entry rule as the cloud, with the plane's minimum and multiplier. planeSine
            // starts at 0 and gains 0.12 per call.
            newSpeed = new Vector2(Mathf.Max(planeMinSpeed, newSpeed.magnitude * planeSpeedMultiplier), 0);
            currentSpeed.Value = newSpeed;
            planeController.enabled = true;
            planeSine = 0;
            CancelInvoke("delayedZoomOut");
            Invoke("delayedZoomOut", 0.2f);
            IsGlobalZCamOffsetActive = false;
        }
        planeSine += 0.12f;
        Vector3 newPos = finn.transform.localPosition + newSpeed;
        newPos.y = Mathf.Max(GroundPosition + 400, newPos.y);
        if (testCrash(newPos))
        {
            newPos.y = GroundPosition;
            CancelInvoke("endCloudTransform");
        }
        finn.transform.localPosition = newPos;
        updateAltitude();

        checkTower();
        generateStuffs();
        cleanBonusAndMonsters();
        zoomCam();
        updateBottomInfo();
    }

    /// <summary>
    /// After 0.2 s of smoke, the visual switches to the cloud. The first time, the cloud tutorial
    /// opens and the end of the transform is scheduled from hideTutoCloud. Otherwise it is
    /// scheduled here, cloudDuration seconds ahead.
    /// </summary>
    private IEnumerator finnCloudAnim()
    {
        //play particles
        finn.transform.Find("smoke").GetComponent<ParticleSystem>().Stop();
        finn.transform.Find("smoke").GetComponent<ParticleSystem>().Play();

        yield return new WaitForSeconds(0.2f);

        setFinnState("finnCloud");

        if (PlayerPrefs.GetInt("tuto_cloud", 0) == 0)
        {
            gameManager.Fsm.Event("TUTO");
            hideTutoCloudScript.enabled = true;
            tutoIsPlaying = true;
            tutos.transform.Find("cloud").gameObject.SetActive(true);
            Vector3 viewportPoint = Camera.main.WorldToViewportPoint(finn.transform.position);
            tutos.transform.Find("cloud").Find("highlight").Find("mask").localPosition = new Vector2(viewportPoint.x * 1024 - 512, viewportPoint.y * 768 - 384);
        }
        else
        {
            Invoke("endCloudTransform", cloudDuration);
        }
    }

    private IEnumerator finnPlaneAnim()
    {
        //play particles
        finn.transform.Find("smoke").GetComponent<ParticleSystem>().Stop();
        finn.transform.Find("smoke").GetComponent<ParticleSystem>().Play();

        yield return new WaitForSeconds(0.2f);

        setFinnState("finnPlane");

        if (PlayerPrefs.GetInt("tuto_plane", 0) == 0)
        {
            gameManager.Fsm.Event("TUTO");
            hideTutoPlaneScript.enabled = true;
            tutoIsPlaying = true;
            tutos.transform.Find("plane").gameObject.SetActive(true);
            Vector3 viewportPoint = Camera.main.WorldToViewportPoint(finn.transform.position);
            tutos.transform.Find("plane").Find("highlight").Find("mask").localPosition = new Vector2(viewportPoint.x * 1024 - 512, viewportPoint.y * 768 - 384);
        }
        else
        {
            Invoke("endCloudTransform", planeDuration);
        }
    }

    /// <summary>
    /// Ends both cloud and plane; the matching durations call it through Invoke.
    /// </summary>
    public void endCloudTransform()
    {
        StartCoroutine("endCloudAnim");
    }

    /// <summary>
    /// The button on the drag object and both controllers are disabled first, and the camera
    /// returns to the default offset. After 0.2 s of smoke Finn becomes finnDown. The button comes
    /// back 0.5 s later, and the FSM gets END_TRANSFORM.
    /// </summary>
    private IEnumerator endCloudAnim()
    {
        dragCloudScript.gameObject.GetComponent<UnityEngine.UI.Button>().enabled = false;
        planeController.enabled = false;
        dragCloudScript.enabled = false;

        targetCamTargetOffset = new Vector3(0, 0, -700);
        IsGlobalZCamOffsetActive = true;

        finn.transform.Find("smoke").GetComponent<ParticleSystem>().Stop();
        finn.transform.Find("smoke").GetComponent<ParticleSystem>().Play();

        yield return new WaitForSeconds(0.2f);

        camSmoothingRatio = 0.1f;
        setFinnState("finnDown");
        finn.transform.Find("finnStates").Find("finnDown").Find("anim").gameObject.GetComponent<AnimPlayer>().GotoAndPlay();
        Invoke("reactivateKickButton", 0.5f);

        gameManager.SendEvent("END_TRANSFORM");
    }

    private void reactivateKickButton()
    {
        dragCloudScript.gameObject.GetComponent<UnityEngine.UI.Button>().enabled = true;
    }

    /// <summary>
    /// Moves a point by speed × timeDelta × baseFPS and adds gravity² × timeDelta² to y.
    /// </summary>
    private Vector3 predictPosition(Vector3 position, Vector3 speed, float timeDelta)
    {
        Vector3 delta = speed * (timeDelta * baseFPS);
        delta.y += gravity * gravity * timeDelta * timeDelta;
        return position + delta;
    }

    private float smoothedTime()
    {
        return 1;
    }

    /// <summary>
    /// Shows only the finnStates child whose name equals state. A name that matches no child hides
    /// them all. The string is kept in finnState for later comparisons.
    /// </summary>
    private void setFinnState(string state)
    {
        finnState = state;
        var finnStates = finn.transform.Find("finnStates");
        Transform child;
        for (int i = 0; i < finnStates.childCount; i++)
        {
            child = finnStates.GetChild(i);
            child.gameObject.SetActive(child.name == state);
        }
    }

    private void checkTower()
    {
        // The tower is placed when it is less than aheadDistGener (10 m) ahead. It is placed once
        // until updateBottomLine arms towerChecked again.
        if (towerChecked && towersPositions[lastTowerIndex]["pos"].n - level.scrollX < aheadDistGener)
        {
            towerChecked = false;
            showTower(towersPositions[lastTowerIndex]["pos"].n);
        }
    }

    /// <summary>
    /// The tower x is dist × 100, at 100 units per metre. Its y extends Finn's straight-line path
    /// to that x, then is lowered by 300 × gravity / vy and 3200 / |v|, with a floor of -40.
    /// Example: Finn at (1000, 500), v = (20, 10), tower at 30 m and gravity 0.5 give 1500 - 15 -
    /// 143.1 ≈ 1341.9. If either speed part is 0, Finn's y is used.
    /// </summary>
    private void showTower(float dist)
    {
        tower.SetActive(true);
        Vector2 speed = currentSpeed.Value;
        float towerDist = dist * 100;
        float towerY = finn.transform.localPosition.y;
        if (speed.magnitude > 0 && Mathf.Abs(speed.x) > 0 && Mathf.Abs(speed.y) > 0)
        {
            towerY += speed.y * (towerDist - finn.transform.localPosition.x) / speed.x;
            towerY = Mathf.Max(-40, towerY - 300 * gravity / speed.y - 3200 / speed.magnitude);
        }
        tower.transform.localPosition = new Vector3(towerDist, towerY);
    }

    public Vector3 localToLocal(Transform local, Transform toLocal, Vector3 pos)
    {
        // Converts a point from one transform's local space to another's by way of world space.
        return toLocal.InverseTransformPoint(local.TransformPoint(pos));
    }

    public void setFinn(Transform _finn)
    {
        finn = _finn;
    }

    public void launchFinnGame()
    {

        //Tuto
        if (PlayerPrefs.GetInt("tuto_launch", 0) == 0)
        {
            PlayerPrefs.SetInt("tuto_launch", 1);
            hideTutoLaunch();
        }

        // Finn is moved three levels up out of the launcher and keeps the second-to-last sibling
        // slot. Its position here becomes finnStartPos, the origin that moveLevel and spawnObject
        // measure distance from.
        finn.transform.Find("jake").gameObject.SetActive(false);
        finn.SetParent(finn.transform.parent.parent.parent);
        finn.localRotation = Quaternion.Euler(new Vector3());
        finn.SetSiblingIndex(finn.parent.childCount - 2);
        finnStartPos = finn.transform.localPosition;
        levelSpeed = new Vector2();
        finn.transform.Find("trail").gameObject.SetActive(true);

        // The current camera offset is taken from where the camera already is, so the follow in
        // zoomCam starts without a jump and eases toward the default z -700.
        camCurrentPos = localToLocal(finn.transform.parent, Camera.main.transform.parent, finn.transform.localPosition);
        targetCamTargetOffset = new Vector3(0, 0, -700);
        IsGlobalZCamOffsetActive = true;
        currentCamTargetOffset = Camera.main.transform.localPosition - camCurrentPos;

        Invoke("handleTrampolineSpawn", 1.5f);

    }

    /// <summary>
    /// Returns kickPower × kickMultiplier × |speed| / 30. Example: kickPower (1, 2), multiplier 1
    /// and |speed| 15 give (0.5, 1). The camera punches in and resets after 0.25 s.
    /// </summary>
    public Vector2 kickAss(Vector2 speed)
    {
        var kickPowRatio = kickPower.Value;
        sfx("PunchBodyHard", 1);
        sfxWithDelay("finn_voice1", 0.3f);
        targetCamTargetOffset = new Vector3(-100, -100, -300);
        camSmoothingRatio = 0.33f;
        Invoke("resetCamToNormal", 0.25f);
        return kickMultiplier * kickPowRatio * speed.magnitude / 30;
    }

    private void resetPlaneCam()
    {
        camSmoothingRatio = 0.1f;
        targetCamTargetOffset = new Vector3(0, 0, -1100);
    }

    /// <summary>
    /// The reset only applies in FLYING, so a transform's zoomed-out camera is not overridden by a
    /// late reset.
    /// </summary>
    private void resetCamToNormal()
    {
        if (gameManager.Fsm.ActiveStateName == "FLYING")
        {
            camSmoothingRatio = 0.1f;
            targetCamTargetOffset = new Vector3(0, 0, -700);
        }
    }

    public void collideEnemy()
    {
        // A quick camera push that resets after 0.25 s, like the kick.
        camSmoothingRatio = 0.25f;
        targetCamTargetOffset = new Vector3(100, 0, -300);
        Invoke("resetCamToNormal", 0.25f);
    }

    public void showKickAnim()
    {
        // A trophy alert replaces the punch banner. The punch banner only shows while the kick
        // window is open and no high-priority banner is playing.
        if (TropheesManager.punch())
        {
            alertTrophee();
        }
        else if (isKickMultiplierFull)
        {
            notifData.notifText = Trad.GetText("banner_punch");
            notifData.notifPicture = "Finn";
            if (!highPriorityNotifPlaying)
            {
                broadCastFSMEvent("GAME_NOTIFICATION");
            }
        }

        finn.gameObject.GetComponentInChildren<KickAnim>().GetComponent<Animator>().SetTrigger("kick");
    }

    /// <summary>
    /// Switches to the crash animation: it hides HUD parts, fades the monsters over 1 s and slides
    /// the energy bar 300 units up. The mud child is moved out of finnStates and drawn first,
    /// behind the rest. The camera then follows the crash sprite as it slides 500 units right while
    /// the mud widens from 0 to 520. endGameAnims runs the end screens, and bonus energy is
    /// cleared.
    /// </summary>
    public void crash()
    {
        UIManager.HideUiElement("BtnPause", "HUD");
        bottomInfos.GetComponent<UIElement>().Hide(false);
        currentSpeed.Value = Vector3.zero;
        setFinnState("crashAnim");
        sfx("GroundCrash", 1);
        LeanTween.alphaCanvas(bonusAndMonsters.gameObject.GetComponent<CanvasGroup>(), 0, 1);
        var fEB = FindObjectOfType<FinnEnergyBar>();
        LeanTween.moveLocalY(fEB.gameObject, fEB.transform.localPosition.y + 300, 0.2f);
        smoothedCenterRatio = 0.5f;
        GameObject crashAnim = finn.Find("finnStates").Find("crashAnim").gameObject;
        crashAnim.GetComponent<Animator>().SetTrigger("crash");
        Transform mudAnim = finn.Find("finnStates").Find("mudAnim");
        mudAnim.transform.SetParent(finn.transform.parent);
        mudAnim.SetAsFirstSibling();
        mudAnim.gameObject.SetActive(true);
        IsGlobalZCamOffsetActive = false;
        cameraTarget = crashAnim.transform;
        targetCamTargetOffset.z = -450;
        camSmoothingRatio = 0.05f;
        RectTransform rect = mudAnim.GetComponent<RectTransform>();
        LeanTween.value(mudAnim.gameObject, 0, 520, 1).setOnUpdate((float value) =>
        {
            rect.sizeDelta = new Vector2(value, rect.sizeDelta.y);
        }).setEaseOutQuad().setOnComplete(() => { });
        LeanTween.moveLocalX(crashAnim, crashAnim.transform.localPosition.x + 500, 1).setEaseOutQuad();
        updateBottomInfo();
        StartCoroutine(endGameAnims());
        resetEnergyMax();
    }

    public void resetEnergyMax()
    {
        PlayerPrefs.SetInt("BonusEnergy", 0);
        // PlayerPrefs.Save writes the cleared bonus to disk at once.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// After 2 s, a new best distance places the flag at distance × 100 and counts it up, taking 2
    /// s more. Then, for each trophy whose level rose, the matching card is shown for 5 s and 500
    /// coins are added. The score screen follows 1 s later. beforeTrophees must be at least as long
    /// as the new list.
    /// </summary>
    private IEnumerator endGameAnims()
    {
        yield return new WaitForSeconds(2.0f);

        float newDistance = level.scrollX;
        if (newDistance > bestDistance)
        {
            CancelInvoke("showScore");
            PlayerPrefs.SetFloat("bestDistance", newDistance);
            GameObject.Find("BestDistanceFlag").transform.localPosition = new Vector3(newDistance * 100, 0.0f, 0.0f);
            GameObject.Find("BestDistanceFlag").transform.GetChild(0).GetComponent<Animator>().enabled = true;
            UnityEngine.UI.Text bestDistanceNumber = GameObject.Find("BestDistanceNumber2").GetComponent<UnityEngine.UI.Text>();
            bestDistanceNumber.text = "" + 0;
            StartCoroutine(incrementScoreCrash((int)Mathf.Round(level.scrollX), bestDistanceNumber));
            yield return new WaitForSeconds(2.0f);
        }

        //Trophees
        var afterTrophees = TropheesManager.getTropheesList();
        for (int i = 0; i < afterTrophees.Count; i++)
        {
            GameObject card = trophyAnimation.transform.Find("Root").Find("Trophy").Find("TrophyFront").GetChild(i).gameObject;
            if (afterTrophees[i] > beforeTrophees[i])
            {
                GameObject.Find("BestDistanceFlag").transform.position = new Vector3(-10000.0f, 0.0f, 0.0f);
                hideCards();
                card.SetActive(true);
                // Stripe children from index 4 on are shown when x < level + 4. Example: level 2
                // turns on children 4 and 5.
                for (int x = 4; x < card.transform.Find("Stripe").GetChild(0).childCount; x++)
                {
                    card.transform.Find("Stripe").GetChild(0).GetChild(x).gameObject.SetActive(afterTrophees[i] + 4 > x);
                }

                for (int x = 0; x < card.transform.Find("Texts").childCount; x++)
                {
                    // Only the text child at index level - 1 is shown, so level 1 shows the first
                    // text.
                    card.transform.Find("Texts").GetChild(x).gameObject.SetActive(afterTrophees[i] - 1 == x);
                }
                trophyAnimation.SetActive(true);
                trophyAnimation.GetComponent<Animator>().SetTrigger("trophy");

                addTrophyCoins();
                yield return new WaitForSeconds(5);
            }
            else
            {
                card.SetActive(false);
            }
        }

        yield return new WaitForSeconds(1.0f);
        showScore();
    }

    private void hideCards()
    {
        for (int i = 0; i < trophyAnimation.transform.Find("Root").Find("Trophy").Find("TrophyFront").childCount; i++)
        {
            trophyAnimation.transform.Find("Root").Find("Trophy").Find("TrophyFront").GetChild(i).gameObject.SetActive(false);
        }
    }

    private void addTrophyCoins()
    {
        // The 500 coins are saved at once, and the counter runs after 2.1 s with sound.
        var currentCoins = PlayerPrefs.GetInt("userBalance", 0);
        StartCoroutine(incrementUserMoney(currentCoins, 500, coinsText, 2.1f, true));
        currentCoins += 500;
        PlayerPrefs.SetInt("userBalance", currentCoins);
    }

    /// <summary>
    /// At most one batch runs per call. Example: with distGenerated 0 and a scroll of 0.1 m, the
    /// batch spawns [10, 15) and distGenerated becomes 5. A jump of several batches catches up one
    /// per frame.
    /// </summary>
    private void generateStuffs()
    {
        if (level.scrollX > distGenerated)
        {
            spawnObjects(distGenerated + aheadDistGener, objectsSpawnsData);
            distGenerated += distGenerInterv;
        }
    }

    /// <summary>
    /// For each spawn entry, the range is clipped to the batch window, and the start is rounded up
    /// to a multiple of spacingX. Example: window [10, 15), range [12, 100] and spacing 2 give
    /// slots 12 and 14. Range [0, 8] gives no slot, since the end 8 falls before the start 12.
    /// </summary>
    private void spawnObjects(float startDist, List<JSONObject> data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            float objectStartRange, objectEndRange, spacingX;
            objectStartRange = data[i]["range"][0].n;
            objectEndRange = data[i]["range"][1].n;
            spacingX = data[i]["spacingX"].n;
            if (objectStartRange < startDist + distGenerInterv || objectEndRange > objectStartRange)
            {
                objectStartRange = Mathf.Max(objectStartRange, startDist);
                objectStartRange = Mathf.Ceil(objectStartRange / spacingX) * spacingX; // get the closest element from a certain spacing
                objectEndRange = Mathf.Min(startDist + distGenerInterv, objectEndRange);
                for (float j = objectStartRange; j < objectEndRange; j += spacingX)
                {
                    spawnObject(j, data[i]);
                }
            }
        }
    }

    /// <summary>
    /// Each instance draws random × chance, where chance defaults to 1 and is scaled by the
    /// sandwich, plane or cloud upgrade ratio. The highest draw wins. If all draws are 0, nothing
    /// spawns. The winner's JSON replaces objData for the height and hit settings below.
    /// </summary>
    private void spawnObject(float spawnDist, JSONObject objData)
    {
        float bestProba;
        string bestoption = "None";
        bestProba = 0;
        float proba;
        List<JSONObject> instances = objData["instances"].list;
        for (int i = 0; i < instances.Count; i++)
        {
            if (instances[i].HasField("chance"))
            {
                proba = instances[i]["chance"].n;
            }
            else
            {
                proba = 1;
            }
            if (instances[i]["name"].str == "Sandwich")
            {
                proba *= sandwichRatio;
            }
            if (instances[i]["name"].str == "Plane")
            {
                proba *= planeRatio;
            }
            if (instances[i]["name"].str == "Cloud")
            {
                proba *= cloudRatio;
            }
            float rand = UnityEngine.Random.Range(0f, 1f) * proba;
            if (rand > bestProba)
            {
                bestoption = instances[i]["name"].str;
                objData = instances[i];
                bestProba = rand;
            }
        }

        // The first-sandwich rule overrides the draw. Its fresh objData has hitRatio 1, so it sits
        // on Finn's predicted path, and uses the default height limits.
        if (sandwichRatio > 0 && currentEnergy.Value != EnergyMax.Value && firstSandwich)
        {
            bestoption = "Sandwich";
            objData = new JSONObject();
            objData.AddField("hitRatio", 1);
        }

        // A sandwich is dropped at full energy. A transform bonus is dropped while the FSM is
        // already in CLOUD or PLANE.
        if (bestoption == "Sandwich" && currentEnergy.Value == EnergyMax.Value)
        {
            return;
        }
        if (bestoption == "Plane" || bestoption == "Cloud")
        {
            if (gameManager.Fsm.ActiveStateName == "CLOUD" || gameManager.Fsm.ActiveStateName == "PLANE")
            {
                return;
            }
        }

        if (bestoption != "None")
        {
            float hitRatio;
            if (objData.HasField("hitRatio"))
            {
                hitRatio = objData["hitRatio"].n;
            }
            else
            {
                hitRatio = 1;
            }
            // The item is on the path with probability hitRatio. Example: 0.3 means a random value
            // of 0.7 or more. Otherwise it is shifted up or down by 200 to 400 units.
            bool forceHit = UnityEngine.Random.Range(0f, 1f) >= (1 - hitRatio);
            float shiftY;
            if (!forceHit)
            {
                shiftY = (UnityEngine.Random.Range(0, 2) * 2 - 1) * (200.0f + UnityEngine.Random.Range(0f, 200.0f));
            }
            else
            {
                shiftY = 0;
            }
            Vector2 simulSpeed = currentSpeed.Value;
            float x1 = finnStartPos.x;
            float x2 = finn.transform.localPosition.x;

            float y1 = finn.transform.localPosition.y;
            float y2 = finn.transform.localPosition.y;
            // Forward-simulates the current trajectory one frame per step, up to 80 frames,
            // stopping once the predicted x passes spawnDist metres from the start (spawnDist * 100 units).
            // Gravity and the vertical speed floor match finnFly, so a forced hit lands on Finn's
            // predicted path.
            for (int i = 0; i < 80; i++)
            {
                x2 += simulSpeed.x;
                y2 += simulSpeed.y;
                simulSpeed.y = Mathf.Max(simulSpeed.y - gravity, -maxVerticalSpeed);
                if (x2 - x1 > (spawnDist * 100))
                {
                    break;
                }
            }
            // h is the spawn height in metres. Example: 300 units above ground gives 15 m. Without
            // yMin or yMax in the data, the limits are 12 m (10 m for sandwiches) and 100000.
            y2 += shiftY;
            float h = (y2 - GroundPosition) / yRatio;
            float yMin;
            if (objData.HasField("yMin"))
            {
                yMin = objData["yMin"].n;
            }
            else
            {
                yMin = 12;
                if (bestoption == "Sandwich")
                {
                    yMin = 10;
                }
            }
            float yMax;

            if (objData.HasField("yMax"))
            {
                yMax = objData["yMax"].n;
            }
            else
            {
                yMax = 100000;
            }

            if ((h >= yMin) && (h <= yMax))
            {
                // The first-sandwich flag is cleared only when a sandwich is actually placed, not
                // when it is rejected for height.
                if (firstSandwich && bestoption == "Sandwich")
                {
                    firstSandwich = false;
                    PlayerPrefs.SetInt("firstSandwich", 2);
                    PlayerPrefs.Save();
                }
                // The predicted point is converted into the bonus container's space; only x and y
                // are used, so z is 0.
                var spawnPosBonusCanvasSpace = localToLocal(finn.transform.parent, bonusAndMonsters, new Vector3(x2, y2));
                if (poolsList[bestoption] != null)
                {
                    var item = poolsList[bestoption].GetInstance();
                    item.name = bestoption;
                    item.SendMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
                    item.transform.localPosition = new Vector3(spawnPosBonusCanvasSpace.x, spawnPosBonusCanvasSpace.y);
                }
                else
                {
                    ConsoleProDebug.LogToFilter(bestoption, "Missing Prefab or Pool declaration in gamedata");
                }
            }
        }
    }

    private void cleanBonusAndMonsters()
    {
        // Lookup by child.name relies on spawned items being renamed to their pool key.
        for (int i = 0; i < bonusAndMonsters.childCount; i++)
        {
            var child = bonusAndMonsters.GetChild(i);
            // Objects on screen more than 1200 units behind Finn go back to their pool; inactive
            // ones are already in it.
            if (child.gameObject.activeSelf && child.localPosition.x < finn.transform.localPosition.x - 1200)
            {
                poolsList[child.name].ReturnInstance(child.gameObject);
            }
        }
    }

    public void zoomSlingshot()
    {
        // Moves the camera from camStartPos toward (-150, 0, 200) by min(1, stringLength / 500).
        // Example: a pull of 250 moves it halfway.
        camCurrentPos = camStartPos + (new Vector3(-150, 0, 200) - camStartPos) * Mathf.Min(1, stringLength / 500);
        Camera.main.transform.localPosition = camCurrentPos;
    }

    public void unZoomSlingshot()
    {
        // Tweens stringLength back to 0 over 0.5 s, re-applying the zoom each step.
        LeanTween.value(this.gameObject, stringLength, 0f, 0.5f).setOnUpdate(
        (float value) =>
        {
            stringLength = value;
            zoomSlingshot();
        }
    );
    }

    public void zoomCam()
    {
        Vector3 globalZCamOffsetVector = new Vector3(0, 0, 0);
        if (IsGlobalZCamOffsetActive)
        {
            // Close to the ground the camera pulls back an extra -700 z, fading linearly to 0 at
            // 2000 units up. Example: 1000 units up gives -350.
            globalZCamOffsetVector.z = (1 - Mathf.Clamp((finn.transform.localPosition.y - GroundPosition) / 2000, 0, 1)) * -700;
        }
        // The camera is placed at the followed point plus the current offset. The offset then
        // moves toward the target by camSmoothingRatio, so the change shows from the next call.
        Camera.main.transform.localPosition = localToLocal(cameraTarget.transform.parent, Camera.main.transform.parent, cameraTarget.transform.localPosition) + currentCamTargetOffset;
        currentCamTargetOffset += (targetCamTargetOffset + globalZCamOffsetVector - currentCamTargetOffset) * camSmoothingRatio;

        // reajust cam
        Rect r = getCameraRectInPlan(level.transform.Find("Field1").gameObject);
        if (r.yMin < -240)
        {
            Vector3 camPos = Camera.main.transform.localPosition;
            Vector3 targetPos = localToLocal(level.transform.Find("Field1"), Camera.main.transform.parent, new Vector3(0, -240 + r.height * 0.5f, 0));
            Camera.main.transform.localPosition = new Vector3(camPos.x, targetPos.y, camPos.z);
        }
        moveLevel();
    }

    public void moveLevel()
    {
        // Scroll is Finn's offset from finnStartPos at 100 units per metre. Example: 2500 units
        // right is 25 m. Vertical scroll also divides by the parent plan's parallaxRatioY.
        float xMove = (finn.localPosition.x - finnStartPos.x) / 100;
        float yMove = (finn.transform.localPosition.y - finnStartPos.y) / (100 * finn.GetComponentInParent<ParallaxPlan>().parallaxRatioY);
        levelSpeed += (currentSpeed.Value / 100 - levelSpeed) * smoothFollowRatio;
        float xMove2 = level.scrollX + levelSpeed.x;
        float yMove2 = Mathf.Max(level.scrollY + levelSpeed.y, -5);
        Vector2 posShift = new Vector2(xMove - xMove2, yMove - yMove2);

        distToCenter = posShift.magnitude + (0 - posShift.magnitude) * smoothedCenterRatio;

        posShift = posShift.normalized * distToCenter;
        xMove2 = xMove - posShift.x;
        yMove2 = yMove - posShift.y;

        if (posShift.magnitude > 1.3f)
        {
            posShift = posShift.normalized * 1.3f;
            distToCenter = 1.3f;
            xMove2 = xMove - posShift.x;
            yMove2 = yMove - posShift.y;
        }
        // Only xMove and yMove are written to the level before the parallax is refreshed.
        level.scrollX = xMove;
        level.scrollY = yMove;
        level.updateParallax();
    }

    public void NEW_TILE(Notification notification)
    {
        // Hides every feature child of the new tile and shows one chosen at random. A tile without
        // a features child is left alone.
        Transform features = (notification.data["tile"] as ParallaxTile).transform.Find("features");
        if (features)
        {
            for (int i = 0; i < features.transform.childCount; i++)
            {
                features.GetChild(i).gameObject.SetActive(false);
            }
            features.GetChild(UnityEngine.Random.Range(0, features.childCount)).gameObject.SetActive(true);
        }
    }

    public void FOE_COLLISION(Notification notification)
    {
        FoeScript enemy = notification.data["enemy"] as FoeScript;
        // Every collision counts toward the monster score. In CLOUD only the punch sound plays.
        // Otherwise the speed is scaled by new_speed_on_monster_hit; for example, 0.5 halves it.
        enemy.collision(currentSpeed.Value, bamPrefab);
        numMonsters++;
        if (gameManager.Fsm.ActiveStateName == "CLOUD")
        {
            sfx("Punch", 0.3f);
        }
        else
        {
            sfx("finnHurt", 0.3f);
            var s = currentSpeed.Value;
            s *= new_speed_on_monster_hit;
            currentSpeed.Value = s;
        }
        gameManager.SendEvent("COLLIDE_ENEMY");
    }

    public void EAT_SANDWICH(Notification notification)
    {
        sfxWithDelay("Crunch");
        finn.transform.Find("SandwichAnim").GetComponent<ParticleSystem>().Stop();
        finn.transform.Find("SandwichAnim").GetComponent<ParticleSystem>().Play();

        int maxEnergy = EnergyMax.Value;
        // Energy grows by 1, capped at the maximum. Example: 4 of 5 becomes 5, and 5 of 5 stays 5.
        int newEnergy = Mathf.Min(maxEnergy, currentEnergy.Value + 1);
        currentEnergy.Value = newEnergy;
        var fEB = FindObjectOfType<FinnEnergyBar>();
        if (fEB)
        {
            fEB.updateEnergy(newEnergy);
        }
        if (TropheesManager.eatSandwich())
        {
            alertTrophee();
        }
    }

    public void CLOUD_TRANSFORM(Notification notification)
    {
        // A transform pickup only takes effect in FLYING and is ignored during another transform,
        // the tutorial or a crash.
        if (gameManager.Fsm.ActiveStateName == "FLYING")
        {
            finn.transform.Find("TransformAnim").GetComponent<ParticleSystem>().Stop();
            finn.transform.Find("TransformAnim").GetComponent<ParticleSystem>().Play();

            gameManager.SendEvent("CLOUD_TRANSFORM");
            sfx("bonus");
            Invoke("boostSound", 1);
        }
    }

    private void boostSound()
    {
        sfx("finn_cloud_boost");
    }

    public void PLANE_TRANSFORM(Notification notification)
    {
        if (gameManager.Fsm.ActiveStateName == "FLYING")
        {
            sfx("bonus");
            Invoke("boostSound", 1);

            finn.transform.Find("TransformAnim").GetComponent<ParticleSystem>().Stop();
            finn.transform.Find("TransformAnim").GetComponent<ParticleSystem>().Play();

            gameManager.SendEvent("PLANE_TRANSFORM");
        }
    }

    public void HIT_TRAMPOLINE(Notification notification)
    {
        if (gameManager.Fsm.ActiveStateName == "FLYING")
        {
            // The speed is sent out at 45 degrees up and forward: its magnitude times the bounce.
            // Example: |v| 20 with bounce 1.5 gives about (21.2, 21.2). Once the uses reach 0, the
            // trampoline's activeIA is turned off.
            trampolineNum--;
            sfx("trampolin");
            currentSpeed.Value = new Vector2(0.707f, 0.707f) * currentSpeed.Value.magnitude * trampolineRatio;
            IsGlobalZCamOffsetActive = false;
            targetCamTargetOffset = new Vector3(-100, -100, -300);
            gameManager.SendEvent("HIT_TRAMPOLINE");
            camSmoothingRatio = 0.2f;
            if (trampolineNum <= 0 && trampoline)
            {
                trampoline.GetComponent<BonusTrampoline>().activeIA = false;
            }
        }
    }

    public void OnEndTrampoline()
    {
        // The offset is taken again from the camera's actual position, so the follow eases from
        // there back to the default z -700 without a jump.
        camCurrentPos = localToLocal(cameraTarget.transform.parent, Camera.main.transform.parent, cameraTarget.transform.localPosition);
        targetCamTargetOffset = new Vector3(0, 0, -700);
        IsGlobalZCamOffsetActive = true;
        currentCamTargetOffset = Camera.main.transform.localPosition - camCurrentPos;
        camSmoothingRatio = 0.1f;
    }
}
