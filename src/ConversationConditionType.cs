public enum ConversationConditionType
{
    None,
    FlagSet,
    FlagNotSet,
    QuestComplete,
}
