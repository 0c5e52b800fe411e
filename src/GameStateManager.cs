using UnityEngine;

/// <summary>
/// Persists knight health and flower count across scene loads.
/// Marked DontDestroyOnLoad so its state survives scene transitions.
/// </summary>
public class GameStateManager : MonoBehaviour
{
    public static GameStateManager Instance { get; private set; }

    // -1 means "not yet saved / use prefab default"
    public float SavedHealth = -1f;
    public int SavedFlowers = 0;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>Call this before changing scenes to store current state.</summary>
    public void SaveState(float health, int flowers)
    {
        SavedHealth = health;
        SavedFlowers = flowers;
    }
}
