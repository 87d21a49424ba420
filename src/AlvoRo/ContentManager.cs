using System;

namespace AlvoRo
{
    /// <summary>
    /// Tells the map what its rooms hold, when that changes and how many monsters wait in a room.
    /// </summary>
    public class ContentManager
    {
        public event Action<int, Content.CnType, string> OnContentAdded = (roomId, type, contentId) => { };
        public event Action<int, Content.CnType, string> OnContentChanged = (roomId, type, contentId) => { };
        public event Action<int, int, bool> OnRoomMonsterCountChanged = (roomId, monstersCount, hasQuestMonsters) => { };

        public void AddContent(int roomId, Content.CnType type, string contentId)
        {
            OnContentAdded(roomId, type, contentId);
        }

        public void ChangeContent(int roomId, Content.CnType type, string contentId)
        {
            OnContentChanged(roomId, type, contentId);
        }

        public void SetMonsterCount(int roomId, int monstersCount, bool hasQuestMonsters)
        {
            OnRoomMonsterCountChanged(roomId, monstersCount, hasQuestMonsters);
        }
    }
}
