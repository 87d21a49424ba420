using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The arrow over the start and finish rooms.
    /// </summary>
    public class FxArrow : MonoBehaviour
    {
    }
}
