/*
 * Tracks a goal of generating a bomb type a total number of times, using RNClearInfo's bomb
 * totals. Setup adds a key for each bomb goal.
 */
using UnityEngine;

public class RNGenerateBomb : RNClearCondition {

    #region Property
    public int Type { get; private set; }
    #endregion

    #region Method

    public RNGenerateBomb(int _type, int _count) {
        Type = _type;
        Count = _count;
    }

    public override bool IsClear(RNClearInfo clearInfo) {
        PriveLio.Diagnostics.Debugger.Assert(clearInfo != null, "RNGenerateBomb.IsClear : clearInfo is null");
        return clearInfo.GetTotalGenerateBomb(Type) >= Count;
    }

    public override string ToString() {
        return string.Format("RNGenerateBomb type: {0}, count: {1}", Type, Count);
    }

    public override string[] GetSprite() {
        return RNBlockControl.GetBlockSpriteName(Type);
    }

    public override int GetRemainCount(RNClearInfo clearInfo) {
        // Clamped at 0: with Count 3 and 5 generated, it shows 0.
        return Mathf.Max(Count - clearInfo.GetTotalGenerateBomb(Type), 0);
    }

    public override bool IsTarget(int blockNum) {
        // Compared directly, unlike layer goals, which compare negated types.
        return Type == blockNum;
    }
    #endregion
}
