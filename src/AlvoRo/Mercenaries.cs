using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Each mercenary type at each level, and the player's level, experience, perk levels and unlock per
    /// type, kept in the save. The trooper is unlocked from the start.
    /// </summary>
    public class Mercenaries : Singleton<Mercenaries>
    {
        /// <summary>
        /// Gold paid back per perk level the player held when perks gave way to levels.
        /// </summary>
        const int PerkLevelRefund = 150;

        // Per level: health, weapon bonus, axe damage, skill cooldown, respawn seconds, experience to the
        // next level, upgrade cost, sprite index.
        static readonly Dictionary<Mercenarie.MercType, int[][]> table = new Dictionary<Mercenarie.MercType, int[][]>()
        {
            {
                Mercenarie.MercType.Trooper, new[]
                {
                    new[] { 100, 0, 10, 30, 300, 100, 200, 1 },
                    new[] { 120, 5, 12, 28, 240, 200, 400, 1 },
                    new[] { 140, 10, 14, 26, 180, 350, 800, 2 },
                    new[] { 160, 15, 16, 24, 150, 500, 1500, 2 },
                    new[] { 180, 20, 18, 22, 120, 0, 0, 3 }
                }
            },
            {
                Mercenarie.MercType.Sniper, new[]
                {
                    new[] { 80, 10, 8, 40, 360, 120, 300, 1 },
                    new[] { 95, 15, 9, 37, 300, 240, 600, 1 },
                    new[] { 110, 20, 10, 34, 240, 400, 1000, 2 },
                    new[] { 125, 25, 11, 31, 200, 600, 1800, 2 },
                    new[] { 140, 30, 12, 28, 160, 0, 0, 3 }
                }
            }
        };

        public List<Mercenarie> GetAll()
        {
            return table.Keys.Select(getCurrentMercenarieByType).ToList();
        }

        /// <summary>
        /// The mercenary at the player's level, with the player's experience.
        /// </summary>
        public Mercenarie getCurrentMercenarieByType(Mercenarie.MercType type)
        {
            Mercenarie merc = GetMercenarieByTypeAndLevel(type, PlayerPrefs.GetInt("MercLevel_" + type, 1));
            merc.ExpCurrent = PlayerPrefs.GetInt("MercExp_" + type, 0);
            return merc;
        }

        public Mercenarie GetMercenarieByTypeAndLevel(Mercenarie.MercType type, int level)
        {
            int[] row = table[type][level - 1];
            return new Mercenarie()
            {
                Type = type,
                Level = level,
                Health = row[0],
                BonusDamage = row[1],
                AxeDamage = row[2],
                SkillCooldown = row[3],
                RespawnTime = row[4],
                ExpToUpgrade = row[5],
                UpgradeCost = row[6],
                spriteIndex = row[7],
                IsUnlocked = PlayerPrefs.GetInt("MercUnlocked_" + type, type == Mercenarie.MercType.Trooper ? 1 : 0) == 1,
                PerkLevels = Enum.GetValues(typeof(Perks.PerkType)).Cast<Perks.PerkType>()
                    .ToDictionary(p => p, p => PlayerPrefs.GetInt("MercPerk_" + type + "_" + p, 0))
            };
        }

        public void SetLevelForMercType(Mercenarie.MercType type, int level)
        {
            PlayerPrefs.SetInt("MercLevel_" + type, level);
        }

        public void SetExpCurrentForMercType(Mercenarie.MercType type, int exp)
        {
            PlayerPrefs.SetInt("MercExp_" + type, exp);
        }

        public void Save()
        {
            PlayerPrefs.Save();
        }

        public Weapon.WpType getAxeForMercenarieType(Mercenarie.MercType type)
        {
            return type == Mercenarie.MercType.Sniper ? Weapon.WpType.Machete : Weapon.WpType.Axe;
        }

        /// <summary>
        /// Perk levels held over all mercenaries.
        /// </summary>
        public static int fullPerkLevelsCount
        {
            get { return Instance.GetAll().Sum(m => m.PerkLevels.Values.Sum()); }
        }

        /// <summary>
        /// The gold those perk levels are refunded with after the update.
        /// </summary>
        public static int fullUpgradeGoldReward
        {
            get { return fullPerkLevelsCount * PerkLevelRefund; }
        }
    }
}
