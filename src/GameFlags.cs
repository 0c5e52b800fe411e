/*
 * Keeps a process-wide map from flag id to boolean that any code can write with Set and read with
 * IsSet. The map lives in a static field, so it persists across scene loads until Reset clears it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lightweight runtime flag store. Set flags at any point during the game
/// and conversations will automatically unlock based on them.
///
/// No setup needed — just call Set() from wherever makes sense:
///   GameFlags.Set("found_secret_map");
///
/// Use Reset() if you want flags to clear between play sessions.
/// </summary>
public static class GameFlags
{
    /// <summary>
    /// An id stored as false reads the same as an absent id in IsSet.
    /// </summary>
    private static readonly Dictionary<string, bool> _flags = new();

    /// <summary>
    /// Raise a flag by id. Calling this multiple times is safe.
    /// </summary>
    public static void Set(string id, bool value = true)
    {
        // Indexer assignment adds or overwrites, so repeated calls keep one entry per id; a null
        // id throws here.
        _flags[id] = value;
        Debug.Log($"[GameFlags] '{id}' = {value}");
    }

    /// <summary>
    /// Returns true if a flag exists and is set. Safe to call with unknown ids.
    /// </summary>
    public static bool IsSet(string id)
    {
        // Null or empty ids return false before the lookup, so TryGetValue never receives null.
        return !string.IsNullOrEmpty(id) && _flags.TryGetValue(id, out bool value) && value;
    }

    /// <summary>
    /// Clears all flags. Call from a main-menu "New Game" flow if needed.
    /// </summary>
    public static void Reset()
    {
        _flags.Clear();
    }
}
