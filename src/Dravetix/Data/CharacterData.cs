namespace Dravetix.Data
{
    public enum Grade
    {
        Normal,
        Rare,
        Epic,
    }

    /// <summary>
    /// A survivor.
    /// </summary>
    public class CharacterData
    {
        public string ItemID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string IconName { get; set; }
        public string PrefabName { get; set; }
        public Grade Grade { get; set; }

        /// <summary>
        /// Place in the survivor list.
        /// </summary>
        public int OrderBy { get; set; }

        /// <summary>
        /// Whether unlocking the survivor opens the new-member box.
        /// </summary>
        public bool UseMsgBox { get; set; }

        /// <summary>
        /// Whether a new game starts with the survivor in the building.
        /// </summary>
        public bool Unlocked { get; set; }
    }
}
