/*
 * Tracks a goal of crushing a layer type a total number of times, using RNClearInfo's running
 * layer totals, which Setup keys only for non-chain layer goals.
 */
using UnityEngine;

public class RNAccumulationLayer : RNClearCondition {

    #region Property
    public int Type { get; private set; }
    #endregion

    #region Method

    public RNAccumulationLayer(int _type, int _count) {
        Type = _type;
        Count = _count;
    }

    public override bool IsClear(RNClearInfo clearInfo) {
        PriveLio.Diagnostics.Debugger.Assert(clearInfo != null, "RNAccumulationLayer.IsClear : clearInfo is null");
        return clearInfo.GetTotalCrushLayer(Type) >= Count;
    }

    public override string ToString() {
        return string.Format("AccumulationLayer type: {0}, count: {1}", Type, Count);
    }

    public override string[] GetSprite() {
        // Layer types are matched as negated block numbers, so Type 3 uses the sprite of block
        // number -3 and matches only -3.
        return RNLayeredBlockControl.GetSprite(-Type);
    }

    public override int GetRemainCount(RNClearInfo clearInfo) {
        return Mathf.Max(Count - clearInfo.GetTotalCrushLayer(Type), 0);
    }

    public override bool IsTarget(int blockNum) {
        return (-Type) == blockNum;
    }
    #endregion
}
