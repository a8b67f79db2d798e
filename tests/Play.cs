using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh game for one test: the engine and PlayerPrefs reset, the start's scene loaded with its
/// GameManager state machine, its player, and the first frame run.</summary>
public class Play
{
    public readonly GameScene scene;
    public readonly Player player;
    public readonly List<string> log = new List<string>();

    /// <param name="before">Runs after the reset and before the scene loads (saved progress, extra objects).</param>
    public Play(int seed = 5, Action before = null)
    {
        EngineHost.Reset();
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(seed);
        before?.Invoke();
        scene = GameScene.Load();
        player = new Player(scene, log.Add);
        player.Frame();
    }

    public FinnGame game => scene.finnGame;
    public Transform finn => scene.finn;
    public string State => player.State;
    public HutongGames.PlayMaker.FsmVector2 speed => scene.Fsm.Variables.GetFsmVector2("currentSpeed");
    public HutongGames.PlayMaker.FsmInt energy => scene.Fsm.Variables.GetFsmInt("currentEnergy");
    public float scrollX => game.transform.Find("level").GetComponent<ParallaxContainer>().scrollX;

    /// <summary>A full pull, released at the gauge's middle, until Finn flies.</summary>
    public void Launch()
    {
        Assert.True(player.Pull(200, 155));
        Assert.True(player.RunUntil(() => State == "FLYING", 2));
    }

    public void Frames(float seconds) => player.Frames(seconds);

    /// <summary>Runs frames without the player's answers (no tutorial taps, kicks or steering).</summary>
    public static void Raw(float seconds)
    {
        for (float t = 0; t < seconds; t += EngineHost.FrameTime) EngineHost.RunFrame();
    }

    public static bool RawUntil(Func<bool> done, float seconds = 10)
    {
        for (float t = 0; t < seconds && !done(); t += EngineHost.FrameTime) EngineHost.RunFrame();
        return done();
    }

    /// <summary>Puts Finn low and falling, as before a kick or a crash.</summary>
    public void Falling(float y, Vector2 v)
    {
        finn.localPosition = new Vector3(finn.localPosition.x, y, 0);
        speed.Value = v;
    }

    public int Active(string name)
    {
        int n = 0;
        for (int i = 0; i < game.bonusAndMonsters.childCount; i++)
        {
            Transform c = game.bonusAndMonsters.GetChild(i);
            if (c.name == name && c.gameObject.activeSelf) n++;
        }
        return n;
    }

    public bool RunUntil(Func<bool> done, float seconds = 10) => player.RunUntil(done, seconds);

    static FieldInfo FieldOf(Type t, string name)
    {
        for (; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) return f;
        }
        throw new ArgumentException(name);
    }

    public static T Get<T>(object o, string name) => (T)FieldOf(o.GetType(), name).GetValue(o);

    public static void Set(object o, string name, object value) => FieldOf(o.GetType(), name).SetValue(o, value);

    public static object Call(object o, string name, params object[] args)
    {
        return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, args);
    }

    public ObjectPool Pool(string name) => Get<Dictionary<string, ObjectPool>>(game, "poolsList")[name];

    /// <summary>Takes an item from its pool as spawnObject does and puts it on Finn (offset in level units).</summary>
    public GameObject Place(string name, float dx = 0, float dy = 0)
    {
        GameObject item = Pool(name).GetInstance();
        item.name = name;
        item.SendMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
        item.transform.localPosition = finn.localPosition + new Vector3(dx, dy, 0);
        return item;
    }

    public string Text(string hudPath) => player.Hud(hudPath);

    public GameObject Hud(string path) => scene.hud.Find(path).gameObject;
}
