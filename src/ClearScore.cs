/*
 * A clear condition met once ClearInfo's current Score reaches the target: with a target of 5000,
 * a score of exactly 5000 clears.
 */
using PriveLio.Diagnostics;
public class ClearScore : ClearCondition
{
	public int Score
	{
		get;
		private set;
	}
	public ClearScore(int _score)
	{
		this.Score = _score;
	}
	public override bool IsClear(ClearInfo clearInfo)
	{
		Debugger.Assert(clearInfo != null, "ClearScore.IsClear : clearInfo is null");
		return clearInfo.Score >= this.Score;
	}
	public override string ToString()
	{
		return string.Format("ClearScore Score-{0}", this.Score);
	}
}
