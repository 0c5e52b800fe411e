/*
 * Holds the dialogue lines, edited as multi-line text in the Inspector.
 */
using UnityEngine;

public class DialogueData : MonoBehaviour
{
    [TextArea(2, 5)]
    public string[] lines;
}
