using System;

namespace AlvoRo
{
    /// <summary>
    /// The mercenary in the raid: the weapon in hand and the shots that spend its loaded rounds.
    /// </summary>
    public class PlayerAvatar
    {
        readonly RaidData raid;

        public event Action OnAmmoSpend = () => { };

        public Weapon CurrentWeapon;

        public PlayerAvatar(RaidData raid)
        {
            this.raid = raid;
            CurrentWeapon = raid.MainWeapon;
        }

        /// <summary>
        /// Spends a loaded round; an empty clip fires nothing, an endless weapon spends nothing.
        /// </summary>
        public void Shoot()
        {
            if (!CurrentWeapon.EndlessAmmo)
            {
                if (raid.CurrentAmmo[CurrentWeapon.Type] == 0)
                    return;
                raid.CurrentAmmo[CurrentWeapon.Type]--;
            }
            OnAmmoSpend();
        }

        /// <summary>
        /// The clip is empty and no rounds are left to reload it with.
        /// </summary>
        public bool IsMissingAmmo()
        {
            return !CurrentWeapon.EndlessAmmo && raid.CurrentAmmo[CurrentWeapon.Type] == 0 && !HasAmmoForReloadWeapon();
        }

        public bool HasAmmoForReloadWeapon()
        {
            return GlobalInventory.Instance.GetAmmo(CurrentWeapon.AmmoType) > 0;
        }
    }
}
