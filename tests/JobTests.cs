using System.Linq;
using DoozyUI;
using UnityEngine;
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
}
