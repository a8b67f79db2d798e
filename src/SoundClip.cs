using System.Collections.Generic;
using UnityEngine;

public class SoundClip : MonoBehaviour
{
    // live clips per group ("sfx", "music", "ambiance")
    private static Dictionary<string, List<SoundClip>> groups = new Dictionary<string, List<SoundClip>>();

    private AudioSource source;

    /// <summary>
    /// joue le son Resources/Sounds/name dans un nouvel objet
    /// </summary>
    public static SoundClip create(string name, string group, float volume, bool loop)
    {
        GameObject go = new GameObject(name);
        SoundClip so = go.AddComponent<SoundClip>();
        so.source = go.AddComponent<AudioSource>();
        so.source.clip = Resources.Load<AudioClip>("Sounds/" + name);
        so.source.volume = volume;
        so.source.loop = loop;
        so.source.Play();

        List<SoundClip> list;
        if (!groups.TryGetValue(group, out list))
        {
            list = new List<SoundClip>();
            groups[group] = list;
        }
        list.Add(so);
        return so;
    }

    /// <summary>
    /// arrête tous les sons du groupe, et les détruit si destroy
    /// </summary>
    public static void killGroup(string group, bool destroy)
    {
        List<SoundClip> list;
        if (!groups.TryGetValue(group, out list)) return;

        // the group is emptied first, so OnDestroy cannot change it while we walk it
        List<SoundClip> clips = new List<SoundClip>(list);
        list.Clear();
        foreach (SoundClip so in clips)
        {
            // destroyed elsewhere
            if (so == null) continue;

            if (so.source != null) so.source.Stop();
            if (destroy) Destroy(so.gameObject);
        }
    }

    void Update()
    {
        // a clip that does not loop removes itself once played
        if (source != null && !source.loop && !source.isPlaying)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        foreach (List<SoundClip> list in groups.Values)
        {
            list.Remove(this);
        }
    }
}
