/*
 * Destroys this GameObject once a DOTween delayed call fires, `time` seconds after Start.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AutoDestroy : MonoBehaviour
{
	/// <summary>
	/// Delay in seconds, read once when Start schedules the call.
	/// </summary>
	public float time = 2f;

	void Start ()
	{
		DOVirtual.DelayedCall (time, () => {
			Destroy(gameObject);
		});
	}

	void Update ()
	{
		
	}
}
