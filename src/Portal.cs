using UnityEngine;

/// <summary>
/// Attach to a trigger/door GameObject in any scene.
/// Fires a fade-out + scene load via SceneTransitionManager when the player enters the trigger collider.
/// </summary>
public class Portal : MonoBehaviour
{
    [Header("Destination")]
    [Tooltip("Build index of the scene to load (File > Build Settings).")]
    public int targetSceneIndex = 1;

    [Tooltip("The entranceID of the SceneEntrance to spawn at in the target scene.")]
    public string targetEntranceID = "default";

    [Header("Filter")]
    [Tooltip("Only trigger for GameObjects with this tag.")]
    public string playerTag = "Player";

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag(playerTag))
            return;

        if (SceneTransitionManager.Instance == null)
        {
            Debug.LogError("[Portal] SceneTransitionManager.Instance is NULL!");
            return;
        }

        SceneTransitionManager.Instance.LoadScene(targetSceneIndex, targetEntranceID);
    }
}
