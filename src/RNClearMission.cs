using UnityEngine;

using System.Collections.Generic;
using Spine.Unity;
using Holoville.HOTween;
using PriveLio.Diagnostics;

/// <summary>
/// Drives goal UI for up to four goals, the star gauge from score, and the move counter with its
/// low-moves warning.
/// </summary>
public class RNClearMission : MonoBehaviour {

    /// <summary>
    /// The gauge's width unit for placing star markers; STAR_GAUGE_DIMENSIONS_X is the sprite width
    /// when the bar is full.
    /// </summary>
    private const float STAR_GAUGE_WIDTH = 5f;
    private const float STAR_GAUGE_DIMENSIONS_X = 164f;

    #region Field

    private RNClearInfo clearInfo = new RNClearInfo();
    private List<RNClearCondition> clearConditions = new List<RNClearCondition>();

    private int[] starCondition = new int[3];
    private float starGaugeRatio = 0f;
    private int targetStarCoreIdx = 0;
    private bool isStarGaugeFull = false;

    /// <summary>
    /// Remembers which icon slots were turned 45 degrees, so reuse can undo the offset before
    /// laying out again.
    /// </summary>
    private bool[] isRotateIcon = new bool[4];

    private Sequence warningSeq;
    #endregion

    #region Property

    public tk2dSprite[] missionIcons;
    public tk2dSprite[] missionState;
    public tk2dSprite[] missionCheck;
    public tk2dTextMesh[] missionCounts;
    public tk2dTextMesh moveCount;

    public Transform[] starPositions;
    public GameObject[] starCores;
    public tk2dSlicedSprite starGauge;

    public SkeletonAnimation jennyAnimator;

    public bool IsContainClearLayer { get; private set; }
    public int Score {
        get {
            if (clearInfo != null)
                return clearInfo.Score;

            return 0;
        }
    }

    #endregion

    #region Method

    public static string[] GetIconSprite(Data.RNGoal goal) {
        if (goal.Type == Data.GOAL_TYPE.CRUSH_BLOCK || goal.Type == Data.GOAL_TYPE.GENERATE_BOMB) {
            if (goal.allowMultiColor)
                return RNBlockControl.GetSpriteNameOfMultiColorBlocker(goal.detailType);
            else
                return RNBlockControl.GetBlockSpriteName(goal.detailType);
        }
        else if (goal.Type == Data.GOAL_TYPE.CRUSH_LAYER) {
            return RNLayeredBlockControl.GetSprite(-goal.detailType);
        }
        else if (goal.Type == Data.GOAL_TYPE.SCORE) {
            return new RNClearScore(goal.targetValue).GetSprite();
        }

        return null;
    }

    public void Reset() {
        // Clears the latched stage-clear flag; conditions are rebuilt only in Setup, so call Reset
        // then Setup for each level.
        isClearStage = false;

        clearInfo.Reset();

        // UI 정리
        for (int i = 0; i < 4; i++) {
            missionIcons[i].gameObject.SetActive(false);
            missionState[i].gameObject.SetActive(false);

            missionCounts[i].gameObject.SetActive(true); // 갯수를 보여주므로
            missionCheck[i].gameObject.SetActive(false);
        }

        StopWarningEffect();
    }

    // 배경 진행도(StarGauge) 설정
    // 목표 레벨에 따른 clearCondition 설정
    public void Setup(Data.LevelData level) {
        // clearInfo must be set up before conditions are evaluated, since the Get* lookups throw
        // for unregistered types.
        clearInfo.Setup(level);
        CreateClearCondition(level);
        SetStarGaugeUI();
    }

    // 목표 레벨에 따른 clearCondition 설정 메서드
    private void CreateClearCondition(Data.LevelData level) {
        starCondition[0] = level.starTakeCondition.oneStar;
        starCondition[1] = level.starTakeCondition.twoStar;
        starCondition[2] = level.starTakeCondition.threeStar;
        targetStarCoreIdx = 0;

        IsContainClearLayer = false;
        clearConditions.Clear();
        RNClearCondition _condition;
        // idx counts only non-null conditions, so icon slots stay packed even when a goal is
        // skipped.
        int idx = 0;
        foreach (var gl in level.goal) {
            _condition = RNClearCondition.Create(gl);
            if (_condition != null) {
                clearConditions.Add(_condition);
                if (gl.Type == Data.GOAL_TYPE.CRUSH_LAYER)
                    IsContainClearLayer = true;
                // Only the first four goals get one of the four UI slots.
                if (idx < 4)
                    SetMissionIcon(idx, gl);
                idx++;
            }
        }

        // UI 구성 제한 4개 까지만
        if (clearConditions.Count > 4) {
            // Only the first four goals are kept, matching the four icon slots.
            clearConditions.RemoveRange(4, clearConditions.Count - 4);
        }
    }

    // starGauge 의 배경이 맞춰질 수 있도록 위치, 폭, Active 설정 메서드
    private void SetStarGaugeUI() {
        // StarGauge 의 채도를 결정하는 Ratio 지정. 1.2f 는 언제나 3 번째 Star 보다 1.2f 만큼 더 채운다는 의미.
        starGaugeRatio = STAR_GAUGE_WIDTH / (starCondition[2] * 1.2f);

        // StarCore 의 Position 을 재설정
        Vector3 _starPos;
        for (int i = 0; i < 3; i++) {
            _starPos = starPositions[i].localPosition;
            _starPos.x = starCondition[i] * starGaugeRatio;
            starPositions[i].localPosition = _starPos;

            // Gauge 가 증가할 때마다 StarCore 의 Active 를 확인하면서 변경하는데.. 활성화된 StarCore 도 있을 수 있으니 꺼두고 하는게 안전
            starCores[i].SetActive(false);
        }

        // StarGauge 의 폭을 배경의 StarGauge 가 질적 테두리에 붙도록 재설정 (약간 밀 때까지 하려했으나, 점수가 0 일대 짧은 Gauge가 걸리는 문제로 폐기)
        starGaugeRatio = STAR_GAUGE_DIMENSIONS_X / (starCondition[2] * 1.2f);
		Vector2 _gaugeSize = starGauge.dimensions;
		// 21 is the starting bar width; UpdateStarUI leaves the bar unchanged until score maps
		// above it.
		_gaugeSize.x = 21.0f;
		starGauge.dimensions = _gaugeSize;
        isStarGaugeFull = false;
    }

    // Mission UI 설정 메서드
    private void SetMissionIcon(int idx, Data.RNGoal goal) {
        string[] sprites = GetIconSprite(goal);
        missionIcons[idx].spriteName = sprites[0];
        missionCounts[idx].text = string.Format("{0}", goal.targetValue);

        missionIcons[idx].gameObject.SetActive(true);

        // Undoes the previous rotation offset first, so positions do not keep drifting across
        // levels.
        if (isRotateIcon[idx]) {
            // 원래대로 옮김
            Vector3 _curPos = missionIcons[idx].transform.localPosition;
            _curPos.x += 0.24f;
            _curPos.y -= 0.04f;
            missionIcons[idx].transform.localPosition = _curPos;
            missionIcons[idx].transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

            missionCounts[idx].transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            missionCounts[idx].transform.localPosition = new Vector3(0f, -0.22f, -2f);

            missionCheck[idx].transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            missionCheck[idx].transform.localPosition = new Vector3(0.45f, 0.30f, -4f);
            isRotateIcon[idx] = false;
        }

        // 효과를 포함하는 특정 blocker 인 경우
        if (sprites[1] == "rotate_45_degree") {
            isRotateIcon[idx] = true;

            // imgDisplay 일 때 홀수 번째 aligment 를 위해서 -45도 회전된 형태로 위치하도록 약간 이동시킴
            // icon 30개, totalWidth = 72
            // icon : width 2.4 

            // oddDistance = 72/30 * sqrt(2) = 3.397f
            // (3.397f - 2.4f) / 2 = 0.49f

            // sin(45) = 0.70707
            // cos(45) = 0.70707
            // 2.4f * sin(45) / 2 = 0.848484f

            Vector3 _curPos = missionIcons[idx].transform.localPosition;
            // These shifts are the exact inverse of the ones made when restoring, keeping the two
            // paths balanced.
            _curPos.x -= 0.24f;
            _curPos.y += 0.04f;
            missionIcons[idx].transform.localPosition = _curPos;
            missionIcons[idx].transform.localRotation = Quaternion.Euler(0f, 0f, -45f);

            missionCounts[idx].transform.localRotation = Quaternion.Euler(0f, 0f, 45f);
            missionCounts[idx].transform.localPosition = new Vector3(0.50f, 0.20f, -2f);

            missionCheck[idx].transform.localRotation = Quaternion.Euler(0f, 0f, 45f);
            missionCheck[idx].transform.localPosition = new Vector3(0.5f, 0.67f, -4f);
            missionState[idx].gameObject.SetActive(false);
        }
        else if (sprites[1] != string.Empty) {
            missionState[idx].spriteName = sprites[1];
            missionState[idx].gameObject.SetActive(true);
        }
        else {
            missionState[idx].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the last penguin running-total goal's index, or -1 if there is none.
    /// </summary>
    public int GetPenguinAccumConditionIndex() {
        int _idx = -1;
        for (int i = 0; i < clearConditions.Count; i++) {
            System.Type _type = clearConditions[i].GetType();
            if (typeof(RNAccumulationBlock).IsAssignableFrom(_type)) {
                RNAccumulationBlock _cond = clearConditions[i] as RNAccumulationBlock;
                if (RNBlockControl.GetBlockType(_cond.Type) == RNBlockControl.BLOCK_TYPE.PENGUIN) {
                    _idx = i;
                }
            }
        }
        return _idx;
    }

    #region isClearStage

    private bool isClearStage = false;
    
    /// <summary>
    /// First latches Completed on any condition that now clears; a goal once met stays met even if
    /// Last* values change later.
    /// </summary>
    public bool IsClearStage() {
        for (int i = 0; i < clearConditions.Count; i++) {
            // 클리어 된 condition 의 경우 Pass
            if (clearConditions[i].Completed) continue;

            if (clearConditions[i].IsClear(clearInfo)) {
                clearConditions[i].Complete();

                if (jennyAnimator.AnimationName != "happy") {
                    jennyAnimator.AnimationName = "happy";
                }
            }
        }

        // 이미 Stage Clear 걸렸다면 Pass.
        if (isClearStage) return true;

        // 목표 개수가 4개 여도 활성화된 목표 UI 는 3개일 수 있으므로, UIContainer 로 검사하지 않고, 
        // 실제 목표 수가 몇 개인 지로 검사함.
        for (int i = 0; i < clearConditions.Count; i++) {
            // 클리어 된 condition 이라면..
            if (clearConditions[i].Completed) {
                // Stage Clear 조건
                isClearStage = true;
            }
            else {
                // 하나라도 아직 미 클리어되어 있다면.. StageClear 되지 않음.
                isClearStage = false;
                break;
            }
        }

        if (isClearStage) {
            // Ends the low-moves warning once cleared; SetMoveCount stops restarting it after
            // this.
            AnimateGain(moveCount.gameObject);
            StopWarningEffect();
        }

        return isClearStage;
    }
    #endregion

    public bool IsMissionBlock(int blockType) {
        return clearInfo.IsMissionBlock(blockType);
    }
    public bool IsMissionLayer(int layerType) {
        return clearInfo.IsMissionLayer(layerType);
    }
    public bool IsMissionBomb(int bombType) {
        return clearInfo.IsMissionBomb(bombType);
    }

    // Data
    public void UpdateScore(int score) {
        clearInfo.Update(score); // score only

        // UI
        UpdateStarUI(score);
    }

    public void UpdateBlockWithScore(int score, int blockType = 0, int blockCount = 0) {
        clearInfo.Update(score, blockType, blockCount); // score + 기타

        // UI
        UpdateStarUI(score);
    }

    public void UpdateBlocker(int blockType, int blockCount) {
        clearInfo.UpdateBlocker(blockType, blockCount);
        // not have UI
    }

    public void ResetLastCrush() {
        clearInfo.ResetLastCrush();
    }

    public void UpdateLayer(int layerType, int layerCount) {
        clearInfo.UpdateLayer(layerType, layerCount);
        // not have UI
    }

    public void UpdateBombGen(int bombType, int bombCount) {
        clearInfo.UpdateBombGen(bombType, bombCount);
        // not have UI
    }

    // clearInfo
    public int GetTotalCrushBlock(int blockType) {
        return clearInfo.GetTotalCrushBlock(blockType);
    }

    public int GetTotalCrushLayer(int layerType) {
        return clearInfo.GetTotalCrushLayer(layerType);
    }

    public int GetTotalGenerateBomb(int bombType) {
        return clearInfo.GetTotalGenerateBomb(bombType);
    }

    // uncompleted clear-condition index -> icon gameobject
    public GameObject GetBlockerIcon(int blockNum) {
        int _idx = 0;

        // ClearCondition 0 ~ 4 을 iterator 순회
        foreach(var _cond in clearConditions) {

            // 초기화를 위해 0 ~ 4 blockNum 이 cond.type 에 속할 수 있는 지 여부 검사.
            if (_cond.IsTarget(blockNum)) { // 쉽게 말해, _cond 의 타입이 크리스탈 특수 블록이며,

                // 이미 완료된 형태라면.. 리턴
                if (_cond.Completed) {
                    return null;
                }

                // ClearCondition 개수와 Mission Icon 개수는 일치.
                return missionIcons[_idx].gameObject;
            }

            _idx++;
        }

        // _idx 가 지나왔다는 것은, clearCondition 중에 blocker Type 은 없다는 의미.
        return null;
    }

    public int GetStarCount() {
        return targetStarCoreIdx;
    }

    /// <summary>
    /// Lifts the score to the one-star threshold only when no star is earned yet; the star UI
    /// updates to match.
    /// </summary>
    public void AdjustStarCount() {
        
        if (targetStarCoreIdx == 0) {
            clearInfo.Update(starCondition[0]);
            UpdateStarUI(clearInfo.Score);
        }
    }

    private void UpdateStarUI(int score) {
        // Once full, the gauge and star markers stop updating, even for later scores.
        if (isStarGaugeFull)
            return;

        // StarCore 획득 가능 여부 : 이미 target 되어 출력된 starCore 뒤에 있는 starCore 만 검사함.
        for (int i = targetStarCoreIdx; i < 3; i++) {
            // 획득 가능한 경우
            if (starCondition[i] <= score) {
                // StarCore 활성화
                starCores[i].SetActive(true);

                // 다음 StarCore Idx 로 변경
                targetStarCoreIdx = i + 1;

                if (jennyAnimator.AnimationName != "happy") {
                    jennyAnimator.AnimationName = "happy";
                }
            }
            // 획득 불가능한 경우는 다음 StarCore 는 검사할 필요 없으므로 중지
            else {
                break;
            }
        }

        // gauge size : STAR_GAUGE_WIDTH ~ STAR_GAUGE_DIMENSIONS_X
        // 현재 score + score 된 starCore 의 ratio + 
        // 1.2f : starCond(목표점수) 보다 120% (1.2f : 20%) 만큼 starGauge 가 차도록. 즉, 기본 starGauge.dimensions.x 이 21f 를 가정으로 설정함.
        // 기준 정보 :  StarGaugeBG size = (218,17) dimensions.x = 21f

        Vector2 _gaugeSize = starGauge.dimensions;
        // For example, threeStar 1000 gives 164/1200; a score of 600 makes the width about 82.
        _gaugeSize.x = score * starGaugeRatio;

        // 1.2f 만큼 더 차지 하도록 했으나.. 더 이상 차지 않도록 방지 처리 + Bar가 최대값을 넘어 ScissorCamera 을 넘어 표시되는 문제도 해결.
        if (_gaugeSize.x > 21f) {

            // BG 와 solid 를 맞추기 위해 x를 수정 해줘야 할 때..
            if (_gaugeSize.x >= STAR_GAUGE_DIMENSIONS_X) {
                // reach star gauge bg's edge line.
                isStarGaugeFull = true;
                _gaugeSize.x = STAR_GAUGE_DIMENSIONS_X;
            }

            // 갱신
            starGauge.dimensions = _gaugeSize;
        }
    }

    // 목표 수량에 따른 UI 갱신
    public void UpdateMissionUI() {
        int _num = clearConditions.Count;
        int _count;

        for (int i = 0; i < _num; i++) {
            // 클리어 된 목표인 경우 패스
            if (missionCheck[i].gameObject.activeSelf) {
                continue;
            }

            // 목표 수량(시스템)기반으로 클리어 조건을 대조하여, 클리어되지 않은 목표가 몇 개나 남았는 지 결과 반환.
            _count = clearConditions[i].GetRemainCount(clearInfo);

            // 클리어 된 경우
            if (_count <= 0) {
                // UI 업데이트 : hide count text + 시스템상 클리어 처리
                missionCheck[i].gameObject.SetActive(true);
                missionCounts[i].gameObject.SetActive(false);
                clearConditions[i].Complete();
            }
            // 클리어가 덜 된 경우.. 갯수 최신화
            else {
                missionCounts[i].text = string.Format("{0}", _count);
                missionCounts[i].Commit();
            }
        }
    }

    /// <summary>
    /// Sum of what is still shown as remaining; checked goals add nothing.
    /// </summary>
    public int GetTotalRemainCount() {
        int _num = clearConditions.Count;
        int _total = 0;
        for (int i = 0; i < _num; ++i) {
            if (missionCheck[i].gameObject.activeSelf) {
                continue;
            }
            _total += clearConditions[i].GetRemainCount(clearInfo);
        }

        return _total;
    }

    public void SetMoveCount(int remainCount) {
        moveCount.text = string.Format("{0}", remainCount);
        moveCount.Commit();

        if (isClearStage) return;

        // Warning runs for 1 to 5 moves left; 0 or more than 5 stops it with a bounce.
        if (remainCount <= 5 && remainCount > 0) {
            StartWarningEffect();
        }
        else {
            AnimateGain(moveCount.gameObject);
            StopWarningEffect();
        }
    }

    // blockerNum 블로커 타입에 해당하는 clearCondition 을 반화
    public RNClearCondition GetClearCondition(int blockNum) {
        foreach (var cond in clearConditions) {
            if (cond.IsTarget(blockNum)) {
                return cond;
            }
        }
        return null;
    }

    // soda, jelly, choco_drop size 반복되어 오류 발생하여 Sequence 사용 
    private void StartWarningEffect() {
        // Any running sequence is killed first so two loops never tween the counter together.
        if (warningSeq != null) {
            StopWarningEffect();
        }

        // Loops forever as a yoyo until StopWarningEffect kills it.
        warningSeq = new Sequence(new SequenceParms().Loops(-1, LoopType.Yoyo));

        TweenParms _parms = new TweenParms().Prop("scale", new Vector3(0.85f, 1.05f, 1.0f)).Ease(EaseType.EaseOutBack);
        warningSeq.Insert(0f, HOTween.To(moveCount, 0.15f, _parms));

        _parms = new TweenParms().Prop("scale", Vector3.one).Ease(EaseType.EaseOutBack);
        warningSeq.Insert(0.15f, HOTween.To(moveCount, 0.2f, _parms));

        _parms = new TweenParms().Prop("color", new Color(1f, 0.32f, 0.32f, 1f));
        warningSeq.Insert(0f, HOTween.To(moveCount, 0.35f, _parms));

        warningSeq.AppendInterval(0.1f);

        warningSeq.Play();
    }

    public void StopWarningEffect() {
        if (warningSeq != null) {
            warningSeq.Kill();
            warningSeq = null;
        }

        // Scale and color are reset by hand because killing the sequence leaves the counter as it
        // stood mid-tween.
        moveCount.scale = Vector3.one;
        moveCount.color = Color.white;
    }

    private Tweener AnimateGain(GameObject go) {
        Debugger.Assert(go != null, "TimeOrMove.AnimateGain : go is null");

        // Finishes any earlier bounce on this object by its instance id, so repeated calls do not
        // build up scale.
        HOTween.Complete(go.GetInstanceID());

        // Two yoyo loops scale up to 1.2 and back to the starting scale.
        TweenParms _parms = new TweenParms().Prop("localScale", Vector3.one * 1.2f).IntId(go.GetInstanceID()).Loops(2, LoopType.Yoyo).Ease(EaseType.EaseInOutQuad);
        return HOTween.To(go.transform, 0.14f, _parms);
    }

    #endregion
}
