/*
 * Shows a positive count as text and hides the whole label object otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class NotificationLabel : MonoBehaviour
    {
        [SerializeField] private Text notificationValue;

        /// <summary>
        /// Set 0 to hide label
        /// </summary>
        public void SetValue(int value)
        {
            // Negative counts hide the label too; -3 behaves like 0.
            if (value <= 0)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
                notificationValue.text = value.ToString();
            }
        }
    }
}
