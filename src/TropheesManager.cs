/*
 * Tracks trophy levels in PlayerPrefs. Each counting method adds one to its saved counter and
 * scans its threshold list from the top level down. At the first level that is above the stored
 * one and that the count reaches, it stores that level and returns true; otherwise it returns
 * false. Princess levels come from the stage number passed in rather than a counter, and the two
 * getters read all five stored levels.
 */
using UnityEngine;
using System.Collections.Generic;

public class TropheesManager {

	public static string SANDWICH_TROPHEE = "sandwichTrophee";
	public static string PUNCH_TROPHEE = "punchTrophee";
	public static string PRINCESS_TROPHEE = "princessTrophee";
	public static string PLANE_TROPHEE = "planeTrophee";
	public static string CLOUD_TROPHEE = "cloudTrophee";

	/// <summary>
	/// A list index is the trophy level and its value is the count needed; index 0 is never
	/// awarded.
	/// </summary>
	public static List<int> SANDWICH_NB = new List<int>{0,10,25,75,200};
	public static List<int> PUNCH_NB = new List<int>{0,30,75,200,500};
	public static int PRINCESS_NB = 99;
	public static List<int> PLANE_NB = new List<int>{0,30,75,200,500};
	public static List<int> CLOUD_NB = new List<int>{0,30,75,200,500};
	

	public static bool eatSandwich(){
		int nb = PlayerPrefs.GetInt ("SANDWICH_NB", 0);
		nb++;
		PlayerPrefs.SetInt ("SANDWICH_NB", nb);
		int previous = PlayerPrefs.GetInt (SANDWICH_TROPHEE, 0);
		for (int i = SANDWICH_NB.Count-1; i >= 0; i--) {
			// The descending scan awards the highest reachable level: with SANDWICH_NB, a count of
			// 25 and stored level 0, it stores level 2, not 1.
			if(i > previous && nb >= SANDWICH_NB[i] && i > 0){
				PlayerPrefs.SetInt (SANDWICH_TROPHEE, i);
				return true;
			}
		}
		return false;
	}

	public static bool punch(){
		int nb = PlayerPrefs.GetInt ("PUNCH_NB", 0);
		nb++;
		PlayerPrefs.SetInt ("PUNCH_NB", nb);
		int previous = PlayerPrefs.GetInt (PUNCH_TROPHEE, 0);
		for (int i = PUNCH_NB.Count-1; i >= 0; i--) {
			if(i > previous && nb >= PUNCH_NB[i] && i > 0){
				PlayerPrefs.SetInt (PUNCH_TROPHEE, i);
				return true;
			}
		}
		return false;
	}

	public static bool savePrincess(int n){
		int previous = PlayerPrefs.GetInt (PRINCESS_TROPHEE, 0);
		// Stages 0 to 2 store level n+1 only when it beats the stored level, and report it to
		// analytics. From stage 3 on, while the stored level is below n+1, each call goes to the
		// 99-save counter instead.
		if (n+1 > previous && n < 3) {
			PlayerPrefs.SetInt (PRINCESS_TROPHEE, n+1);
			AnalyticsController.Instance.PrincessReached(n+1);
			return true;
		} else if (n+1 > previous && n >= 3) {
			return saveLastPrincess();
		}
		return false;
	}

    private static bool saveLastPrincess()
    {
        // The counter keeps rising after 99, so level 4 is written only once.
        int nb = PlayerPrefs.GetInt("PRINCESS_NB", 0);
        nb++;
        PlayerPrefs.SetInt("PRINCESS_NB", nb);
        // Level 4 is stored, and reported as new, on the 99th such save.
        if (nb == PRINCESS_NB)
        {
            PlayerPrefs.SetInt(PRINCESS_TROPHEE, 4);
            return true;
        }
        return false;
    }

	public static bool transformIntoPlane(){
		int nb = PlayerPrefs.GetInt ("PLANE_NB", 0);
		nb++;
		PlayerPrefs.SetInt ("PLANE_NB", nb);
		int previous = PlayerPrefs.GetInt (PLANE_TROPHEE, 0);
		for (int i = PLANE_NB.Count-1; i >= 0; i--) {
			if(i > previous && nb >= PLANE_NB[i] && i > 0){
				PlayerPrefs.SetInt (PLANE_TROPHEE, i);
				return true;
			}
		}
		return false;
	}

	public static bool transformIntoCloud(){
		int nb = PlayerPrefs.GetInt ("CLOUD_NB", 0);
		nb++;
		PlayerPrefs.SetInt ("CLOUD_NB", nb);
		int previous = PlayerPrefs.GetInt (CLOUD_TROPHEE, 0);
		for (int i = CLOUD_NB.Count-1; i >= 0; i--) {
			if(i > previous && nb >= CLOUD_NB[i] && i > 0){
				PlayerPrefs.SetInt (CLOUD_TROPHEE, i);
				return true;
			}
		}
		return false;
	}

    public static Dictionary<string, int> getTrophees()
    {
        Dictionary<string, int> t = new Dictionary<string, int>();
        t.Add(SANDWICH_TROPHEE, PlayerPrefs.GetInt(SANDWICH_TROPHEE, 0));
		t.Add(PUNCH_TROPHEE, PlayerPrefs.GetInt(PUNCH_TROPHEE, 0));
        t.Add(PRINCESS_TROPHEE, PlayerPrefs.GetInt(PRINCESS_TROPHEE, 0));
        t.Add(CLOUD_TROPHEE, PlayerPrefs.GetInt(CLOUD_TROPHEE, 0));
        t.Add(PLANE_TROPHEE, PlayerPrefs.GetInt(PLANE_TROPHEE, 0));
        return t;
    }

    public static List<int> getTropheesList()
    {
        // Holds the same five levels as getTrophees, by position: sandwich, punch, princess,
        // cloud, plane.
        List<int> t = new List<int> ();
		t.Add(PlayerPrefs.GetInt(SANDWICH_TROPHEE, 0));
		t.Add(PlayerPrefs.GetInt(PUNCH_TROPHEE, 0));
        t.Add(PlayerPrefs.GetInt(PRINCESS_TROPHEE, 0));
        t.Add(PlayerPrefs.GetInt(CLOUD_TROPHEE, 0));
        t.Add(PlayerPrefs.GetInt(PLANE_TROPHEE, 0));
        return t;
    }
}
