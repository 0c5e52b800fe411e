/*
 * Marks a respawn point that the player activates by walking into its trigger. It asks
 * CheckpointManager whether it may replace the current checkpoint by priority, registers its spawn
 * position there and swaps its active and inactive visuals. The manager later calls
 * SetActive(false) on it when another checkpoint takes over or checkpoints are reset.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    [Header("Checkpoint Settings")]
    [Tooltip("Higher = further in level. A checkpoint only activates if its priority is >= the current active checkpoint's priority.")]
    public int priority;

    [Header("Visuals")]
    [Tooltip("Optional: object/sprite to show when this checkpoint is active (e.g. a lit flag).")]
    public GameObject activeVisual;
    [Tooltip("Optional: object/sprite to show when this checkpoint is inactive.")]
    public GameObject inactiveVisual;

    [Header("Respawn")]
    [Tooltip("Offset from this object's position where the player will spawn (e.g. slightly above ground).")]
    public Vector2 spawnOffset = new Vector2(0f, 0.5f);

    [Header("Audio")]
    public AudioClip activationSound;

    private AudioSource _audioSource;
    private bool _isActive;

    void Awake()
    {
        // The audio source is optional; without one the activation sound is skipped.
        _audioSource = GetComponent<AudioSource>();

        if (activeVisual != null) activeVisual.SetActive(false);
        if (inactiveVisual != null) inactiveVisual.SetActive(true);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player")) return;

        CheckpointManager manager = CheckpointManager.Instance;
        // Without a manager in the scene, touching the checkpoint does nothing.
        if (manager == null) return;

        // Only activate if this checkpoint is at least as far along as the current one
        if (manager.HasCheckpoint && GetPriorityOf(manager) > priority) return;

        // Equal priority is allowed, so with an active priority of 3, touching a 2 is ignored
        // while touching a 3 or a 5 takes over. Re-entering the checkpoint that is already active
        // also reaches this point: the manager ignores it, but the visuals are set again and the
        // sound replays.
        Vector3 spawn = transform.position + (Vector3)spawnOffset;
        manager.RegisterCheckpoint(this, spawn);
        SetActive(true);

        if (activationSound != null && _audioSource != null)
            _audioSource.PlayOneShot(activationSound);
    }

    int GetPriorityOf(CheckpointManager manager)
    {
        // The manager stores the active checkpoint; we compare by asking it via its
        // active checkpoint's priority. If no active one, it's -1.
        return manager.ActiveCheckpointPriority;
    }

    public void SetActive(bool active)
    {
        _isActive = active;

        if (activeVisual != null) activeVisual.SetActive(active);
        if (inactiveVisual != null) inactiveVisual.SetActive(!active);
    }

    public int Priority => priority;
}
