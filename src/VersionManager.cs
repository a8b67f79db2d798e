[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

/// <summary>
/// vérification d'achat: le store ne fait pas partie du projet, donc la version est gratuite
/// </summary>
public static class VersionManager
{
    // only a test's own call may change it
    private static bool fullVersionBought = false;

    public static bool isFreeToPlay
    {
        get { return !fullVersionBought; }
    }

    internal static void setFullVersionBought(bool bought)
    {
        fullVersionBought = bought;
    }
}
