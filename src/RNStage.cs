/*
 * Drives one pooled stage button in the level-select grid. SetData reads the level record at a
 * zero-based index from the shared data container and shows its number, its stars and its goal
 * icon. It enables the collider only for unlocked levels, and it unlocks and saves the first level
 * if that level was still locked. SetHighestStageEffect starts a looping scale pulse held in
 * highestStageEffectSeq, and the next SetData call kills that pulse. A click forwards this item's
 * level data to the scene handler by message.
 */
using UnityEngine;
using PriveLio;
using Data;
using Holoville.HOTween;

public class RNStage : BMRecycler
{
    public tk2dTextMesh stageText;
    public tk2dSprite[] stars;
    public tk2dSprite background;
    public tk2dSprite icon;
    public tk2dSprite state;

    public GameObject starRoot;
    public GameObject iconRoot;

    public BoxCollider stageCollider;

    /// <summary>
    /// The stars array needs at least this many entries, because SetStar writes to indices 0
    /// through 2.
    /// </summary>
    private const int MAX_STAR_COUNT = 3;

    private int stage;
    private LevelData levelData;

    private Sequence highestStageEffectSeq;

    // returns true when the stage is playable
    public bool SetData(int index)
    {
        // A pooled item can arrive here while a pulse is still running, with its scale anywhere
        // between 0.95 and 1.2. Killing the pulse and restoring the scale stops a reused button
        // from keeping the old highlight.
        if (highestStageEffectSeq != null)
        {
            HOTween.Kill(highestStageEffectSeq);
        }
        highestStageEffectSeq = null;
        transform.localScale = Vector3.one;

        // The shown number is one-based, so index 0 displays "1".
        stage = index + 1;
        stageText.text = stage.ToString();
        stageText.Commit();

        bool isUnlocked;
        bool isSpecial = false;

        // There is no bounds check, so the caller must pass an index inside levelData.
        levelData = DataContainer<Root>.Data.levelData[index];
        isUnlocked = !levelData.record.locked;

        // The first level always ends up playable, and the unlock is written back through
        // SaveContext so it persists.
        if (index == 0 && !isUnlocked)
        {
            levelData.record.locked = false;
            levelData.SaveContext();

            stageCollider.enabled = true;
            starRoot.SetActive(true);
            iconRoot.SetActive(true);
            SetStar(levelData.record.starCount);
            SetIcon();
            isUnlocked = true;
        }
        else if (isUnlocked)
        {
            stageCollider.enabled = true;
            starRoot.SetActive(true);
            iconRoot.SetActive(true);
            SetStar(levelData.record.starCount);
            SetIcon();
        }
        else
        {
            // Locked stages get no collider, so they cannot be clicked, and their stars are
            // hidden, but they still show their goal icon.
            stageCollider.enabled = false;
            starRoot.SetActive(false);
            iconRoot.SetActive(true);
            SetIcon();
        }

        background.transform.localScale = Vector3.one;
        // This reads the record after the first-level unlock above, so level 1 gets the normal
        // sprite and white text.
        SetSprite(isSpecial, levelData.record.locked);

        return isUnlocked;
    } // SetData

    public void SetHighestStageEffect()
    {
        if (highestStageEffectSeq != null)
        {
            HOTween.Kill(highestStageEffectSeq);
        }

        Vector3 smallScale = new Vector3(0.95f, 0.95f, 1f);
        Vector3 bigScale = new Vector3(1.2f, 1.2f, 1f);

        transform.localScale = smallScale;

        // Loops(-1) repeats without end, and each cycle takes 1.4 s: 0.95 up to 1.2 over 0.7 s,
        // then back down.
        highestStageEffectSeq = new Sequence(new SequenceParms().Loops(-1));
        highestStageEffectSeq.Append(HOTween.To(transform, 0.7f, new TweenParms().Prop("localScale", bigScale).Ease(EaseType.Linear)));
        highestStageEffectSeq.Append(HOTween.To(transform, 0.7f, new TweenParms().Prop("localScale", smallScale).Ease(EaseType.Linear)));
        highestStageEffectSeq.Play();
    } // SetHighestStageEffect

    private void SetIcon()
    {
        // Only the first goal is shown. Element 0 names the icon sprite, and element 1 is the
        // rotate marker, an overlay sprite name, or empty.
        string[] sprites = RNClearMission.GetIconSprite(levelData.goal[0]);

        icon.spriteName = sprites[0];
        // The rotation is reset first because a pooled icon may still be turned from an earlier
        // goal.
        icon.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        icon.gameObject.SetActive(true);

        if (sprites[1] == "rotate_45_degree")
        {
            icon.transform.localRotation = Quaternion.Euler(0f, 0f, -45f);
            state.gameObject.SetActive(false);
        }
        else if (sprites[1] != string.Empty)
        {
            state.spriteName = sprites[1];
            state.gameObject.SetActive(true);
        }
        else
        {
            state.gameObject.SetActive(false);
        }
    } // SetIcon

    private void SetStar(int starCount)
    {
        // starCount is expected to be 0 to 3. For example, 2 fills stars 0 and 1 and leaves star 2
        // as background.
        for (int i = 0; i < starCount; ++i)
        {
            SetItemSprite(stars[i], "RN_star_sm");
        }

        for (int i = starCount; i < MAX_STAR_COUNT; ++i)
        {
            SetItemSprite(stars[i], "RN_star_sm_bg");
        }
    } // SetStar

    private void SetSprite(bool isSpecial, bool isLocked)
    {
        string spriteName;
        if (isLocked)
        {
            spriteName = "RN_level_locked";
            // Locked stages get light grey number text.
            stageText.color = new Color(0.85490197f, 0.85490197f, 0.85490197f);
        }
        else
        {
            spriteName = "RN_level_normal";
            stageText.color = Color.white;
        }

        SetItemSprite(background, spriteName);
    } // SetSprite

    private void OnClickStage()
    {
        // RequireReceiver makes Unity log an error if no handler receives the message.
        Scene.SendMessage<RNStageSceneHandler>("OnClickStage", levelData, SendMessageOptions.RequireReceiver);
    }

    private void SetItemSprite(tk2dSprite _sprite, string spriteName)
    {
        // This resolves the name against the sprite's own collection each time it is called.
        _sprite.spriteId = _sprite.GetSpriteIdByName(spriteName);
    }
}
