using UnityEngine;

public static class Trad
{
    // text table, loaded once from Resources/texts
    private static JSONObject texts;

    /// <summary>
    /// texte affiché au joueur pour une clé; une clé inconnue renvoie la clé
    /// </summary>
    public static string GetText(string key)
    {
        if (texts == null)
        {
            TextAsset asset = Resources.Load<TextAsset>("texts");
            if (asset == null) return key;
            texts = new JSONObject(asset.text);
        }

        if (key == null || !texts.HasField(key)) return key;
        return texts[key].str;
    }

    /// <summary>
    /// texte du fichier de données de jeu de ce nom dans Resources
    /// </summary>
    public static string GetGDText(string name)
    {
        return Resources.Load<TextAsset>(name).text;
    }
}
