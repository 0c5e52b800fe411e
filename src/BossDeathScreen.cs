/*
 * The panel BossAI shows after the boss dies. It is hidden in Awake; Show brings it up and freezes
 * time, and its buttons (LevelCompleteUI) set the time scale back to 1.
 */
using UnityEngine;

public class BossDeathScreen : MonoBehaviour
{
    public GameObject panelRoot;   // defaults to this GameObject

    private void Awake()
    {
        if (panelRoot == null)
        {
            panelRoot = gameObject;
        }

        panelRoot.SetActive(false);
    }

    public void Show()
    {
        panelRoot.SetActive(true);
        Time.timeScale = 0f;
    }
}
