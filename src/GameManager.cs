using UnityEngine;
using UnityEngine.SceneManagement;
using Camera;

/// <summary>
/// Lives on a scripts aggregator GameObject that is marked DontDestroyOnLoad.
/// Re-links scene references (camera target, background parallax target) whenever
/// a new scene loads, so persistent objects always point at the live scene instances.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        SceneManager.sceneLoaded += OnSceneLoaded;
    }
    
    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        RelinkSceneReferences();
    }

    void RelinkSceneReferences()
    {
        // Always find THIS scene's Player — ignores any stale Inspector assignment
        GameObject player = GameObject.FindWithTag("Player");
        if (player == null)
        {
            Debug.LogWarning("[GameManager] No GameObject tagged 'Player' found in scene.");
            return;
        }

        // Point the new scene's CameraFollow at it
        var cam = FindFirstObjectByType<CameraFollow>();
        if (cam != null)
            cam.target = player.transform;
        else
            Debug.LogWarning("[GameManager] CameraFollow not found in scene.");

        // Point the new scene's ParallaxBackground at the main camera
        var bg = FindFirstObjectByType<ParallaxBackground>();
        if (bg != null)
            bg.cameraTarget = UnityEngine.Camera.main?.transform;
        else
            Debug.LogWarning("[GameManager] ParallaxBackground not found in scene.");

        Debug.Log("[GameManager] Scene references re-linked successfully.");
    }
}
