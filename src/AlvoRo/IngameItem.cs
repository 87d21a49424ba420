namespace AlvoRo
{
    /// <summary>
    /// An item found in a raid: a medkit or a pack of rounds.
    /// </summary>
    public class IngameItem
    {
        public enum ItType
        {
            Medkit,
            RifleAmmo,
            SniperAmmo,
            ChaingunAmmo
        }

        public enum ItKind
        {
            Medkit,
            Ammo
        }

        public enum AmmoType
        {
            None,
            Rifle,
            Sniper,
            Chaingun
        }

        public ItType Type;
        readonly AmmoType ammoType;
        /// <summary>
        /// Rounds in the pack.
        /// </summary>
        public readonly int AmmoValue;

        public IngameItem(ItType type, AmmoType ammoType, int ammoValue)
        {
            Type = type;
            this.ammoType = ammoType;
            AmmoValue = ammoValue;
        }

        public static ItKind GetItemKind(ItType type)
        {
            return type == ItType.Medkit ? ItKind.Medkit : ItKind.Ammo;
        }

        public AmmoType GetAmmoType()
        {
            return ammoType;
        }
    }
}
