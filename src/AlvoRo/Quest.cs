namespace AlvoRo
{
    public class Quest
    {
        public enum QtType
        {
            KillMonster,
            UseSpecialPerk,
            GatherCredits,
            GatherAmmo,
            DestroyBox,
            UpgradeMercenarie,
            PassSector,
            SearchCorpse,
            UpgradeSpaceship,
            SendSpaceship
        }

        public QtType Type;
        /// <summary>
        /// The monster or ammo type the quest is about, for the types that have one.
        /// </summary>
        public int TargetType;
        public int MaxProgress;
        public int CurrentProgress;
        /// <summary>
        /// Credits, or -1 for a gold box.
        /// </summary>
        public int Reward;
        public bool IsComplAnimAdded;

        public bool IsCompleted
        {
            get { return CurrentProgress >= MaxProgress; }
        }

        public Quest(QtType type, int targetType, int maxProgress, int reward)
        {
            Type = type;
            TargetType = targetType;
            MaxProgress = maxProgress;
            Reward = reward;
        }
    }
}
