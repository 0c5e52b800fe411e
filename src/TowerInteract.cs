/*
 * Teleports the tagged player to topOfTower when they stand within interactRadius and press
 * interactKey, and shows a prompt while they are in range. Start finds the player once by tag.
 * Update measures the 2D distance every frame and changes the prompt only when playerNearby flips,
 * so SetActive is not called every frame.
 */
using UnityEngine;

public class TowerInteract : MonoBehaviour
{
    [Header("Телепорт")]
    public Transform topOfTower;

    [Header("Подсказка")]
    public GameObject promptUI;

    [Header("Расстояние")]
    public float interactRadius = 2f;
    public KeyCode interactKey = KeyCode.E;

    private Transform player;
    /// <summary>
    /// Holds the previous frame's in-range state, so entering or leaving the radius is detected as
    /// a change.
    /// </summary>
    private bool playerNearby = false;

    void Start()
    {
        GameObject playerObj = GameObject.FindWithTag("Player");
        if (playerObj)
            player = playerObj.transform;

        if (promptUI)
            promptUI.SetActive(false);
    }

    void Update()
    {
        // The lookup is not retried, so if no object tagged Player existed at Start, the tower
        // does nothing for its whole lifetime.
        if (player == null)
            return;

        // Vector2.Distance drops z, so only x and y separation counts toward the radius.
        float distance = Vector2.Distance(transform.position, player.position);

        if (distance <= interactRadius)
        {
            if (!playerNearby)
            {
                playerNearby = true;
                if (promptUI) promptUI.SetActive(true);
            }

            if (Input.GetKeyDown(interactKey))
            {
                TeleportToTop();
            }
        }
        else
        {
            if (playerNearby)
            {
                playerNearby = false;
                if (promptUI) promptUI.SetActive(false);
            }
        }
    }

    void TeleportToTop()
    {
        if (topOfTower == null)
            return;

        // Переносим игрока на вершину башни
        player.position = topOfTower.position;

        // Скрываем подсказку после телепорта
        if (promptUI)
            promptUI.SetActive(false);
    }

    // Показывает радиус взаимодействия в Scene view (синяя сфера)
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        // Draws the same radius that Update tests, so the circle shows the exact interaction
        // range.
        Gizmos.DrawWireSphere(transform.position, interactRadius);
    }
}
