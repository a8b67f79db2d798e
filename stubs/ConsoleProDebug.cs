// Stands in for the Console Pro editor asset's logging helper. A plain stand-in written for this project
// from its callers.
using UnityEngine;

public static class ConsoleProDebug
{
    public static void LogToFilter(string text, string filter) => Debug.Log("[" + filter + "] " + text);
}
