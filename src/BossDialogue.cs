/*
 * The first time the player enters the trigger, shows the boss dialogue panel and pauses the game
 * by setting the time scale to zero. The choice methods in BossDialogueUI restore it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BossDialogue : MonoBehaviour
{
    [Header("UI")]
    public GameObject bossDialoguePanel;

    [Header("Boss")]
    public Animator bossAnimator;

    private bool _triggered = false;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (_triggered) return;
        if (!other.CompareTag("Player")) return;

        _triggered = true;
        OpenDialogue();
    }

    private void OpenDialogue()
    {
        if (bossDialoguePanel != null)
            bossDialoguePanel.SetActive(true);

        Time.timeScale = 0f;
    }
}
