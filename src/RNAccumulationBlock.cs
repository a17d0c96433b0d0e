/*
 * Tracks a goal of crushing a block type a total number of times over the stage, using the running
 * totals in RNClearInfo. In frozen-star mode, it instead waits for the board's frozen-star list to
 * become empty. IsTarget lets RNClearMission match a crushed block number to this goal's icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class RNAccumulationBlock : RNClearCondition {

    #region Field

    private bool allowMultiColor;
    /// <summary>
    /// Block numbers that IsTarget accepts: the Type itself, plus every block number that a
    /// multi-color Type converts to.
    /// </summary>
    private List<int> targets;

    private bool isFrozenStarClearCondition = false;

    #endregion

    #region Property

    public int Type { get; private set; }

    #endregion

    #region Method

    public RNAccumulationBlock(int _type, int _count, bool _isFrozenStarClearStage = false) {
        Debug.Log("     RNAccumulationBlock   ");
        Type = _type;
        Count = _count;
        isFrozenStarClearCondition = _isFrozenStarClearStage;

        // Set for multi color blocker
        if (_type > 10000) {
            allowMultiColor = true;
            targets = new List<int>(RNBlockControl.ConvertMultiColorTypeToBlockNumArray(Type));
            targets.Add(Type);
        }
        else {
            targets = new List<int>();
            targets.Add(Type);
        }
    }

    public override bool IsClear(RNClearInfo clearInfo) {
        PriveLio.Diagnostics.Debugger.Assert(clearInfo != null, "RNAccumulationBlock.IsClear : clearInfo is null");

        // No goal reports clear before the first touch has been used.
        if (RNBoardControl.Instance.UsedTouchCnt == 0) {
            return false;
        }

        if (isFrozenStarClearCondition) {
            return (RNBlockControl.frozenstars.Count == 0);
        }

        // Reads RNClearInfo's dictionary directly, so RNClearInfo.Setup must have added this Type
        // as a key for this goal.
        return clearInfo.GetTotalCrushBlock(Type) >= Count;
    }

    public override string ToString() {
        if(isFrozenStarClearCondition)
            return string.Format("AccumulationBlock type: {0}, count: {1}", Type, RNBlockControl.frozenstars.Count);
        else
            return string.Format("AccumulationBlock type: {0}, count: {1}", Type, Count);
    }

    public override string[] GetSprite() {
        if (Type > 10000) {
            return RNBlockControl.GetBlockSpriteName(1);
        }
        return RNBlockControl.GetBlockSpriteName(Type);
    }

    public override int GetRemainCount(RNClearInfo clearInfo) {
        if (isFrozenStarClearCondition)
            return RNBlockControl.frozenstars.Count;

        // Clamped at 0: with Count 20, 7 crushed leaves 13 and 23 crushed leaves 0.
        return Mathf.Max(Count - clearInfo.GetTotalCrushBlock(Type), 0);
    }

    public override bool IsTarget(int blockNum) {
        return targets.Contains(blockNum);
    }

    #endregion
}
