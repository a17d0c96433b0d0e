/*
 * A pooled effect: each Reset counts it live, grows it in, shrinks it away, then hands it back to
 * BMPool, whose Release drops the count.
 */
using Holoville.HOTween;
using UnityEngine;
public class BlockShine : BMRecycler
{
	public static int Count;
	private Sequence seq;
	public override void Reset()
	{
		base.Reset();
		BlockShine.Count++;
		this.seq = new Sequence(new SequenceParms().OnComplete(delegate()
		{
			BMPool.Abandon(base.gameObject);
		}));
		// HOTween.From tweens toward the current scale, so setting 1.2 first makes it grow from
		// zero to 1.2 over 0.5 s.
		base.transform.localScale = Vector3.one * 1.2f;
		this.seq.Insert(0f, base.gameObject.Round(1, 4f, true));
		this.seq.Insert(0f, HOTween.From(base.transform, 0.5f, "localScale", Vector3.zero));
		this.seq.Insert(1f, HOTween.To(base.transform, 0.5f, "localScale", Vector3.zero));
		this.seq.Play();
	}
	public override void Release()
	{
		base.Release();
		if (this.seq != null)
		{
			this.seq.Kill();
		}
		this.seq = null;
		// Pairs with the increment in Reset, so Count is the number between Reset and Release.
		BlockShine.Count--;
	}
}
