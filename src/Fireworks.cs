/*
 * Pooled firework effect. Reset starts a coroutine that plays a sound and hands the object back to
 * the pool after 1.1 seconds. SetColor tints the child particle system with one of five preset
 * colors.
 */
using UnityEngine;
using System.Collections;

public class Fireworks : BMRecycler {

	private Color[] fireWorksColor = new Color[5] {
		new Color(28/255f, 200/255f, 255/255f, 255/255f),
		new Color(255/255f, 79/255f, 126/255f, 255/255f),
		new Color(255/255f, 220/255f, 31/255f, 255/255f),
		new Color(95/255f, 241/255f, 73/255f, 255/255f),
		new Color(188/255f, 108/255f, 255/255f, 255/255f)
    };
	
	IEnumerator Run() {
		BMSoundHelper.Play( "popfire" );
		yield return new WaitForSeconds( 1.1f );
		BMPool.Abandon( gameObject );
	}

	public override void Reset() {
		base.Reset();
		StartCoroutine( Run() );
	}

	public void SetColor() {
		// Integer Random.Range excludes its upper bound, so the index runs from 0 to 4.
		int colorIdx = Random.Range(0, fireWorksColor.Length);
        ParticleSystem particles = this.transform.Find("2nd").GetComponent<ParticleSystem>();
        particles.GetComponent<Renderer>().material.SetColor("_TintColor", fireWorksColor[colorIdx]);
    }
}
