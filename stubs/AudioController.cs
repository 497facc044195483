// Stand-in for the Audio Toolkit asset (AudioController): keeps the set of playing audio ids and prints each change; plays nothing while muted. An id's category is the part before its first '-' ("Klakson-2" is in "Klakson"), else the id itself.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AudioController
{
    static readonly List<string> playing = new List<string>();

    static AudioController() { Engine.Resetting += () => { playing.Clear(); Muted = false; }; }

    public static IReadOnlyList<string> Playing { get { return playing; } }
    public static bool Muted { get; private set; }

    static string CategoryOf(string id)
    {
        int i = id.IndexOf('-');
        return i > 0 ? id.Substring(0, i) : id;
    }

    public static void Play(string audioID)
    {
        if (Muted || string.IsNullOrEmpty(audioID)) return;
        playing.Remove(audioID);
        playing.Add(audioID);
        Engine.Log("[audio] play " + audioID);
    }

    public static bool Stop(string audioID)
    {
        if (!playing.Remove(audioID)) return false;
        Engine.Log("[audio] stop " + audioID);
        return true;
    }

    public static void StopCategory(string categoryName, float fadeOut = 0)
    {
        foreach (string id in playing.Where(p => CategoryOf(p) == categoryName).ToList())
            Stop(id);
    }

    public static void MuteSound(bool mute)
    {
        if (mute == Muted) return;
        Muted = mute;
        Engine.Log("[audio] " + (mute ? "muted" : "unmuted"));
        if (mute)
            foreach (string id in playing.ToList()) Stop(id);
    }
}
