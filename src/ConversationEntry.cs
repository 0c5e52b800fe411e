/*
 * Defines the serializable data for one NPC conversation option: which dialogue tree to play, what
 * kind of condition gates it, and the id that condition checks.
 */
using System;
using UnityEngine;

/// <summary>
/// Unity serializes this enum by its integer value, so reordering members changes choices already
/// saved in the inspector.
/// </summary>
public enum ConversationConditionType
{
    Always,   // plays every time (no lock)
    Flag,     // plays when a named flag is set
    Quest     // plays when a named quest id is set (reuses the same flag store)
}

/// <summary>
/// One possible conversation for an NPC.
/// The NPC tries entries from highest priority to lowest on each interaction;
/// the first one whose condition passes is the one that plays.
/// Always leave one entry as Always at the bottom so dialogue never fails.
/// </summary>
[Serializable]
public class ConversationEntry
{
    [Tooltip("Must match an 'id' in dialogues.json exactly.")]
    public string dialogueTreeId;

    [Tooltip("How to decide whether this conversation is available right now.")]
    public ConversationConditionType condition = ConversationConditionType.Always;

    [Tooltip("Flag or quest id used by the condition check (leave blank for None).")]
    public string conditionValue;
}
