/*
 * Clears once the stage score reaches Count. The remaining points are clamped at 0, so a target of
 * 5000 with a score of 3200 shows 1800.
 */
using UnityEngine;


public class RNClearScore : RNClearCondition {

	public RNClearScore(int _score) { 
        Debug.Log("     RNClearScore   ");
        Count = _score;
    }

    public override bool IsClear(RNClearInfo clearInfo) {
        PriveLio.Diagnostics.Debugger.Assert(clearInfo != null, "ClearScore.IsClear : clearInfo is null");
        return (clearInfo.Score >= Count);
    }

    public override string ToString() {
        return string.Format("ClearScore Score : {0}", Count);
    }

    public override string[] GetSprite() {
        string[] _output = new string[2];
        _output[0] = "score_ep";
        // An empty second entry makes the mission UI hide the state sprite for this icon.
        _output[1] = string.Empty;
        return _output;
    }

    public override int GetRemainCount(RNClearInfo clearInfo) {
        return Mathf.Max(Count - clearInfo.Score, 0);
    }

    /// <summary>
    /// No block number ever maps to a score goal's icon.
    /// </summary>
    public override bool IsTarget(int blockNum) {
        return false;
    }
}
