/*
 * Holds string event names; FoeScript posts FOE_COLLISION through NotificationCenter.
 */
using UnityEngine;

public class GameEvents  {
public static string FOE_COLLISION ="FOE_COLLISION";
public static string EAT_SANDWICH ="EAT_SANDWICH";
public static string PLANE_TRANSFORM ="PLANE_TRANSFORM";
public static string CLOUD_TRANSFORM ="CLOUD_TRANSFORM";
public static string HIT_TRAMPOLINE ="HIT_TRAMPOLINE";
}
