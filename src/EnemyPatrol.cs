/*
 * Walks back and forth from its start point without any awareness of the player, flipping the
 * sprite at each turn.
 */
using UnityEngine;

public class EnemyPatrol : MonoBehaviour
{
    public float speed = 2f;
    public float moveDistance = 3f;

    private Vector2 startPos;
    private bool movingRight = true;

    void Start()
    {
        startPos = transform.position;
    }

    void Update()
    {
        if (movingRight)
        {
            transform.Translate(Vector2.right * speed * Time.deltaTime);

            // Distance is measured from the start point, so the enemy turns after moveDistance,
            // walks back through the start and turns again moveDistance on the other side; with
            // the defaults that is 6 units per pass at 2 units per second.
            if (Vector2.Distance(startPos, transform.position) >= moveDistance)
            {
                movingRight = false;
                Flip();
            }
        }
        else
        {
            transform.Translate(Vector2.left * speed * Time.deltaTime);

            if (Vector2.Distance(startPos, transform.position) >= moveDistance)
            {
                movingRight = true;
                Flip();
            }
        }
    }

    void Flip()
    {
        Vector3 scale = transform.localScale;
        scale.x *= -1;
        transform.localScale = scale;
    }
}
