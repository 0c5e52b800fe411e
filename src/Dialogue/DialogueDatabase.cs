/*
 * Serializable data containers: a database lists dialogue trees, each tree lists nodes, and a node
 * offers options. Options link to nodes only through plain strings, so nothing here checks that a
 * referenced node exists.
 */
using System.Collections.Generic;

namespace Dialogue
{
    [System.Serializable]
    public class DialogueDatabase
    {
        public List<DialogueTree> dialogues;
    }

    [System.Serializable]
    public class DialogueTree
    {
        public string id;
        public List<DialogueNode> nodes;
    }

    [System.Serializable]
    public class DialogueNode
    {
        public string nodeId;
        public string speaker;
        public string text;
        public List<DialogueOption> options;
        public string giveItem;
        public string setFlag;
        public string openShop;
    }

    [System.Serializable]
    public class DialogueOption
    {
        public string label;
        /// <summary>
        /// Holds a string only; no check ties it to an existing nodeId.
        /// </summary>
        public string next;
    }
}
