using System.Collections.Generic;

namespace AlvoRo
{
    /// <summary>
    /// A mercenary type at one level, with the player's experience, unlock and perk levels.
    /// </summary>
    public class Mercenarie
    {
        public enum MercType
        {
            Trooper,
            Sniper
        }

        public const int MaxLevel = 5;

        public MercType Type;
        public int Level;
        public int spriteIndex;
        public bool IsUnlocked;
        public int ExpCurrent;
        public int ExpToUpgrade;
        public int Health;
        public int BonusDamage;
        public int AxeDamage;
        public int SkillCooldown;
        /// <summary>
        /// Seconds from death to respawn.
        /// </summary>
        public int RespawnTime;
        public int UpgradeCost;
        public Dictionary<Perks.PerkType, int> PerkLevels;
    }

    public static class Perks
    {
        public enum PerkType
        {
            WeaponBonus,
            SkillCooldown
        }
    }
}
