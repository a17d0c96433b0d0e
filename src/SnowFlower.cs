/*
 * Pooled sparkle effect that starts each time the pool resets it. Over 0.7 s the sprite fades in
 * linearly while growing to 1.3 times size with a quartic ease-in, then it fades out over 1 s.
 * After 1.7 s the coroutine returns the object to the pool.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;


public class SnowFlower : BMRecycler
{

    IEnumerator Run()
    {
        tk2dSprite sprite = GetComponent<tk2dSprite>();
        Color shown = new Color(1, 1, 1, 1);
        Color hidden = new Color(1, 1, 1, 0);

        TweenParms fadeParms = new TweenParms().Prop("color", shown).Ease(EaseType.Linear);
        TweenParms growParms = new TweenParms().Prop("localScale", Vector3.one * 1.3f).Ease(EaseType.EaseInQuart);

        Sequence seq = new Sequence();

        seq.Insert(0, HOTween.To(transform, 0.7f, growParms));

        seq.Insert(0, HOTween.To(sprite, 0.7f, fadeParms));

        fadeParms = new TweenParms().Prop("color", hidden).Ease(EaseType.EaseOutCubic);

        seq.Insert(0.7f, HOTween.To(sprite, 1f, fadeParms));

        seq.Play();

        yield return new WaitForSeconds(1.7f);
        BMPool.Abandon(gameObject);
    }


    public override void Reset()
    {
        // Restores unit scale and full transparency before Run starts, so each reuse begins from
        // the same state.
        base.Reset();

        transform.localScale = Vector3.one;
        tk2dSprite sprite = GetComponent<tk2dSprite>();
        sprite.color = new Color(1, 1, 1, 0);
        StartCoroutine(Run());
    }
}
