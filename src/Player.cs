using UnityEngine;

/// <summary>
/// Singleton reference to the active Player GameObject.
/// Each newly awakened instance simply overwrites Instance.
/// </summary>
public class Player : MonoBehaviour
{
    public static Player Instance { get; private set; }

    void Awake()
    {
        Instance = this;
        Debug.Log($"[Player] Awake — Instance set. Frame={Time.frameCount}");
    }

    void OnDestroy()
    {
        // Clear reference only if this instance owns it
        if (Instance == this)
            Instance = null;
        Debug.LogWarning($"[Player] OnDestroy called! Frame={Time.frameCount}\n{UnityEngine.StackTraceUtility.ExtractStackTrace()}");
    }

    void OnEnable()  => Debug.Log($"[Player] OnEnable. Frame={Time.frameCount}");
    void OnDisable() => Debug.Log($"[Player] OnDisable. Frame={Time.frameCount}");
}
