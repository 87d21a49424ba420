/*
 * A weapon kind with its ammo type and clip size, as WeaponsNew builds it; an endless weapon never
 * spends rounds.
 */
namespace AlvoRo
{
    public class Weapon
    {
        public enum WpType
        {
            Rifle,
            SniperRifle,
            Axe,
            Machete,
            CyborgChaingun
        }

        public WpType Type;
        public IngameItem.AmmoType AmmoType;
        public bool EndlessAmmo;
        /// <summary>
        /// Rounds in a full clip.
        /// </summary>
        public int AmmoCapacity;
    }
}
