using UnityEngine;

/// <summary>
/// Debug helper.
/// Drop this on any object in the new scene. Logs all Players found at Start.
/// </summary>
public class SceneDebugger : MonoBehaviour
{
    void Start()
    {
        var players = FindObjectsByType<Player>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        Debug.Log($"[SceneDebugger] Found {players.Length} Player components in scene.");
        foreach (var p in players)
            Debug.Log($"  → '{p.gameObject.name}' active={p.gameObject.activeInHierarchy} tag={p.tag}");

        var byTag = GameObject.FindWithTag("Player");
        if (byTag != null)
            Debug.Log($"[SceneDebugger] FindWithTag('Player') found: '{byTag.name}', has Player.cs = {byTag.GetComponent<Player>() != null}");
        else
            Debug.Log("[SceneDebugger] FindWithTag('Player') returned NULL.");
    }
}
