using System;
using System.Collections.Generic;

namespace AlvoRo
{
    public class Quests : Singleton<Quests>
    {
        /// <summary>
        /// The quest types given out: those this part of the game has texts for.
        /// </summary>
        static readonly Quest.QtType[] given =
        {
            Quest.QtType.KillMonster, Quest.QtType.UseSpecialPerk, Quest.QtType.GatherCredits, Quest.QtType.GatherAmmo,
            Quest.QtType.DestroyBox, Quest.QtType.UpgradeMercenarie, Quest.QtType.PassSector, Quest.QtType.SearchCorpse
        };

        public readonly List<Quest> ActiveQuests = new List<Quest>();

        public Quests()
        {
            for (int i = 0; i < 3; i++)
                ActiveQuests.Add(newQuest());
        }

        /// <summary>
        /// Progress for every active quest of the type, up to its maximum.
        /// </summary>
        public void RegisterEvent(Quest.QtType type, int amount)
        {
            foreach (Quest quest in ActiveQuests)
            {
                if (quest.Type == type)
                    quest.CurrentProgress = Math.Min(quest.MaxProgress, quest.CurrentProgress + amount);
            }
        }

        /// <summary>
        /// A new quest takes the quest's place.
        /// </summary>
        public void resetQuestAtPosition(Quest quest)
        {
            int position = ActiveQuests.IndexOf(quest);
            if (position >= 0)
                ActiveQuests[position] = newQuest();
        }

        /// <summary>
        /// One in four rewards is a gold box.
        /// </summary>
        Quest newQuest()
        {
            Quest.QtType type = given[UnityEngine.Random.Range(0, given.Length)];
            int target = 0;
            if (type == Quest.QtType.KillMonster)
                target = UnityEngine.Random.Range(0, Enum.GetValues(typeof(Monster.MnType)).Length);
            if (type == Quest.QtType.GatherAmmo)
                target = UnityEngine.Random.Range(1, Enum.GetValues(typeof(IngameItem.AmmoType)).Length);
            int max = UnityEngine.Random.Range(3, 10);
            return new Quest(type, target, max, UnityEngine.Random.Range(0, 4) == 0 ? -1 : max * 50);
        }
    }
}
