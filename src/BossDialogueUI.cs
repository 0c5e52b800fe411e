/*
 * Handles the boss choice and the two endings. Both choices close the dialogue and restore the
 * time scale. The good choice only shows the altar prompt, and its ending comes later when
 * AltarInteract calls ShowGoodEnding; the evil choice shows its ending at once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BossDialogueUI : MonoBehaviour
{
    [Header("Panels")]
    public GameObject bossDialoguePanel;
    public GameObject goodEndingPanel;
    public GameObject evilEndingPanel;

    [Header("Boss")]
    public Animator bossAnimator;

    [Header("Altar")]
    public GameObject altarPrompt;  // "Press E" активируется после Part A

    // Part A — Accept Piece
    public void ChooseGood()
    {
        bossDialoguePanel.SetActive(false);
        Time.timeScale = 1f;

        // Показываем подсказку у алтаря
        if (altarPrompt != null)
            altarPrompt.SetActive(true);
    }

    // Part B — Force the Piece (Evil)
    public void ChooseEvil()
    {
        bossDialoguePanel.SetActive(false);
        Time.timeScale = 1f;

        ShowEvilEnding();
    }

    // Part A — тихий конец
    public void ShowGoodEnding()
    {
        if (bossAnimator != null)
            bossAnimator.SetTrigger("death");

        if (goodEndingPanel != null)
            goodEndingPanel.SetActive(true);

        // Both endings freeze the game with a time scale of zero, and nothing here resumes it.
        Time.timeScale = 0f;
    }

    // Part B — драматика вселенной, Cosmic Horror
    public void ShowEvilEnding()
    {
        if (evilEndingPanel != null)
            evilEndingPanel.SetActive(true);

        Time.timeScale = 0f;
    }
}
