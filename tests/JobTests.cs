using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DoozyUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test for each job of shared/jobs.md, through the game as the start joins it.</summary>
public class JobTests
{
    [Fact]
    public void StartAGame()
    {
        Play p = new Play(before: () =>
        {
            PlayerPrefs.SetInt("energyMax", 1);
            PlayerPrefs.SetInt("tuto_launch", 1);
            PlayerPrefs.SetFloat("lastFlagPos", 120);
        });
        Assert.Equal(45, p.scene.Fsm.Variables.GetFsmFloat("BASE_SPEED").Value);
        Assert.Equal(0.25f, p.scene.Fsm.Variables.GetFsmFloat("GRAVITY").Value);
        Assert.Equal(new Vector2(12, 30), p.scene.Fsm.Variables.GetFsmVector2("KICK_POWER").Value);
        Assert.Equal(4, p.energy.Value);
        Assert.True(p.Hud("DEBUG_PANEL/DebugButtons/EnergyMaxToggleGroup/level1").GetComponent<Toggle>().isOn);
        Assert.Equal(6, p.game.bonusAndMonsters.GetComponentsInChildren<FoeScript>().Length + Enumerable.Range(0, p.game.bonusAndMonsters.childCount).Count(i => p.game.bonusAndMonsters.GetChild(i).name == "Foe" && !p.game.bonusAndMonsters.GetChild(i).gameObject.activeSelf));
        Assert.True(p.Hud("tutos/missions").activeSelf);
        Assert.False(p.Hud("tutos/launch").activeSelf);
        Assert.Equal(120, p.Hud("bottomLine/Best").transform.localPosition.x);
        Assert.Equal(-10000, GameObject.Find("BestDistanceFlag").transform.position.x);
        Assert.Equal("AIMING", p.State);
    }

    [Fact]
    public void AimAndLaunch()
    {
        Play p = new Play();
        Assert.True(p.Hud("tutos/launch").activeSelf);
        float camZ = Camera.main.transform.localPosition.z;
        Assert.True(p.player.Pull(200, 155));
        Assert.False(p.Hud("tutos/launch").activeSelf);
        Assert.True(Camera.main.transform.localPosition.z > camZ);
        Vector2 dir = p.scene.slingshot.targetSling.transform.right;
        Assert.True(p.RunUntil(() => p.State == "FLYING", 1));
        Vector2 speed = p.speed.Value;
        Assert.InRange(speed.magnitude, 45 * 0.5f, 45);
        Assert.True(Vector2.Angle(speed, dir) < 1 && dir.x > 0 && dir.y > 0);
        Assert.Same(p.scene.field1, p.finn.parent);
        Assert.Equal(1, PlayerPrefs.GetInt("tuto_launch"));
    }

    [Fact]
    public void Fly()
    {
        Play p = new Play(before: () => PlayerPrefs.SetInt("tuto_kick", 1));
        p.Launch();
        p.energy.Value = 0;
        Vector2 v = p.speed.Value;
        float x = p.finn.localPosition.x;
        Play.Raw(EngineHost.FrameTime);
        Assert.InRange(p.speed.Value.y, v.y - 0.35f, v.y - 0.25f);
        Assert.InRange(p.finn.localPosition.x - x, v.x - 1, v.x);
        Assert.True(p.finn.Find("finnStates/finnRoll").gameObject.activeSelf);
        Assert.True(p.finn.Find("trail").gameObject.activeSelf);
        Play.Raw(1);
        Assert.Equal("" + Mathf.Round(p.scrollX), p.Text("TopLeftInfos/distance"));
        Assert.Equal("" + Mathf.Round(p.finn.localPosition.y / 20), p.Text("BottomInfos/altitude"));
        Assert.InRange(Camera.main.transform.position.x - p.finn.position.x, -400, 400);
        Assert.Contains(p.scene.field1.GetComponentsInChildren<ParallaxTile>(), t => Mathf.Abs(t.transform.position.x - Camera.main.transform.position.x) < 300);
        float width = p.finn.Find("trail").GetComponent<TrailRenderer>().startWidth;
        Play.Raw(0.1f);
        Assert.InRange(p.finn.Find("trail").GetComponent<TrailRenderer>().startWidth, 3, 6);
        Assert.NotEqual(width, p.finn.Find("trail").GetComponent<TrailRenderer>().startWidth);
        p.Falling(600, new Vector2(20, -10));
        Play.Raw(0.1f);
        Assert.True(p.finn.Find("finnStates/finnDown").gameObject.activeSelf);
        Assert.False(p.finn.Find("finnStates/finnRoll").gameObject.activeSelf);
        Transform anim = p.finn.Find("finnStates/finnDown/anim");
        Assert.Single(Enumerable.Range(0, anim.childCount), i => anim.GetChild(i).gameObject.activeSelf);
        Assert.NotEqual(Quaternion.identity, p.finn.Find("finnStates/finnDown/kickAlert").localRotation);
        Assert.True(Play.RawUntil(() => p.State == "CRASHED", 5));
        Assert.Equal(GameScene.Ground, p.finn.localPosition.y);
    }

    [Fact]
    public void SpawnAndRecycle()
    {
        Play p = new Play(before: () => PlayerPrefs.SetInt("tuto_kick", 1));
        p.Launch();
        Play.Raw(1);
        p.Falling(1500, new Vector2(30, 5));
        p.energy.Value = 2;
        Assert.True(Play.RawUntil(() => p.Active("Sandwich") > 0, 2));
        Transform sandwich = p.game.bonusAndMonsters.GetComponentsInChildren<BonusSandwich>()[0].transform;
        Assert.InRange(sandwich.localPosition.x - p.finn.localPosition.x, 900, 1600); // in the window 10 to 15 m ahead
        Assert.Equal(2, PlayerPrefs.GetInt("firstSandwich"));
        float at = sandwich.localPosition.x;
        Assert.True(Play.RawUntil(() => p.finn.localPosition.x > at + 1300, 5));
        Assert.False(sandwich.gameObject.activeSelf);
        Assert.Contains(sandwich.gameObject, p.Pool("Sandwich").pool);
    }

    [Fact]
    public void HitAFoe()
    {
        Play p = new Play();
        p.Launch();
        Vector2 v = p.speed.Value;
        GameObject foe = p.Place("Foe");
        Play.Raw(EngineHost.FrameTime);
        Assert.InRange(p.speed.Value.x, v.x * 0.8f - 0.5f, v.x * 0.8f);
        Assert.Equal(1, Play.Get<int>(p.game, "numMonsters"));
        Assert.Equal(0.25f, Play.Get<float>(p.game, "camSmoothingRatio"));
        float fx = foe.transform.localPosition.x;
        Play.Raw(0.2f);
        Assert.True(foe.transform.localPosition.x > fx);
        Assert.True(foe.transform.localScale.x > 1);
        Assert.NotNull(foe.transform.Find("bam"));
    }

    [Fact]
    public void EatASandwich()
    {
        Play p = new Play();
        p.Launch();
        p.energy.Value = 2;
        GameObject sandwich = p.Place("Sandwich");
        Play.Raw(EngineHost.FrameTime);
        Assert.Equal(3, p.energy.Value);
        Assert.Equal(3, p.Hud("FinnEnergyBar/Bar").GetComponent<EnergyBar>().valueCurrent);
        Assert.Equal(1, PlayerPrefs.GetInt("SANDWICH_NB"));
        Assert.False(sandwich.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(p.finn.Find("SandwichAnim").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void Kick()
    {
        Play p = new Play(before: () => PlayerPrefs.SetInt("tuto_kick", 1));
        p.Launch();
        p.Falling(600, new Vector2(20, -10));
        Animator alert = p.finn.Find("finnStates/finnDown/kickAlert").GetComponent<Animator>();
        Assert.True(Play.RawUntil(() => alert.firedTriggers.Contains("alert"), 3));
        Assert.Equal("Kick power full: kick now!", p.scene.notifData.notifText);
        Play.Raw(0.6f);
        p.scene.gameManager.SendEvent("KICK");
        Assert.Equal(2, p.energy.Value);
        Assert.Equal(2, p.Hud("FinnEnergyBar/Bar").GetComponent<EnergyBar>().valueCurrent);
        Assert.Equal(1, PlayerPrefs.GetInt("PUNCH_NB"));
        Assert.Equal("What a punch!", p.scene.notifData.notifText);
        Assert.Contains("kick", p.finn.Find("kickAnim").GetComponent<Animator>().firedTriggers);
        Vector2 before = p.speed.Value;
        p.finn.GetComponentInChildren<KickAnim>().OnKick();
        Assert.Equal(before + new Vector2(12, 30) * before.magnitude / 30, p.speed.Value);
    }

    [Fact]
    public void Cloud()
    {
        Play p = new Play();
        p.Launch();
        p.Place("Cloud");
        Play.Raw(EngineHost.FrameTime);
        Assert.Equal("CLOUD", p.State);
        Assert.Equal(0, p.speed.Value.y);
        Assert.True(p.speed.Value.x >= 25);
        Assert.True(Play.RawUntil(() => p.State == "TUTO", 1));
        Assert.True(p.Hud("tutos/cloud").activeSelf);
        p.Hud("tutos/cloud").GetComponent<HideTutoCloud>().OnPointerDown(null);
        Assert.Equal("CLOUD", p.State);
        DragCloudScript drag = p.scene.kickButton;
        Vector3 at = Camera.main.WorldToScreenPoint(drag.transform.position);
        drag.OnPointerDown(new PointerEventData(EventSystem.current) { position = at });
        drag.OnDrag(new PointerEventData(EventSystem.current) { position = at + new Vector3(0, 150, 0) });
        Play.Raw(EngineHost.FrameTime);
        Assert.InRange(p.speed.Value.y, 14.5f, 15.5f);
        drag.OnPointerUp(null);
        Assert.Equal(0, p.speed.Value.y);
        drag.OnPointerDown(new PointerEventData(EventSystem.current) { position = at }); // pressed again, not dragged
        Play.Raw(EngineHost.FrameTime);
        Assert.Equal(0, p.speed.Value.y);
        drag.OnPointerUp(null);
        Assert.True(Play.RawUntil(() => p.State == "FLYING", 4));
        Assert.True(p.finn.Find("finnStates/finnDown").gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("CLOUD_NB"));
    }

    [Fact]
    public void Plane()
    {
        Play p = new Play(before: () => PlayerPrefs.SetInt("tuto_plane", 1));
        p.Launch();
        p.Place("Plane");
        Play.Raw(EngineHost.FrameTime);
        Assert.Equal("PLANE", p.State);
        Play.Raw(0.3f);
        Assert.True(p.finn.Find("finnStates/finnPlane").gameObject.activeSelf);
        p.scene.planeButton.OnPointerDown(null);
        Play.Raw(0.5f);
        Assert.True(p.speed.Value.y > 20);
        p.scene.planeButton.OnPointerUp(null);
        Play.Raw(0.5f);
        Assert.True(p.speed.Value.y < 0);
        Assert.True(Play.RawUntil(() => p.State == "FLYING", 3));
        Assert.Equal(1, PlayerPrefs.GetInt("PLANE_NB"));
    }

    [Fact]
    public void Trampoline()
    {
        Play p = new Play(before: () =>
        {
            PlayerPrefs.SetInt("trampoline", 1);
            PlayerPrefs.SetInt("tuto_kick", 1);
        });
        p.Launch();
        Assert.True(Play.RawUntil(() => p.Active("Trampoline") > 0, 2));
        BonusTrampoline trampoline = p.game.bonusAndMonsters.GetComponentsInChildren<BonusTrampoline>()[0];
        Play.Raw(0.2f);
        Assert.InRange(trampoline.transform.localPosition.x - p.finn.localPosition.x, -100, 100);
        p.Falling(150, new Vector2(20, -10));
        Assert.True(Play.RawUntil(() => p.speed.Value.y > 0, 1));
        Vector2 v = p.speed.Value;
        Assert.InRange(v.y, v.x - 1, v.x);
        Assert.True(v.x > 0.707f * 20 * 1.2f);
        Assert.False(trampoline.activeIA);
        Assert.Equal("FLYING", p.State);
    }

    [Fact]
    public void PrincessTowers()
    {
        Play p = new Play();
        p.Launch();
        p.energy.Value = 0;
        float start = Play.Get<Vector3>(p.game, "finnStartPos").x;
        p.finn.localPosition = new Vector3(start + 5500, 2000, 0);
        p.speed.Value = new Vector2(20, 0);
        Play.Raw(0.1f);
        Assert.True(p.game.tower.activeSelf);
        Assert.Equal(6000, p.game.tower.transform.localPosition.x);
        Assert.DoesNotContain(p.scene.notifications, n => n.Contains("Princess"));
        p.finn.localPosition += new Vector3(600, 0, 0);
        Play.Raw(0.1f);
        Assert.Contains("My hero! Thank you, Finn! [Princess1]", p.scene.notifications);
        Assert.True(p.finn.Find("LoveAnim").GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(1, PlayerPrefs.GetInt(TropheesManager.PRINCESS_TROPHEE));
        float marker = p.Hud("bottomLine/Finn").transform.localPosition.x;
        Assert.Equal(100 + 100 * (p.scrollX - 60) / 90, marker, 2);
    }

    [Fact]
    public void CrashAndResults()
    {
        Play p = new Play(before: () => PlayerPrefs.SetInt("tuto_kick", 1));
        p.Launch();
        Play.Raw(1);
        TropheesManager.savePrincess(0);
        p.Falling(20, new Vector2(20, -10));
        Assert.True(Play.RawUntil(() => p.State == "CRASHED", 1));
        Assert.True(p.finn.Find("finnStates/crashAnim").gameObject.activeSelf);
        Assert.NotNull(p.scene.field1.Find("mudAnim"));
        Assert.False(p.Hud("BtnPause").activeSelf);
        Assert.False(p.Hud("BottomInfos").activeSelf);
        float distance = p.scrollX;
        Assert.True(Play.RawUntil(() => GameObject.Find("BestDistanceFlag").transform.position.x > 0, 3));
        Assert.Equal(distance * 100, GameObject.Find("BestDistanceFlag").transform.localPosition.x, 2);
        Assert.Equal(distance, PlayerPrefs.GetFloat("bestDistance"));
        Assert.True(Play.RawUntil(() => p.Hud("TrophyAnimation").activeSelf, 5));
        Assert.Equal(new[] { "princess" }, Enumerable.Range(0, 5).Select(i => p.Hud("TrophyAnimation/Root/Trophy/TrophyFront").transform.GetChild(i)).Where(c => c.gameObject.activeSelf).Select(c => c.name));
        Assert.True(p.Hud("TrophyAnimation/Root/Trophy/TrophyFront/princess/Texts/level1").activeSelf);
        Assert.True(Play.RawUntil(() => p.Hud("ScorePanel/total").activeSelf, 10));
        Play.Raw(2.5f);
        Assert.Equal(Mathf.Round(distance) + " M", p.Text("ScorePanel/distance/num"));
        Assert.Equal(Mathf.Round(distance) + " m", GameObject.Find("BestDistanceNumber2").GetComponent<Text>().text);
        Assert.True(p.Hud("ScorePanel/distance/badge").activeSelf);
        int total = int.Parse(p.Text("ScorePanel/total/coins"));
        Assert.True(total > 0);
        Assert.Equal(total + 500, PlayerPrefs.GetInt("userBalance"));
        Assert.Equal("" + (total + 500), p.game.coinsText.text);
        p.game.hideBottomLine();
        Assert.False(p.Hud("ScorePanel").activeSelf);
        Assert.False(p.Hud("ScorePanel/distance/badge").activeSelf);
    }

    [Fact]
    public void Trophies()
    {
        new Play();
        for (int i = 1; i < 10; i++) Assert.False(TropheesManager.eatSandwich());
        Assert.True(TropheesManager.eatSandwich());
        Assert.True(TropheesManager.savePrincess(0));
        Assert.Equal(1, TropheesManager.getTrophees()[TropheesManager.SANDWICH_TROPHEE]);
        Assert.Equal(new List<int> { 1, 0, 1, 0, 0 }, TropheesManager.getTropheesList());
        Assert.Equal(1, PlayerPrefs.GetInt(TropheesManager.PRINCESS_TROPHEE));
    }

    [Fact]
    public void Tutorials()
    {
        Play p = new Play();
        p.Launch();
        p.Falling(600, new Vector2(20, -10));
        Assert.True(Play.RawUntil(() => p.State == "TUTO", 3));
        Assert.True(p.Hud("tutos/kick").activeSelf);
        Vector3 at = p.finn.localPosition;
        Play.Raw(0.5f);
        Assert.Equal(at, p.finn.localPosition);
        HideTutoKick tap = p.Hud("tutos/kick").GetComponent<HideTutoKick>();
        tap.OnPointerDown(null);
        Assert.Equal("FLYING", p.State);
        Assert.False(p.Hud("tutos/kick").activeSelf);
        Assert.False(tap.enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("tuto_kick"));
        p.game.resetTutos();
        Assert.Equal(0, PlayerPrefs.GetInt("tuto_kick") + PlayerPrefs.GetInt("tuto_launch") + PlayerPrefs.GetInt("tuto_missions"));
    }

    [Fact]
    public void PauseResumeHome()
    {
        Play p = new Play();
        p.game.SendMessage("OnApplicationFocus", false);
        Assert.Equal(1, Time.timeScale);
        p.Launch();
        p.game.SendMessage("OnApplicationFocus", false);
        Assert.Equal(0, Time.timeScale);
        Assert.True(p.Hud("PauseScreen").activeSelf);
        Vector3 at = p.finn.localPosition;
        Play.Raw(0.5f);
        Assert.Equal(at, p.finn.localPosition);
        AdsController.Instance.FinishAd();
        Assert.Equal(1, Time.timeScale);
        Assert.False(p.Hud("PauseScreen").activeSelf);
        p.game.SendMessage("OnApplicationPause", true);
        Assert.Equal(1, Time.timeScale);
        p.game.SendMessage("OnApplicationPause", true);
        Assert.Equal(0, Time.timeScale);
        p.game.resumeGame();
        PlayerPrefs.SetInt("BonusEnergy", 2);
        p.game.goToHome();
        Assert.Equal(0, PlayerPrefs.GetInt("BonusEnergy"));
        Assert.Equal(1, Time.timeScale);
        p.energy.Value = 0;
        p.Falling(20, new Vector2(20, -10));
        Assert.True(Play.RawUntil(() => p.State == "CRASHED", 1));
        p.game.SendMessage("OnApplicationFocus", false);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void UpgradesAndDebugPanel()
    {
        Play p = new Play(before: () => PlayerPrefs.SetInt("BonusEnergy", 1));
        p.game.setEnergyMax(2);
        Assert.Equal(6, PlayMakerGlobals.Instance.Variables.GetFsmInt("EnergyMax").Value);
        Assert.Equal(6, p.energy.Value);
        Assert.Equal(6, p.Hud("FinnEnergyBar/Bar").GetComponent<EnergyBar>().valueMax);
        Assert.Equal(6, p.Hud("FinnEnergyBar/Bar").GetComponent<EnergyBarToolkit.RepeatedRendererUGUI>().repeatCount);
        p.game.setPowerGaugeSpeed(2);
        Assert.Equal(1.6f, PlayMakerGlobals.Instance.Variables.GetFsmFloat("PowerGaugeSpeed").Value);
        Assert.Equal(1.2f, PlayMakerGlobals.Instance.Variables.GetFsmFloat("PowerRatio").Value);
        p.game.setSandwich(1);
        Assert.Equal(1.5f, Play.Get<float>(p.game, "sandwichRatio"));
        p.game.setTrampoline(2);
        Assert.Equal(2, Play.Get<int>(p.game, "trampolineNum"));
        p.game.setCloudLevel(1);
        p.game.setPlane(2);
        Assert.Equal(4f, Play.Get<float>(p.game, "cloudDuration"));
        Assert.Equal(5f, Play.Get<float>(p.game, "planeDuration"));
        Assert.Equal("2 2 1 2 1 2", string.Join(" ", new[] { "energyMax", "powerGaugeSpeed", "sandwich", "trampoline", "cloud", "plane" }.Select(k => PlayerPrefs.GetInt(k))));

        p.game.showHideDebug();
        Assert.False(p.Hud("DEBUG_PANEL/DebugButtons").activeSelf);
        PlayerPrefs.SetInt("userBalance", 50);
        p.game.resetCoins();
        Assert.Equal(0, PlayerPrefs.GetInt("userBalance"));
        for (int i = 0; i < 12; i++) p.game.traceDebug("line", i);
        Assert.Equal(string.Join("\n", Enumerable.Range(2, 10).Select(i => "line " + i)), p.Text("DEBUG_PANEL/DebugConsole/Text/Text"));
        DebugConsole.instance.clickToggle(false);
        Assert.False(p.Hud("DEBUG_PANEL/DebugConsole/Text").activeSelf);
        Play.Raw(2);
        Assert.Contains("16.7 ms (60 fps)", GUI.drawnLabels);
    }

    [Fact]
    public void Notifications()
    {
        Play p = new Play();
        p.game.alertTrophee(1);
        Play.Raw(0.9f);
        Assert.Empty(p.scene.notifications);
        Play.Raw(0.2f);
        Assert.Equal(new[] { "New trophy unlocked! [Trophee]" }, p.scene.notifications);
        Play.Set(p.game, "isKickMultiplierFull", true);
        Play.Set(p.game, "highPriorityNotifPlaying", true);
        p.game.showKickAnim();
        Assert.Equal("What a punch!", p.scene.notifData.notifText);
        Assert.Single(p.scene.notifications);
    }

    [Fact]
    public void Sound()
    {
        Play p = new Play();
        p.game.good();
        SoundClip clip = p.game.GetComponentInChildren<SoundClip>();
        Assert.Equal("good", clip.name);
        Play.Raw(0.1f);
        Assert.True(clip == null);
        p.game.sfxWithDelay("kiss", 0.5f, 1, true);
        p.game.StartCoroutine(p.game.sfxDelayed("money", 0.5f, 1, true));
        Play.Raw(0.4f);
        Assert.Null(p.game.GetComponentInChildren<SoundClip>());
        Play.Raw(0.2f);
        Assert.Equal(new[] { "kiss", "money" }, p.game.GetComponentsInChildren<SoundClip>().Select(c => c.name).OrderBy(n => n));
        p.game.ambiance(true, "princess");
        p.game.ambiance(true, "princess");
        Assert.Single(Object.FindObjectsOfType<SoundClip>(), c => c.name == "princess");
        p.game.ambiance(false);
        SoundClip.killGroup("sfx", true);
        Play.Raw(0.05f);
        Assert.Empty(Object.FindObjectsOfType<SoundClip>());
    }

    /// <summary>Reaches BGBehaviour's protected helpers as a script of the game would.</summary>
    public class Helpers : BGBehaviour
    {
        public void Move(GameObject g, Vector3 v, System.Action done) => moveObj(g, v, 0.5f, LeanTweenType.easeOutQuad, 0, done);
        public void Share() => _shareScreen();
    }

    [Fact]
    public void HelpersForScripts()
    {
        Play p = new Play();
        Helpers h = new GameObject("helpers").AddComponent<Helpers>();
        GameObject box = new GameObject("box");
        box.transform.localPosition = new Vector3(10, 0, 0);
        bool done = false;
        h.Move(box, new Vector3(0, 50, 0), () => done = true);
        Assert.Equal(new Vector3(10, 50, 0), box.transform.localPosition);
        Play.Raw(0.6f);
        Assert.Equal(new Vector3(10, 0, 0), box.transform.localPosition);
        Assert.True(done);

        Input.mousePosition = new Vector3(300, 200, 0);
        h.pouf();
        Transform pouf = h.transform.Find("Pouf(Clone)");
        Assert.True(pouf.GetComponent<ParticleSystem>().isPlaying);
        Assert.True(((Vector2)(Camera.main.WorldToScreenPoint(pouf.position) - Input.mousePosition)).magnitude < 1);
        Play.Raw(2.1f);
        Assert.True(pouf == null);

        GameObject button = p.scene.kickButton.gameObject;
        Vector3 onButton = Camera.main.WorldToScreenPoint(button.transform.position);
        Assert.Contains(button, h.PointIsOverUI(onButton.x, onButton.y));
        Assert.DoesNotContain(button, h.PointIsOverUI(onButton.x - 200, onButton.y));
        GameObject drop = new GameObject("drop");
        drop.transform.position = button.transform.position;
        Assert.True(h.isOverlape(drop, button));
        h.setAlpha(button, 0.5f);
        Assert.Equal(0.5f, button.GetComponent<Image>().color.a);

        GameObject clip = new GameObject("box_clip");
        clip.transform.SetParent(box.transform);
        Assert.Same(clip, h.findMovieClip(box));
        Assert.Equal(new[] { 1, 2, 3 }, Enumerable.Range(0, 200).Select(i => h.intEntre1et(3)).Distinct().OrderBy(i => i));
        Assert.Equal("a b ", h.listStringToString(new List<string> { "a", "b" }));
        Assert.Equal("1 2 ", h.listIntToString(new List<int> { 1, 2 }));

        InitialProperties initial = InitialProperties.CreateComponent(box, "info");
        box.transform.localPosition = new Vector3(1, 2, 3);
        initial.reset();
        Assert.Equal(new Vector3(1, 2, 3), initial.initialPosition);
        Assert.Equal("info", initial.infos);
        DestinationProperties destination = DestinationProperties.CreateComponent(box, "a");
        Assert.Same(destination, DestinationProperties.CreateComponent(box));
        Assert.Null(destination.infos);

        GameObject bam = Object.Instantiate(p.game.bamPrefab, box.transform);
        Play.Raw(0.6f);
        Assert.True(bam == null);
    }

    [Fact]
    public void ShareAScreenshot()
    {
        new Play();
        string path = Path.Combine(Application.persistentDataPath, "screenshot.png");
        new GameObject("helpers").AddComponent<Helpers>().Share();
        Play.Raw(0.2f);
        byte[] png = File.ReadAllBytes(path);
        Assert.Equal("PNG", Encoding.ASCII.GetString(png, 1, 3));
        Assert.Equal(921, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
        Assert.Equal(1059, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
    }
}
