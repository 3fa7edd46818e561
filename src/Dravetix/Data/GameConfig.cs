namespace Dravetix.Data
{
    /// <summary>
    /// What a new game starts with and the rules of the offline income.
    /// </summary>
    public class GameConfig
    {
        public string UserName { get; set; }
        public long StartGold { get; set; }
        public long StartDiamond { get; set; }
        public int StartHeart { get; set; }
        public int HeartCapacity { get; set; }
        public int StartLevel { get; set; }
        public int StartRound { get; set; }

        /// <summary>
        /// Shorter absences give no offline income.
        /// </summary>
        public float MinOfflineSeconds { get; set; }

        /// <summary>
        /// The offline time that counts at most.
        /// </summary>
        public float MaxOfflineHours { get; set; }

        /// <summary>
        /// The share of the floors' income earned while away.
        /// </summary>
        public float OfflineIncomeRate { get; set; }

        public int OfflineAdScale { get; set; }
        public int OfflineBuyScale { get; set; }
        public int OfflineBuyPrice { get; set; }
    }
}
