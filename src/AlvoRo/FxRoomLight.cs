/*
 * Exposes the image that lights a room, assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class FxRoomLight : MonoBehaviour
    {
        public Image roomLight;
    }
}
