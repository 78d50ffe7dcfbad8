namespace GothicQuestVerwaltung.Model
{
    /// <summary>
    /// An NPC read from its script instance.
    /// </summary>
    public class GothicCharacter
    {
        public string Name { get; set; }
        public string CharacterId { get; set; }
        public string InstanceName { get; set; }
        public int Level { get; set; }
        public string CharacterNumber { get; set; }
        public string FileName { get; set; }

        /// <summary>
        /// The script instance the character was read from.
        /// </summary>
        public DaedalusParser.InstanceDefContext _instance;
    }
}
