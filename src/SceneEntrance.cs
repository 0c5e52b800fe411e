using UnityEngine;

/// <summary>
/// Marks a spawn point in a scene with a unique string ID.
/// One entrance per spawn location you want a portal/loader to be able to target.
/// </summary>
public class SceneEntrance : MonoBehaviour
{
    [Tooltip("Unique ID for this entrance. Must match the entranceID in the Portal / MenuSceneLoader that targets this scene.")]
    public string entranceID = "default";
}
