using System.Collections.Generic;

namespace AlvoRo
{
    public enum MapEvent
    {
        None,
        SuperArmor
    }

    public class Location
    {
        public int Id;
    }

    /// <summary>
    /// What the game hands the raid's screens: the mercenary, the location and its event, the bosses, the
    /// avatar and the rounds loaded per weapon.
    /// </summary>
    public class RaidData
    {
        public Mercenarie CurrentMerc;
        public MapEvent CurrentMapEvent;
        public Location CurrentLocation;
        public List<Monster> Bosses;
        public PlayerAvatar CurrentAvatar;
        public Dictionary<Weapon.WpType, int> CurrentAmmo = new Dictionary<Weapon.WpType, int>();
        public bool UsedVideoAdsReload;
        public List<Weapon.WpType> FrozenWeapon = new List<Weapon.WpType>();

        public RaidData(Mercenarie merc, int locationId, MapEvent mapEvent, List<Monster> bosses = null)
        {
            CurrentMerc = merc;
            CurrentLocation = new Location() { Id = locationId };
            CurrentMapEvent = mapEvent;
            Bosses = bosses;
            UpdateWeapons();
            CurrentAvatar = new PlayerAvatar(this);
        }

        /// <summary>
        /// The weapon the raid is fought with: the chaingun under SuperArmor, else the mercenary's own.
        /// </summary>
        internal Weapon MainWeapon
        {
            get
            {
                return CurrentMapEvent == MapEvent.SuperArmor
                    ? WeaponsNew.Instance.getWeaponCheckingLevel(Weapon.WpType.CyborgChaingun)
                    : GlobalInventory.Instance.GetActualWeaponNew(CurrentMerc);
            }
        }

        /// <summary>
        /// Loads a full clip into the main weapon when it has none yet.
        /// </summary>
        public void UpdateWeapons()
        {
            Weapon weapon = MainWeapon;
            if (!CurrentAmmo.ContainsKey(weapon.Type))
                CurrentAmmo[weapon.Type] = weapon.AmmoCapacity;
        }
    }
}
