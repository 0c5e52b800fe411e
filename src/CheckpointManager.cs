/*
 * Scene singleton that holds the current checkpoint and its respawn position. Checkpoint registers
 * itself here, and DeathManager reads HasCheckpoint and RespawnPosition to choose between
 * respawning the player and reloading the scene.
 */
using UnityEngine;

public class CheckpointManager : MonoBehaviour
{
    public static CheckpointManager Instance { get; private set; }

    public Vector3 RespawnPosition { get; private set; }
    public bool HasCheckpoint { get; private set; }

    private Checkpoint _activeCheckpoint;

    void Awake()
    {
        // A second manager destroys its own GameObject, so the first one to run Awake stays as
        // Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    public void RegisterCheckpoint(Checkpoint checkpoint, Vector3 spawnPosition)
    {
        // Registering the same checkpoint again changes nothing, including the stored position.
        if (_activeCheckpoint == checkpoint) return;

        // Deactivate the previously active checkpoint's visuals, if any
        _activeCheckpoint?.SetActive(false);

        _activeCheckpoint = checkpoint;
        RespawnPosition = spawnPosition;
        HasCheckpoint = true;

        Debug.Log($"Checkpoint activated: {checkpoint.name} → respawn at {spawnPosition}");
    }

    // Returns the priority of the currently active checkpoint, or -1 if none yet
    public int ActiveCheckpointPriority
    {
        get
        {
            if (_activeCheckpoint != null)
                return _activeCheckpoint.Priority;

            return -1;
        }
    }

    /// <summary>
    /// RespawnPosition keeps its last value, but with HasCheckpoint false DeathManager reloads the
    /// scene instead of using it.
    /// </summary>
    public void ResetCheckpoints()
    {
        _activeCheckpoint?.SetActive(false);
        _activeCheckpoint = null;
        HasCheckpoint = false;
    }
}
