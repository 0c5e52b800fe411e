/*
 * Toggles a note panel with the Q key. The game pauses with Time.timeScale at 0 while the panel is
 * open, and resumes at 1 when it closes.
 */
using UnityEngine;

namespace Enviorment
{
    public class OpenNoteOnQ : MonoBehaviour
    {
        public GameObject notePanel;

        void Awake()
        {
            if (notePanel != null)
                notePanel.SetActive(false);
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Q))
            {
                if (notePanel == null) return;

                bool opening = !notePanel.activeSelf;
                notePanel.SetActive(opening);
                Time.timeScale = opening ? 0f : 1f;
            }
        }
    }
}
