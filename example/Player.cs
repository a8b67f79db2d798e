// Plays the player's part through the same pointer events and button presses the game receives, runs the
// engine's frames, and plays the animation clips' events (the kick clip's OnKick) in the clips' place.
using System;
using System.Collections.Generic;
using DoozyUI;
using UnityEngine;
using UnityEngine.EventSystems;

public class Player
{
    readonly GameScene scene;
    readonly Action<string> log;
    readonly Animator kickAlert, kickClip;
    int alertsSeen, kicksSeen, notificationsSeen;
    float alertTime = -1;
    readonly List<float> kickEvents = new List<float>();
    readonly Dictionary<MonoBehaviour, float> tutoShown = new Dictionary<MonoBehaviour, float>();
    string lastState;
    bool holding;
    float dragY;

    public Player(GameScene scene, Action<string> log)
    {
        this.scene = scene;
        this.log = log;
        kickAlert = scene.finn.Find("finnStates/finnDown/kickAlert").GetComponent<Animator>();
        kickClip = scene.finn.Find("kickAnim").GetComponent<Animator>();
        scene.gameManager.gameObject.AddComponent<RunLog>().log = log;
    }

    public string State => scene.Fsm.ActiveStateName;
    public int Energy => scene.Fsm.Variables.GetFsmInt("currentEnergy").Value;
    public Vector2 Speed => scene.Fsm.Variables.GetFsmVector2("currentSpeed").Value;
    public string Hud(string path) => scene.hud.Find(path).GetComponent<UnityEngine.UI.Text>().text;

    static PointerEventData At(Vector3 screen) => new PointerEventData(EventSystem.current) { position = screen };

    PointerEventData AtWorld(Vector3 world) => At(Camera.main.WorldToScreenPoint(world));

    /// <summary>Runs one frame, then answers what the frame showed: tutorials, the kick alert, transforms.</summary>
    public void Frame()
    {
        EngineHost.RunFrame();
        React();
    }

    public void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += EngineHost.FrameTime) Frame();
    }

    /// <summary>Pulls the slingshot by `distance` toward `angle` degrees (0 = right), then releases it when the
    /// power gauge's bolt is near its middle. Returns whether Finn was launched.</summary>
    public bool Pull(float distance, float angle)
    {
        if (scene.tutos.Find("launch").gameObject.activeSelf) log("tutorial shown: launch");
        Transform sling = scene.slingshot.targetSling.transform;
        Vector3 start = scene.field1.InverseTransformPoint(sling.position);
        Vector3 way = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0);
        scene.slingshot.OnPointerDown(AtWorld(sling.position));
        for (int i = 1; i <= 12; i++)
        {
            Frame();
            scene.slingshot.OnDrag(AtWorld(scene.field1.TransformPoint(start + way * distance * Mathf.Min(1, i / 10f))));
        }
        Transform bolt = scene.powerGame.transform.Find("lightningbolt");
        for (int i = 0; i < 180 && Mathf.Abs(bolt.localPosition.x) > 30; i++) Frame();
        scene.slingshot.OnPointerUp(AtWorld(sling.position));
        bool launched = State != "AIMING";
        log(launched ? "launch: speed " + Speed + ", power gauge bolt at " + Mathf.Round(bolt.localPosition.x)
                     : "failed launch: a pull of " + distance + " toward " + angle + " degrees is not full, the sling springs back");
        return launched;
    }

    /// <summary>Runs frames until the state machine reaches `state` (or the time runs out).</summary>
    public bool RunUntil(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds; t += EngineHost.FrameTime)
        {
            if (done()) return true;
            Frame();
        }
        return done();
    }

    void React()
    {
        string state = State;
        if (state != lastState)
        {
            if ((lastState == "CLOUD" || lastState == "PLANE") && state == "FLYING") log("transform ends");
            if (lastState == "FLYING" && (state == "CLOUD" || state == "PLANE")) log("transform: " + state);
            if (state == "CRASHED") log("crash");
            lastState = state;
        }
        while (notificationsSeen < scene.notifications.Count) log("notification: " + scene.notifications[notificationsSeen++]);

        TapTutorials();
        KickWhenAlerted(state);
        while (kicksSeen < kickClip.firedTriggers.Count)
        {
            if (kickClip.firedTriggers[kicksSeen++] == "kick") kickEvents.Add(Time.time + 0.15f);
        }
        foreach (float t in kickEvents.ToArray())
        {
            if (t > Time.time) continue;
            kickEvents.Remove(t);
            bool flying = State == "FLYING";
            scene.finn.GetComponentInChildren<KickAnim>().OnKick();
            log(flying ? "kick lands: speed " + Speed : "kick clip ends, nothing to kick in " + State);
        }

        // Cloud: drag the kick button up or down toward the next pickup; plane: hold the screen to climb toward it.
        Transform target = NextPickup();
        float climb = target == null ? 0 : (target.localPosition.y - scene.finn.localPosition.y) / Mathf.Max(1, (target.localPosition.x - scene.finn.localPosition.x) / Mathf.Max(1, Speed.x));
        if (state == "CLOUD" && scene.kickButton.enabled)
        {
            Vector3 button = Camera.main.WorldToScreenPoint(scene.kickButton.transform.position);
            if (!holding) scene.kickButton.OnPointerDown(At(button));
            holding = true;
            dragY += Mathf.Clamp(Mathf.Clamp(climb * 10, -150, 150) - dragY, -10, 10);
            scene.kickButton.OnDrag(At(button + new Vector3(0, dragY, 0)));
        }
        else if (state == "PLANE" && scene.planeButton.enabled)
        {
            if (climb > 0 != holding)
            {
                holding = climb > 0;
                if (holding) scene.planeButton.OnPointerDown(At(Vector3.zero));
                else scene.planeButton.OnPointerUp(At(Vector3.zero));
            }
        }
        else if (holding && state != "TUTO")
        {
            holding = false;
            dragY = 0;
            if (scene.kickButton.enabled) scene.kickButton.OnPointerUp(At(Vector3.zero));
            if (scene.planeButton.enabled) scene.planeButton.OnPointerUp(At(Vector3.zero));
        }
    }

    /// <summary>The nearest pickup ahead on screen: a sandwich when energy is not full, else a cloud, a plane or a foe.</summary>
    Transform NextPickup()
    {
        Transform items = scene.finnGame.bonusAndMonsters, best = null;
        for (int i = 0; i < items.childCount; i++)
        {
            Transform item = items.GetChild(i);
            float ahead = item.localPosition.x - scene.finn.localPosition.x;
            if (!item.gameObject.activeSelf || ahead < 150 || ahead > 2500 || item.name == "Trampoline") continue;
            if (best == null || Score(item) > Score(best) || (Score(item) == Score(best) && item.localPosition.x < best.localPosition.x)) best = item;
        }
        return best;
    }

    int Score(Transform item) => item.name == "Sandwich" ? 2 : item.name == "Foe" ? 0 : 1;

    /// <summary>A shown tutorial is read for half a second, then tapped away.</summary>
    void TapTutorials()
    {
        foreach (MonoBehaviour tap in new MonoBehaviour[] {
            UnityEngine.Object.FindObjectOfType<HideTutoMissions>(), UnityEngine.Object.FindObjectOfType<HideTutoKick>(),
            UnityEngine.Object.FindObjectOfType<HideTutoCloud>(), UnityEngine.Object.FindObjectOfType<HideTutoPlane>() })
        {
            if (tap == null || !tap.enabled)
            {
                if (tap != null) tutoShown.Remove(tap);
                continue;
            }
            if (!tutoShown.ContainsKey(tap))
            {
                tutoShown[tap] = Time.unscaledTime;
                log("tutorial shown: " + tap.name);
            }
            else if (Time.unscaledTime - tutoShown[tap] >= 0.5f)
            {
                ((IPointerDownHandler)tap).OnPointerDown(At(Vector3.zero));
            }
        }
    }

    /// <summary>The kick alert fires low over the ground; the player presses the kick button once the strength is
    /// full, half a second later, while energy is left.</summary>
    void KickWhenAlerted(string state)
    {
        while (alertsSeen < kickAlert.firedTriggers.Count)
        {
            string trigger = kickAlert.firedTriggers[alertsSeen++];
            alertTime = trigger == "alert" ? Time.time : -1;
            if (trigger == "alert") log("kick alert");
        }
        UnityEngine.UI.Button button = scene.kickButton.GetComponent<UnityEngine.UI.Button>();
        if (alertTime >= 0 && Time.time - alertTime >= 0.6f && state == "FLYING" && Energy > 0 && button.enabled)
        {
            alertTime = -1;
            scene.gameManager.SendEvent("KICK");
            log("kick button: energy left " + Energy);
        }
    }
}

/// <summary>Writes the game's notifications (foe hits, sandwiches, transforms, bounces) to the run's log.</summary>
public class RunLog : MonoBehaviour
{
    public Action<string> log;

    void Awake()
    {
        foreach (string n in new[] { GameEvents.FOE_COLLISION, GameEvents.EAT_SANDWICH, GameEvents.CLOUD_TRANSFORM, GameEvents.PLANE_TRANSFORM, GameEvents.HIT_TRAMPOLINE })
        {
            NotificationCenter.DefaultCenter.AddObserver(this, n);
        }
    }

    void FOE_COLLISION() => log("foe hit: speed " + FindObjectOfType<FinnGame>().currentSpeed.Value);
    void EAT_SANDWICH() => log("sandwich eaten: energy " + GameObject.Find("GameManager").GetComponent<PlayMakerFSM>().Fsm.Variables.GetFsmInt("currentEnergy").Value);
    void CLOUD_TRANSFORM() => log("cloud picked up");
    void PLANE_TRANSFORM() => log("plane picked up");
    void HIT_TRAMPOLINE() => log("trampoline bounce: speed " + FindObjectOfType<FinnGame>().currentSpeed.Value);
}
