/*
 * Tracks a goal that is met only when a single crush reaches Count blocks of one type. It reads
 * RNClearInfo's last-crush fields, not its totals. RNClearInfo adds up consecutive updates of the
 * same type and starts over when the type changes or when ResetLastCrush is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class RNCrushChainBlock : RNClearCondition {

    #region Field
    
    private bool allowMultiColor;
    private List<int> targets;

    #endregion

    #region Property

    public int Type { get; private set; }

    #endregion

    #region Method

    public RNCrushChainBlock(int _type, int _count) {
        Debug.Log("     RNCrushChainBlock   ");
        Type = _type;
        Count = _count;

        // Set for multi color blocker
        // detailType 을 그대로 두고 MultiColor 로 작동하게 한다.
        // 이유는 목표UI에 출력되려면 '목표에 지정된' detailType 으로 (multicolor)만들어져야 함.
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
        PriveLio.Diagnostics.Debugger.Assert(clearInfo != null, "RNCrushChainBlock.IsClear : clearInfo is null");

        // With Count 10, updates of 6 and then 5 of this type with no ResetLastCrush between them
        // make 11 and clear the goal. A reset between them leaves at most 6. Multi-color goals
        // read the converted-type fields instead.
        if (allowMultiColor)
            return clearInfo.LastCrushBlockTypeForMulti == Type && clearInfo.LastCrushBlockCountForMulti >= Count;
        else
            return clearInfo.LastCrushBlockType == Type && clearInfo.LastCrushBlockCount >= Count;
    }

    public override string ToString() {
        return string.Format("CrushChainBlock type: {0} count: {1}", Type, Count); 
    }

    public override string[] GetSprite() {
        if (allowMultiColor) {
            // Multi-color goals show the sprite of block number 1.
            return RNBlockControl.GetBlockSpriteName(1);
        }
        return RNBlockControl.GetBlockSpriteName(Type);
    }

    public override int GetRemainCount(RNClearInfo clearInfo) {
        return Count; // 연쇄 클리어 조건은 항상 '해당 count 만큼' 해야 하므로 count 그대로 출력
    }

    public override bool IsTarget(int blockNum) {
        return targets.Contains(blockNum);
    }
    
    #endregion
}
