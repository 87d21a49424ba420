using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cycles the Image beside it through colors every time seconds, steps times, then removes itself.
/// </summary>
public class Blinking : MonoBehaviour
{
    public Color[] colors;
    public float time;
    public int steps;

    IEnumerator Start()
    {
        Image image = GetComponent<Image>();
        for (int i = 0; i < steps; i++)
        {
            image.color = colors[i % colors.Length];
            yield return new WaitForSeconds(time);
        }
        Destroy(this);
    }
}
