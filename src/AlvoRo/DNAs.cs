using UnityEngine;

namespace AlvoRo
{
    public class DNAs : Singleton<DNAs>
    {
        public int Value
        {
            get { return PlayerPrefs.GetInt("DNAs", 0); }
        }

        /// <summary>
        /// time is how long the bar takes to count to the new value; no bar counts here.
        /// </summary>
        public void setValue(int value, float time)
        {
            PlayerPrefs.SetInt("DNAs", value);
        }
    }
}
