/*
 * Spins the object endlessly about Z while it is enabled, and restarts the spin whenever it is
 * re-enabled.
 */
using Holoville.HOTween;
using UnityEngine;
using System.Collections;

public class AnimateShine : MonoBehaviour
{
	IEnumerator CoAnimateShine()
	{
		float animateSec = 4.5f;
		while ( gameObject.activeSelf == true )
		{
			var parms = new TweenParms();
			// Relative quaternion tween, so each 4.5 s pass adds another 90 degrees.
			parms.Prop( "localRotation", new Holoville.HOTween.Plugins.PlugQuaternion( new Vector3( 0, 0, 90 ), EaseType.Linear, true ).Beyond360() );
			yield return StartCoroutine( HOTween.To( transform, animateSec, parms ).WaitForCompletion() );
		}
	}

	void OnEnable()
	{
		StartCoroutine( CoAnimateShine() );
	}
}
