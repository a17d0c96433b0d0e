/*
 * Tracks a goal that is met when a single crush removes Count layers of one type. It uses
 * RNClearInfo's last-crush layer fields, which restart from 0 on a type change or on
 * ResetLastCrush.
 */
using UnityEngine;

public class RNCrushChainLayer : RNClearCondition {

    #region Property
    public int Type { get; private set; }
    #endregion

    #region Method

    public RNCrushChainLayer(int _type, int _count) {
        Type = _type;
        Count = _count;
    }

    public override bool IsClear(RNClearInfo clearInfo) {
        PriveLio.Diagnostics.Debugger.Assert(clearInfo != null, "CrushChainLayer.IsClear : clearInfo is null");
        return clearInfo.LastCrushLayerType == Type && clearInfo.LastCrushLayerCount >= Count;
    }

    public override string ToString() {
        return string.Format("RNCrushChainLayer type: {0} count: {1}", Type, Count);
    }

    public override string[] GetSprite() {
        return RNLayeredBlockControl.GetSprite(-Type);
    }

    public override int GetRemainCount(RNClearInfo clearInfo) {
        // Always returns the full target, because each crush must reach it on its own, so the UI
        // count never runs down.
        return Count;
    }

    public override bool IsTarget(int blockNum) {
        return (-Type) == blockNum;
    }
    #endregion
}
