/*
 * The shared panel finds the DNA bar's icon rect from this bar's transform.
 */
using UnityEngine;

namespace AlvoRo
{
    public class DnasBar : MonoBehaviour
    {
        public RectTransform getIconRect()
        {
            return SharedPanel.Instance.GetIconOf(transform);
        }
    }
}
