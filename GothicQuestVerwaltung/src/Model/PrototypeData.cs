namespace GothicQuestVerwaltung.Model
{
    /// <summary>
    /// Class and prototype names of the scripts.
    /// </summary>
    public static class PrototypeData
    {
        public const string Item = "C_Item";
        public const string NPC = "C_NPC";
        public const string NPCHuman = "Npc_Default";
    }
}
