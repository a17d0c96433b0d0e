using UnityEngine;


/* Example
 * 
 * RNClearCondition 는 Clear 조건을 검사하는 entity.
 * 예를 들어, 목표 점수 5000점을 갖고있는 RNClearScore 는 RNClearInfo 에서 검사를 수행합니다.
 * RNClearInfo 에 List로 등록되며, 그에 따라 GoalRow 에 나타나게 됩니다.
 */
public abstract class RNClearCondition {

    public bool Completed { get; private set; }
    public void Complete() {
        Completed = true;
    }

    public int Count { get; protected set; }

    /// <summary>
    /// Maps a goal record to its condition class; returns null for unknown or NONE types, and
    /// callers skip nulls.
    /// </summary>
    public static RNClearCondition Create(Data.RNGoal goal) {
        // 점수
        if (goal.Type == Data.GOAL_TYPE.SCORE) {
            return new RNClearScore(goal.targetValue);
        }
        // 블록
        else if (goal.Type == Data.GOAL_TYPE.CRUSH_BLOCK) {
            int _type;
            // 조각으로 인한 멀티 컬러 능력 부여
            if (goal.allowMultiColor) {
                // Multi-color goals track a converted type, above 10000, which the block
                // conditions expand to their member block numbers.
                _type = RNBlockControl.ConvertBlockTypeForMultiColor(goal.detailType);
            }
            else {
                _type = goal.detailType;
            }

            // 연쇄적 클리어 조건
            if (goal.isOnce) {
                // FROZEN_STAR 의 경우 별도로 구분함.
                if (_type == 61) {
                    // clear stage 로 변경
                    RNBoardControl.Instance.isClearFrozenStartStage = true;

                    return new RNAccumulationBlock(_type, goal.targetValue, true);
                }

                // isOnce goals need the target count within a single crush, not a running total.
                return new RNCrushChainBlock(_type, goal.targetValue);
            }
            // 단순 누적 형태의 clearCondition
            else {
                return new RNAccumulationBlock(_type, goal.targetValue);
            }
        }
        // 레이어
        else if (goal.Type == Data.GOAL_TYPE.CRUSH_LAYER) {
            if (goal.isOnce)
                return new RNCrushChainLayer(goal.detailType, goal.targetValue);
            else
                return new RNAccumulationLayer(goal.detailType, goal.targetValue);
        }
        // 폭탄
        else if (goal.Type == Data.GOAL_TYPE.GENERATE_BOMB) {
            return new RNGenerateBomb(goal.detailType, goal.targetValue);
        }

        return null;
    }

    public abstract bool IsClear(RNClearInfo clearInfo);
    public abstract string[] GetSprite();
    public abstract int GetRemainCount(RNClearInfo clearInfo);
    public abstract bool IsTarget(int blockNum);
}
