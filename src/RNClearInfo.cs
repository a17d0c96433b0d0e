using System.Collections.Generic;

/// <summary>
/// Progress counters for one level. Totals exist only for types registered from the level's goals;
/// updates for other types are ignored, but the Get* lookups throw for them.
/// </summary>
public class RNClearInfo {

    #region Field

    private bool allowMultiColor;
    private bool isFrozenStarClearStage = false;

    #endregion

    #region Dictionary

    private Dictionary<int, int> totalCrushBlockCount = new Dictionary<int, int>(); // blockType, count
    private Dictionary<int, int> totalCrushLayerCount = new Dictionary<int, int>(); // layerType, count
    private Dictionary<int, int> totalGenerateBombCount = new Dictionary<int, int>(); // bombType, count

    #endregion

    #region List

    private List<int> totalMissionBlock = new List<int>(); // blockType
    private List<int> totalMissionLayer = new List<int>(); // layerType

    #endregion

    #region Property

    public int Score { get; private set; }
    public int LastCrushBlockType { get; private set; }
    public int LastCrushBlockCount { get; private set; }
    public int LastCrushBlockTypeForMulti { get; private set; }
    public int LastCrushBlockCountForMulti { get; private set; }
    public int LastCrushLayerType { get; private set; }
    public int LastCrushLayerCount { get; private set; }

    #endregion

    #region Method

    /// <summary>
    /// Must run before Setup for a new level, because Setup uses Dictionary.Add and throws on a
    /// type already present.
    /// </summary>
    public void Reset() {
        // FIeld
        allowMultiColor = false;
        isFrozenStarClearStage = false;

        // Property
        this.Score = 0;
        this.LastCrushBlockType = 0;
        this.LastCrushBlockCount = 0;
        this.LastCrushBlockTypeForMulti = 0;
        this.LastCrushBlockCountForMulti = 0;
        this.LastCrushLayerType = 0;
        this.LastCrushLayerCount = 0;

        // Dictionary
        totalCrushBlockCount.Clear();
        totalCrushLayerCount.Clear();
        totalGenerateBombCount.Clear();

        // List
        totalMissionBlock.Clear();
        totalMissionLayer.Clear();
    }

    public void Setup(Data.LevelData level) {
        foreach (var goal in level.goal) {
            AddSetting(goal);
        }
    }

    private void AddSetting(Data.RNGoal goal) {
        switch (goal.Type) {
        default:
        case Data.GOAL_TYPE.NONE:
            return;
        case Data.GOAL_TYPE.SCORE:
            {
                return;
            }
        case Data.GOAL_TYPE.CRUSH_BLOCK: 
            {
                // 누적 형태의 clear condition 이라면 Dictionary 에 추가
                if (goal.isOnce == false) {
                    // 멀티 컬러의 경우에 추가 세팅
                    if (goal.allowMultiColor) {
                        // Multi-color goals register both the converted type and the raw
                        // detailType, so crushes of either count.
                        totalCrushBlockCount.Add(RNBlockControl.ConvertBlockTypeForMultiColor(goal.detailType), 0);
                        allowMultiColor = true;
                    }

                    totalCrushBlockCount.Add(goal.detailType, 0);
                }
                else {
                    // frozenstar DetailType 으로 CrushBlock 형태의 clearInfo 도 정보 추가함.
                    if (goal.detailType == 61) {
                        totalCrushBlockCount.Add(goal.detailType, 0);
                    }
                }

                // Every block goal, running or single-crush, is listed as a mission block for
                // IsMissionBlock.
                totalMissionBlock.Add(goal.detailType);
                return;
            }
        case Data.GOAL_TYPE.CRUSH_LAYER: 
            {
                // Single-crush layer goals get no total; their condition reads only the last
                // crush.
                if (!goal.isOnce) 
                    totalCrushLayerCount.Add(goal.detailType, 0);

                totalMissionLayer.Add(goal.detailType);
                return;
            }
        case Data.GOAL_TYPE.GENERATE_BOMB: 
            {
                // Two bomb goals of the same type would make Add throw.
                totalGenerateBombCount.Add(goal.detailType, 0);
                return;
            }
        }
    }

    // Clear 목표에서 사용되고 있는 blockType 인지
    public bool IsMissionBlock(int blockType) {
        return totalMissionBlock.Contains(blockType);
    }

    // Clear 목표에서 사용되고 있는 layerType 인지
    public bool IsMissionLayer(int layerType) {
        return totalMissionLayer.Contains(layerType);
    }

    // Clear 목표에서 사용되고 있는 bombType 인지
    public bool IsMissionBomb(int bombType) {
        return totalGenerateBombCount.ContainsKey(bombType);
    }

    public void Update(int score) {
        this.Score = score;
    }

    public void Update(int score, int blockType, int blockCount) {
        this.Score = score;
        UpdateBlocker(blockType, blockCount);
    }

    public void UpdateBlocker(int blockType, int blockCount) {
        // 최근에 파괴된 blocker 타입, 수량: one crush adds up its blocks of the same type
        LastCrushBlockCount = (LastCrushBlockType == blockType ? LastCrushBlockCount : 0) + blockCount;
        LastCrushBlockType = blockType;

        // 누적 형태라면..
        if (totalCrushBlockCount.ContainsKey(blockType)) {
            totalCrushBlockCount[blockType] += blockCount;
        }

        // allowMultiColor 가 허용되어 있다면.. 파괴한 blockType 과 일치하는 multicolor type 은 없을지라도 갯수 총합에는 합등시킨다.        
        if (allowMultiColor) {
            int _convType = RNBlockControl.ConvertBlockTypeForMultiColor(blockType);
            // Only blocks whose conversion changes their type update the multi-color Last* fields;
            // otherwise those keep their previous values.
            if (_convType != blockType) {
                LastCrushBlockCountForMulti = (LastCrushBlockTypeForMulti == _convType ? LastCrushBlockCountForMulti : 0) + blockCount;
                LastCrushBlockTypeForMulti = _convType;

                // One crush can add to both the raw type's total and the converted type's total.
                if (totalCrushBlockCount.ContainsKey(_convType))
                    totalCrushBlockCount[_convType] += blockCount;
            }
        }
    }

    /// <summary>
    /// A new crush starts: the last crush's counts start again from 0.
    /// </summary>
    public void ResetLastCrush() {
        this.LastCrushBlockCount = 0;
        this.LastCrushBlockCountForMulti = 0;
        this.LastCrushLayerCount = 0;
    }

    public void UpdateLayer(int layerType, int layerCount) {
        LastCrushLayerCount = (LastCrushLayerType == layerType ? LastCrushLayerCount : 0) + layerCount;
        LastCrushLayerType = layerType;

        if (totalCrushLayerCount.ContainsKey(layerType)) {
            totalCrushLayerCount[layerType] += layerCount;
        }
    }

    public void UpdateBombGen(int bombType, int bombCount) {
        if (totalGenerateBombCount.ContainsKey(bombType)) {
            totalGenerateBombCount[bombType] += bombCount;
        }
    }

    // clearInfo 에서 blocker 가 파괴된 총 수 반환
    public int GetTotalCrushBlock(int blockType) {
        // Throws KeyNotFoundException for any type not registered in Setup.
        return totalCrushBlockCount[blockType];
    }

    // clearInfo 에서 layer 가 파괴된 총 수 반환
    public int GetTotalCrushLayer(int layerType) {
        return totalCrushLayerCount[layerType];
    }

    // clearInfo 에서 bomb 가 생성된 총 수 반환
    public int GetTotalGenerateBomb(int bombType) {
        return totalGenerateBombCount[bombType];
    }

    public override string ToString() {
        return string.Format("Score : {0}, LastBlockType : {1}, LastBlockCount : {2} .... etc", Score, LastCrushBlockType, LastCrushBlockCount);
    }
    #endregion
}
