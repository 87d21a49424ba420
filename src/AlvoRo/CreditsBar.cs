/*
 * The shared panel finds the credits bar's icon rect from this bar's transform.
 */
using UnityEngine;

namespace AlvoRo
{
    public class CreditsBar : MonoBehaviour
    {
        public RectTransform getIconRect()
        {
            return SharedPanel.Instance.GetIconOf(transform);
        }
    }
}
