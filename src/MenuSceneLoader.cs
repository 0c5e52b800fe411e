using UnityEngine;

/// <summary>
/// Attach to a Start / Play button GameObject in the Menu scene.
/// Add a Button (or any trigger) and wire its OnClick to StartGame().
/// </summary>
public class MenuSceneLoader : MonoBehaviour
{
    [Header("Destination")]
    [Tooltip("Build index of the gameplay scene (File > Build Settings).")]
    public int targetSceneIndex = 1;

    [Tooltip("The entranceID of the SceneEntrance to spawn at in the target scene.")]
    public string targetEntranceID = "from_menu";

    /// <summary>Hook this directly to Button.onClick in the Inspector.</summary>
    public void StartGame()
    {
        if (SceneTransitionManager.Instance == null)
        {
            Debug.LogError("[MenuSceneLoader] SceneTransitionManager.Instance is NULL! Make sure a SceneTransitionManager prefab is in the Menu scene.");
            return;
        }

        SceneTransitionManager.Instance.LoadScene(targetSceneIndex, targetEntranceID);
    }
}
