/*
 * Shows one player statistic as a number: UpdateState matches the serialized statType key against
 * five fixed keys and writes the matching counter into barValue; any other key leaves the text as
 * it was.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class StatPanel : MonoBehaviour
    {
        [SerializeField] string statType;
        [SerializeField] Text barValue;

        public void UpdateState()
        {
            // Keys are matched case-sensitively, and only the levels key reads from the progress
            // manager instead of StatManager.
            if (statType == "levels")
                barValue.text = PlayerProgressManager.Instance.CurrentRaidId.ToString();
            if (statType == "monsters")
                barValue.text = StatManager.Instance.TotalKills.ToString();
            if (statType == "quests")
                barValue.text = StatManager.Instance.TotalQuests.ToString();
            if (statType == "rooms")
                barValue.text = StatManager.Instance.TotalRoomsExplored.ToString();
            if (statType == "cases")
                barValue.text = StatManager.Instance.TotalCasesOpened.ToString();
        }
    }
}
