// The engine's part of loading the game scene: the objects, components and inspector fields that the
// scripts look up, the prefabs registered for Resources.Load, and the GameManager state
// machine that the scene's PlayMaker graph holds. Art is blank: Images and Texts with no sprite or font.
using System;
using System.Collections.Generic;
using DoozyUI;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene by hand and keeps the references that the game's scripts and Program need.
/// Every field is null until Load has run Build, which sets them in a fixed order: prefabs, camera
/// and HUD canvas, FSMs, HUD, game object, then states.
/// </summary>
public class GameScene
{
    /// <summary>
    /// The ground height handed to FinnGame.GroundPosition in FieldsOfFinnGame.
    /// </summary>
    public const float Ground = 0;

    public FinnGame finnGame;
    public PlayMakerFSM gameManager;
    /// <summary>
    /// finn is set in BuildSlingshot, hud and field1 in Build, and tutos and scorePanel in
    /// BuildHud.
    /// </summary>
    public Transform finn, hud, tutos, scorePanel, field1;
    public DragSlingshot slingshot;
    public PowerGame powerGame;
    public DragCloudScript kickButton;
    public PlaneControllerScript planeButton;
    public NotifData notifData;
    /// <summary>
    /// The banner machine's SHOW state adds one "text [picture]" line per GAME_NOTIFICATION;
    /// nothing in this class clears it.
    /// </summary>
    public readonly List<string> notifications = new List<string>();
    /// <summary>Set by a trampoline bounce; the bounce is over when Finn stops rising.</summary>
    bool bouncing;

    /// <summary>
    /// Throws until Build has added the GameManager PlayMakerFSM, so DeclareVariables and
    /// DeclareStates can only run after that step.
    /// </summary>
    public Fsm Fsm => gameManager.Fsm;

    /// <summary>Builds and loads the scene: Awake and OnEnable run as the engine would on load.</summary>
    public static GameScene Load()
    {
        GameScene s = new GameScene();
        s.Build();
        return s;
    }

    /// <summary>
    /// Creates a named object under parent, or at the root when parent is null. SetParent with
    /// worldPositionStays false keeps the local values, and the position is set afterwards, so x
    /// and y are local to the parent and z is always 0.
    /// </summary>
    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, bool ui = false)
    {
        GameObject o = new GameObject(name);
        // Added before anything else so that UiObj can cast transform to RectTransform.
        if (ui) o.AddComponent<RectTransform>();
        if (parent != null) o.transform.SetParent(parent, false);
        o.transform.localPosition = new Vector3(x, y, 0);
        return o;
    }

    /// <summary>
    /// A UI object with a RectTransform sized w by h, which is 100 by 40 unless given.
    /// </summary>
    static GameObject UiObj(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 40)
    {
        GameObject o = Obj(name, parent, x, y, true);
        ((RectTransform)o.transform).sizeDelta = new Vector2(w, h);
        return o;
    }

    static Text Label(string name, Transform parent, float x = 0, float y = 0) => UiObj(name, parent, x, y).AddComponent<Text>();

    /// <summary>
    /// Attaches a DoozyUI UIElement with the given name and category, and returns the same object
    /// so callers can chain SetActive.
    /// </summary>
    static GameObject Element(GameObject o, string name, string category)
    {
        UIElement e = o.AddComponent<UIElement>();
        e.elementName = name;
        e.elementCategory = category;
        return o;
    }

    /// <summary>
    /// The order of steps matters. Prefabs are registered before FieldsOfFinnGame loads Bam, and
    /// the GameManager FSM exists before anything reads Fsm. The game object stays inactive until
    /// its fields are set. DeclareStates runs last because its actions bind to finnGame, slingshot
    /// and powerGame, which must already be set.
    /// </summary>
    void Build()
    {
        // The game data is parsed once and shared by RegisterPrefabs (prefab names) and BuildHud
        // (upgrade levels and tower positions).
        JSONObject data = new JSONObject(Trad.GetGDText("gameData"));
        RegisterPrefabs(data);

        // Camera, with the HUD canvas in front of it (a canvas in camera space: one unit per pixel).
        GameObject rig = Obj("CameraRig", null);
        GameObject cam = Obj("Main Camera", rig.transform);
        // The camera sits 300 units up and 1000 units back from the rig.
        cam.transform.localPosition = new Vector3(0, 300, -1000);
        Camera camera = cam.AddComponent<Camera>();
        // Kept inactive while the HUD is built, so its scripts do not wake until it is activated
        // near the end of Build.
        GameObject hudCanvas = UiObj("HUDCanvas", cam.transform, 0, 0, Screen.width, Screen.height);
        hudCanvas.SetActive(false);
        hudCanvas.transform.localPosition = new Vector3(0, 0, 100);
        // The visible height at distance 100 is 2·100·tan(fov/2), and dividing it by Screen.height
        // gives world units per pixel. Example: a 60° field of view and a 600-pixel screen give
        // 115.47 / 600 ≈ 0.192.
        float pixel = 2 * 100 * (float)Math.Tan(camera.fieldOfView * Mathf.Deg2Rad / 2) / Screen.height;
        hudCanvas.transform.localScale = new Vector3(pixel, pixel, pixel);
        hudCanvas.AddComponent<Canvas>();
        hud = hudCanvas.transform;

        // The ads service, before the game object so that FinnGame.Awake subscribes to its AdFinished.
        Obj("Ads", null).AddComponent<AdsController>();
        GameObject manager = Obj("GameManager", null);
        // Must be added before DeclareVariables, which reaches the graph through the Fsm property.
        gameManager = manager.AddComponent<PlayMakerFSM>();
        DeclareVariables();

        GameObject notif = Obj("NotifData", null);
        notifData = notif.AddComponent<NotifData>();
        // NotifData carries its own PlayMakerFSM, the banner machine, separate from the
        // GameManager graph.
        DeclareBanner(notif.AddComponent<PlayMakerFSM>().Fsm);

        // The HUD is loaded before the game object, so its scripts start first (FinnGame.Start fills the
        // energy bar that FinnEnergyBar.Start looks up); it is activated after FinnGame's Awake.
        BuildHud(data, camera);
        // The game object, inactive until its inspector fields are set.
        GameObject game = Obj("Game", null);
        game.SetActive(false);
        finnGame = game.AddComponent<FinnGame>();
        GameObject level = Obj("level", game.transform);
        level.AddComponent<ParallaxContainer>();
        // The playfield is a 4000 by 2000 canvas under the parallax level; it gets its
        // ParallaxPlan further down.
        GameObject field = UiObj("Field1", level.transform, 0, 0, 4000, 2000);
        field.AddComponent<Canvas>();
        field1 = field.transform;

        // One parallax tile, 120 below the field origin, with rock, tree and bush images as its
        // features.
        GameObject tile = Obj("tile", field.transform, 0, -120);
        tile.AddComponent<ParallaxTile>();
        GameObject features = Obj("features", tile.transform);
        foreach (string f in new[] { "rock", "tree", "bush" }) UiObj(f, features.transform).AddComponent<Image>();
        GameObject tower = UiObj("tower", field.transform, 0, 0, 200, 600);
        tower.AddComponent<Image>();
        GameObject bonusAndMonsters = Obj("bonusAndMonsters", field.transform);
        bonusAndMonsters.AddComponent<CanvasGroup>();
        // The best-distance flag keeps its BestDistanceNumber2 label under the animated flag
        // child.
        GameObject flag = Obj("BestDistanceFlag", field.transform);
        GameObject flagAnim = Obj("flag", flag.transform);
        flagAnim.AddComponent<Animator>();
        Label("BestDistanceNumber2", flagAnim.transform);

        // Sets finn and slingshot, which FieldsOfFinnGame and DeclareStates read.
        BuildSlingshot(field.transform);

        // Needs finn from BuildSlingshot and the HUD children from BuildHud, so it can only run
        // after both.
        FieldsOfFinnGame(tower, bonusAndMonsters);
        // Added after the tile is built so that the single TilesSet can point at its ParallaxTile.
        field.AddComponent<ParallaxPlan>().tileSetArray = new[] { new TilesSet { tile = tile.GetComponent<ParallaxTile>() } };
        game.SetActive(true);
        hudCanvas.SetActive(true);
        // The states are declared only after everything their actions call has been set.
        DeclareStates();
    }

    /// <summary>
    /// Creates one empty prefab per name in gameData's prefab list, plus Bam and Pouf, and
    /// registers each one so Resources.Load finds it by path.
    /// </summary>
    void RegisterPrefabs(JSONObject data)
    {
        Dictionary<string, Func<GameObject, Component>> scripts = new Dictionary<string, Func<GameObject, Component>>
        {
            { "Foe", o => o.AddComponent<FoeScript>() },
            { "Sandwich", o => o.AddComponent<BonusSandwich>() },
            { "Cloud", o => o.AddComponent<BonusCloud>() },
            { "Plane", o => o.AddComponent<BonusPlane>() },
            { "Trampoline", o => o.AddComponent<BonusTrampoline>() },
        };
        // The list is read in pairs: even entries are names and odd entries are skipped. The Count
        // - 1 bound drops an unpaired last entry. Example: six entries give names at 0, 2 and 4.
        for (int i = 0; i < data["prefabs"].list.Count - 1; i += 2)
        {
            string name = data["prefabs"][i].str;
            GameObject prefab = new GameObject(name);
            Resources.Register("Prefabs/MainGame/" + name, prefab);
            // A name missing from scripts throws KeyNotFoundException here.
            scripts[name](prefab);
            // A radius of 60 matches the 120 by 120 body image.
            prefab.AddComponent<Collider2D>().radius = 60;
            UiObj("body", prefab.transform, 0, 0, 120, 120).AddComponent<Image>();
        }
        GameObject bam = new GameObject("Bam");
        Resources.Register("Prefabs/MainGame/Bam", bam);
        bam.AddComponent<ParticleSystem>();
        bam.AddComponent<AutoDestroy>();
        GameObject pouf = new GameObject("Pouf");
        // Pouf is registered at the root path "Pouf", not under Prefabs/MainGame, and unlike Bam
        // it has no AutoDestroy.
        Resources.Register("Pouf", pouf);
        pouf.AddComponent<ParticleSystem>();
    }

    /// <summary>
    /// Builds the slingshot at (0, 250) in the field, with Finn under targetSling so that he moves
    /// with the pulled target, and adds the drag area that drives it.
    /// </summary>
    void BuildSlingshot(Transform field)
    {
        GameObject sling = Obj("slingshot", field, 0, 250);
        Obj("center", sling.transform, 100, 300, true);
        foreach (string link in new[] { "link1", "link2" }) UiObj(link, sling.transform, 0, 0, 10, 8).AddComponent<Image>();
        Obj("t1", sling.transform, -20, 40);
        Obj("t2", sling.transform, 20, 40);
        GameObject target = Obj("targetSling", sling.transform);
        Obj("p1", target.transform, 0, 12);
        Obj("p2", target.transform, 0, -12);

        // finn is parented to targetSling, not to the field.
        GameObject f = Obj("finn", target.transform);
        finn = f.transform;
        f.AddComponent<FinnScript>();
        f.AddComponent<Collider2D>().radius = 60;
        Obj("jake", finn);
        GameObject trail = Obj("trail", finn);
        trail.AddComponent<TrailRenderer>();
        trail.AddComponent<AnimTrail>();
        foreach (string p in new[] { "smoke", "LoveAnim", "SandwichAnim", "TransformAnim" }) Obj(p, finn).AddComponent<ParticleSystem>();
        GameObject kick = Obj("kickAnim", finn);
        kick.AddComponent<KickAnim>();
        kick.AddComponent<Animator>();

        // One child per Finn state; finnDown gets an AnimPlayer over four AnimFrames, each with
        // frameRepeat 3.
        Transform states = Obj("finnStates", finn).transform;
        Obj("finnRoll", states);
        GameObject down = Obj("finnDown", states);
        GameObject anim = Obj("anim", down.transform);
        for (int i = 0; i < 4; i++) Obj("frame" + i, anim.transform).AddComponent<AnimFrame>().frameRepeat = 3;
        anim.AddComponent<AnimPlayer>();
        GameObject alert = Obj("kickAlert", down.transform);
        alert.AddComponent<Animator>();
        alert.AddComponent<RotateLoop>();
        GameObject cloud = Obj("finnCloud", states);
        Obj("jake", cloud.transform);
        Obj("finn", cloud.transform);
        Obj("finnPlane", states);
        Obj("crashAnim", states).AddComponent<Animator>();
        UiObj("mudAnim", states, 0, 0, 0, 60);

        // The drag area sits at the same (0, 250) offset as the slingshot and covers 1600 by 1000.
        GameObject area = UiObj("dragArea", field, 0, 250, 1600, 1000);
        area.AddComponent<Image>();
        slingshot = area.AddComponent<DragSlingshot>();
        // DragSlingshot gets the target object it moves.
        slingshot.targetSling = target;
    }

    /// <summary>
    /// Builds the HUD under the camera canvas. Program and FinnGame find these objects by name and
    /// path, so renaming one breaks those lookups.
    /// </summary>
    void BuildHud(JSONObject data, Camera camera)
    {
        scorePanel = UiObj("ScorePanel", hud, 0, 0, 600, 400).transform;
        Element(scorePanel.gameObject, "ScorePanel", "HUD");
        // Each row has a num label, a coins label 200 to the right and a hidden badge; Program
        // prints "best!" for a row whose badge is active.
        foreach (string score in new[] { "distance", "speed", "monsters" })
        {
            Transform l = Obj(score, scorePanel).transform;
            Label("num", l);
            Label("coins", l, 200);
            UiObj("badge", l).SetActive(false);
        }
        GameObject total = Obj("total", scorePanel);
        Label("coins", total.transform, 200);
        // Hidden at load; Program waits for it to become active before it reads the score panel.
        Element(total, "ScoreTotal", "HUD").SetActive(false);
        foreach (string who in new[] { "finn", "jack" }) Element(UiObj(who, scorePanel), who, "ScorePannel").SetActive(false);

        GameObject trophy = Obj("TrophyAnimation", hud);
        trophy.AddComponent<Animator>();
        Transform front = Obj("TrophyFront", Obj("Trophy", Obj("Root", trophy.transform).transform).transform).transform;
        // Five trophy cards, each with eight item images in its stripe and labels named level1 to
        // level4.
        foreach (string card in new[] { "sandwich", "punch", "princess", "cloud", "plane" })
        {
            GameObject c = Obj(card, front);
            Transform items = Obj("items", Obj("Stripe", c.transform).transform).transform;
            for (int i = 0; i < 8; i++) UiObj("item" + i, items).AddComponent<Image>();
            Transform texts = Obj("Texts", c.transform).transform;
            for (int i = 0; i < 4; i++) Label("level" + (i + 1), texts);
        }

        tutos = Obj("tutos", hud).transform;
        UiObj("launch", tutos, 0, 0, 400, 300).AddComponent<Image>();
        UiObj("missions", tutos, 0, 0, Screen.width, Screen.height).AddComponent<HideTutoMissions>();
        // Three full-screen tutorial panels, each with a highlight mask. Their Hide scripts are
        // attached afterwards by finding the panels by name.
        foreach (string t in new[] { "kick", "cloud", "plane" })
        {
            GameObject tuto = UiObj(t, tutos, 0, 0, Screen.width, Screen.height);
            UiObj("mask", Obj("highlight", tuto.transform).transform).AddComponent<Image>();
        }
        tutos.Find("kick").gameObject.AddComponent<HideTutoKick>();
        tutos.Find("cloud").gameObject.AddComponent<HideTutoCloud>();
        tutos.Find("plane").gameObject.AddComponent<HideTutoPlane>();

        GameObject debugPanel = Obj("DEBUG_PANEL", hud);
        debugPanel.AddComponent<FPSDisplay>();
        GameObject console = Obj("DebugConsole", debugPanel.transform);
        Label("Text", Obj("Text", console.transform).transform);
        console.AddComponent<DebugConsole>();
        Transform buttons = Obj("DebugButtons", debugPanel.transform).transform;
        foreach (string u in new[] { "sandwich", "powerGaugeSpeed", "energyMax", "cloud", "trampoline", "plane" })
        {
            // Capitalises the first letter: "powerGaugeSpeed" gives "PowerGaugeSpeedToggleGroup".
            string group = char.ToUpper(u[0]) + u.Substring(1) + "ToggleGroup";
            Transform g = Obj(group, buttons).transform;
            // One toggle per level that the game data lists for this upgrade.
            for (int i = 0; i < data["upgrades"][u].list.Count; i++) UiObj("level" + i, g).AddComponent<Toggle>();
        }

        GameObject topLeft = UiObj("TopLeftInfos", hud, -400, 330);
        Label("distance", topLeft.transform);
        Element(topLeft, "TopLeftInfos", "HUD");
        GameObject bottom = UiObj("BottomInfos", hud, 0, -330);
        Label("altitude", bottom.transform, -100);
        Label("speed", bottom.transform, 100);
        Element(bottom, "BottomInfos", "HUD");
        GameObject line = UiObj("bottomLine", hud, 0, -360, 800, 10);
        Transform checkPoints = Obj("checkPoints", line.transform).transform;
        // One checkpoint per tower position, spaced 100 apart along the line: three towers give x
        // = 100, 200 and 300.
        for (int i = 0; i < data["towersPositions"].list.Count; i++) Obj("checkPoint" + i, checkPoints, 100 * (i + 1));
        Obj("Finn", line.transform);
        Obj("Best", line.transform);
        // The coins counter that FieldsOfFinnGame hands to FinnGame as coinsText.
        UiObj("coins", hud, 400, 330).AddComponent<TMPro.TextMeshProUGUI>();

        GameObject energy = UiObj("FinnEnergyBar", hud, -400, 280);
        energy.AddComponent<LayoutGroup>();
        energy.AddComponent<FinnEnergyBar>();
        GameObject bar = UiObj("Bar", energy.transform);
        bar.AddComponent<EnergyBar>();
        bar.AddComponent<EnergyBarToolkit.RepeatedRendererUGUI>();

        GameObject kick = UiObj("kickButton", hud, 400, -300, 160, 160);
        kick.AddComponent<Image>();
        kick.AddComponent<Button>();
        kickButton = kick.AddComponent<DragCloudScript>();
        // The plane control covers the whole screen.
        GameObject plane = UiObj("planeButton", hud, 0, 0, Screen.width, Screen.height);
        planeButton = plane.AddComponent<PlaneControllerScript>();

        Element(UiObj("PauseScreen", hud), "PauseScreen", "HUD").SetActive(false);
        Element(UiObj("BtnPause", hud, 480, 350), "BtnPause", "HUD");
        GameObject power = UiObj("PowerGame", hud, 0, 300, 600, 40);
        powerGame = power.AddComponent<PowerGame>();
        UiObj("lightningbolt", power.transform).AddComponent<Image>();
    }

    /// <summary>
    /// Fills FinnGame's inspector fields from the built objects. If a name changes, the hud.Find
    /// and finn.Find lookups return null, and the GetComponent or .gameObject call after them
    /// throws.
    /// </summary>
    void FieldsOfFinnGame(GameObject tower, GameObject bonusAndMonsters)
    {
        finnGame.finn = finn;
        finnGame.topLeftInfos = hud.Find("TopLeftInfos").gameObject;
        finnGame.bottomInfos = hud.Find("BottomInfos").gameObject;
        finnGame.bottomLine = hud.Find("bottomLine").gameObject;
        finnGame.tower = tower;
        // kickAnimPrefab is Finn's own kickAnim child, not a registered prefab.
        finnGame.kickAnimPrefab = finn.Find("kickAnim").gameObject;
        finnGame.bonusAndMonsters = bonusAndMonsters.transform;
        // Works only because RegisterPrefabs has already run.
        finnGame.bamPrefab = Resources.Load<GameObject>("Prefabs/MainGame/Bam");
        finnGame.coinsText = hud.Find("coins").GetComponent<TMPro.TextMeshProUGUI>();
        finnGame.GroundPosition = Ground;
    }

    /// <summary>
    /// Declares the GameManager's own variables first, then the PlayMaker globals that other graphs
    /// share.
    /// </summary>
    void DeclareVariables()
    {
        foreach (string f in new[] { "BASE_SPEED", "GRAVITY", "FRICTION", "FRICTION_MIN_SPEED", "FRICTION_RATIO_1" }) Fsm.Variables.Add(new FsmFloat(f));
        Fsm.Variables.Add(new FsmInt("currentEnergy"));
        Fsm.Variables.Add(new FsmVector2("currentSpeed"));
        Fsm.Variables.Add(new FsmVector2("KICK_POWER"));
        Fsm.Variables.Add(new FsmBool("isStringTensionMax"));
        // Globals belong to PlayMakerGlobals, not to this graph.
        FsmVariables globals = PlayMakerGlobals.Instance.Variables;
        // Their defaults as the graph's editor holds them; FinnGame.Start sets them from the upgrades.
        ((FsmFloat)globals.Add(new FsmFloat("PowerGaugeSpeed"))).Value = 1;
        ((FsmFloat)globals.Add(new FsmFloat("PowerRatio"))).Value = 1;
        ((FsmInt)globals.Add(new FsmInt("EnergyMax"))).Value = 3;
    }

    /// <summary>The banner machine: each GAME_NOTIFICATION shows NotifData's text and picture.</summary>
    void DeclareBanner(Fsm banner)
    {
        banner.AddState("IDLE");
        // SHOW records the banner and fires FINISHED at once, so the machine is back in IDLE
        // before the next notification.
        banner.AddState("SHOW").Enter.Add(() =>
        {
            notifications.Add(notifData.notifText + " [" + notifData.notifPicture + "]");
            banner.Event("FINISHED");
        });
        banner.AddTransition("IDLE", "GAME_NOTIFICATION", "SHOW");
        banner.AddTransition("SHOW", "FINISHED", "IDLE");
    }

    /// <summary>The GameManager graph: states, transitions and the actions that call the scripts.</summary>
    void DeclareStates()
    {
        // Looked up once and captured by the actions below, which read and write the same variable
        // objects the scripts see.
        FsmVector2 speed = Fsm.Variables.GetFsmVector2("currentSpeed");
        FsmInt energy = Fsm.Variables.GetFsmInt("currentEnergy");
        FsmState aiming = Fsm.AddState("AIMING");
        // Runs every frame while the player is aiming.
        aiming.EveryFrame.Add(finnGame.zoomSlingshot);
        Fsm.AddState("RELEASE").Enter.Add(() =>
        {
            // A release without full string tension fails and returns to AIMING through FAILED.
            if (!Fsm.Variables.FindFsmBool("isStringTensionMax").Value)
            {
                slingshot.failedLaunch();
                Fsm.Event("FAILED");
                return;
            }
            // The launch speed is the direction scaled by BASE_SPEED and the gauge power. Example:
            // direction (0.6, 0.8), BASE_SPEED 50 and power 0.5 give (15, 20).
            float power = powerGame.stopGauge();
            Vector2 direction = slingshot.launchFinn();
            speed.Value = direction * Fsm.Variables.GetFsmFloat("BASE_SPEED").Value * power;
            finnGame.unZoomSlingshot();
            // LAUNCHING has no actions; it waits for the slingAnimComplete event.
            Fsm.Event("LAUNCHED");
        });
        Fsm.AddState("LAUNCHING");
        Fsm.AddState("LAUNCH").Enter.Add(() =>
        {
            finnGame.launchFinnGame();
            Fsm.Event("FINISHED");
        });
        FsmState flying = Fsm.AddState("FLYING");
        flying.EveryFrame.Add(finnGame.finnFly);
        flying.EveryFrame.Add(finnGame.zoomCam);
        flying.EveryFrame.Add(finnGame.updateBottomInfo);
        // Ends a trampoline bounce once, on the first frame after TRAMPOLINE whose vertical speed
        // is at or below zero. Example: y speeds of 12, 5 and -1 call OnEndTrampoline on the -1
        // frame.
        flying.EveryFrame.Add(() =>
        {
            if (bouncing && speed.Value.y <= 0)
            {
                bouncing = false;
                finnGame.OnEndTrampoline();
            }
        });
        Fsm.AddState("KICK").Enter.Add(() =>
        {
            // With no energy left the kick spends nothing and shows nothing, but the state still
            // returns to FLYING.
            if (energy.Value > 0)
            {
                energy.Value--;
                // The energy bar is looked up on each kick rather than stored.
                UnityEngine.Object.FindObjectOfType<FinnEnergyBar>().updateEnergy(energy.Value);
                finnGame.showKickAnim();
            }
            Fsm.Event("FINISHED");
        });
        Fsm.AddState("KICK_ASS").Enter.Add(() =>
        {
            // kickAss gets the current speed, and its result is added to that speed.
            speed.Value += finnGame.kickAss(speed.Value);
            Fsm.Event("FINISHED");
        });
        Fsm.AddState("COLLIDE").Enter.Add(() =>
        {
            finnGame.collideEnemy();
            Fsm.Event("FINISHED");
        });
        Fsm.AddState("TRAMPOLINE").Enter.Add(() =>
        {
            // Only raises the flag that FLYING's per-frame check reads.
            bouncing = true;
            Fsm.Event("FINISHED");
        });
        // CLOUD and PLANE run their scripts every frame, and TUTO has no actions. CRASHED calls
        // crash on entry and has no outgoing transition.
        Fsm.AddState("CLOUD").EveryFrame.Add(finnGame.finnCloud);
        Fsm.AddState("PLANE").EveryFrame.Add(finnGame.finnPlane);
        Fsm.AddState("TUTO");
        Fsm.AddState("CRASHED").Enter.Add(finnGame.crash);

        // Event names must match the ones the scripts send to this graph.
        Fsm.AddTransition("AIMING", "STRING_RELEASED", "RELEASE");
        Fsm.AddTransition("RELEASE", "FAILED", "AIMING");
        Fsm.AddTransition("RELEASE", "LAUNCHED", "LAUNCHING");
        Fsm.AddTransition("LAUNCHING", "slingAnimComplete", "LAUNCH");
        Fsm.AddTransition("LAUNCH", "FINISHED", "FLYING");
        // The one-shot states all return to FLYING on FINISHED.
        foreach (string s in new[] { "KICK", "KICK_ASS", "COLLIDE", "TRAMPOLINE" }) Fsm.AddTransition(s, "FINISHED", "FLYING");
        Fsm.AddTransition("FLYING", "KICK", "KICK");
        Fsm.AddTransition("FLYING", "KICK_ASS", "KICK_ASS");
        Fsm.AddTransition("FLYING", "COLLIDE_ENEMY", "COLLIDE");
        Fsm.AddTransition("FLYING", "HIT_TRAMPOLINE", "TRAMPOLINE");
        Fsm.AddTransition("FLYING", "CLOUD_TRANSFORM", "CLOUD");
        Fsm.AddTransition("FLYING", "PLANE_TRANSFORM", "PLANE");
        // Crash and tutorial are reachable from FLYING, CLOUD and PLANE. The TUTO_END events
        // choose which of these states to resume.
        foreach (string s in new[] { "FLYING", "CLOUD", "PLANE" })
        {
            Fsm.AddTransition(s, "CRASH", "CRASHED");
            Fsm.AddTransition(s, "TUTO", "TUTO");
        }
        Fsm.AddTransition("CLOUD", "END_TRANSFORM", "FLYING");
        Fsm.AddTransition("PLANE", "END_TRANSFORM", "FLYING");
        Fsm.AddTransition("TUTO", "TUTO_END", "FLYING");
        Fsm.AddTransition("TUTO", "TUTO_END_CLOUD", "CLOUD");
        Fsm.AddTransition("TUTO", "TUTO_END_PLANE", "PLANE");
    }
}
