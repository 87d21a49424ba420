using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The cloud service is not part of this program: the local save stands for it.
    /// </summary>
    public class CloudSaver : Singleton<CloudSaver>
    {
        public void Save()
        {
            PlayerPrefs.Save();
        }
    }
}
