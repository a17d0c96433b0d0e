using System;
using Holoville.HOTween;
using UnityEngine;

public class BlockCrash : BMRecycler
{
    public enum SHOOTINGSTAR_TYPE
    {
        CROSS,
        ROW,
        COL
    }

    public Material[] iceBlock;
    public Material[] itemColor;

    public GameObject blockCrash;
    public GameObject blockGlow;
    public GameObject blockChange;
    public GameObject cloud;
    public GameObject shootingStar;
    public GameObject blockRocket;
    public GameObject blockBigRocket;
    public GameObject jollyFishIce;
    public GameObject blockCrashLight;
    public GameObject blockCrashCrystal;
    public GameObject bombExplosion;
    public GameObject moonMergeParticle;
    public GameObject frozen;
    public GameObject auroraBombCrash;
    public GameObject iceCrash;
    public ParticleSystem blockCrashIce;
    public ParticleSystem blockGlowIce;
    public ParticleSystem blockChangeIce;
    public tk2dSpriteAnimator aniBlockImage;

    /// <summary>
    /// Every effect child is hidden first, so a pooled object shows only what the next Play call
    /// switches on. Call this before any Play method.
    /// </summary>
    public void Init(Vector3 pos)
    {
        blockCrash.SetActive(false);
        blockGlow.SetActive(false);
        blockChange.SetActive(false);
        cloud.SetActive(false);
        shootingStar.SetActive(false);
        blockRocket.SetActive(false);
        blockBigRocket.SetActive(false);
        jollyFishIce.SetActive(false);
        blockCrashLight.SetActive(false);
        blockCrashCrystal.SetActive(false);
        bombExplosion.SetActive(false);
        moonMergeParticle.SetActive(false);
        auroraBombCrash.SetActive(false);
        iceCrash.SetActive(false);
        aniBlockImage.gameObject.SetActive(false);
        frozen.SetActive(false);

        this.transform.localPosition = pos;
    }

    public void PlayCloud(Action callback)
    {
        cloud.SetActive(true);
        Abandon(0.5f, 0.5f, callback);
    }

    public void PlayBlockRocket(bool isBig, SHOOTINGSTAR_TYPE type, float dur, Point p, Action callback)
    {
        float scale = AccessOption.CELL_SCALE;

        GameObject tmp11;
        if (isBig)
        {
            tmp11 = blockBigRocket;
        }
        else
        {
            tmp11 = blockRocket;
        }

        tmp11.SetActive(true);
        Transform l1 = tmp11.transform.Find("CloudR");
        Transform l2 = tmp11.transform.Find("CloudL");
        Transform l3 = tmp11.transform.Find("CloudU");
        Transform l4 = tmp11.transform.Find("CloudD");
        // Distances run from the cell to each board edge, taking indices 0..9 in both axes; e.g. x
        // = 2 gives 7 cells to the right and 2 to the left.
        int dx1 = 9 - p.x;
        int dx2 = p.x;
        int dx3 = 9 - p.y;
        int dx4 = p.y;
        // Each cloud travels its edge distance plus 7 more cells, so it always ends past the board
        // edge; z = -1 keeps it in front of the blocks. E.g. dx1 = 7 with scale 1 gives x = 14.
        Vector3 v1 = new Vector3(((float)dx1 + 7) * scale, 0, -1);
        Vector3 v2 = new Vector3(-((float)dx2 + 7) * scale, 0, -1);
        Vector3 v3 = new Vector3(0, ((float)dx3 + 7) * scale, -1);
        Vector3 v4 = new Vector3(0, -((float)dx4 + 7) * scale, -1);
        // Tween time grows with travel distance, so every cloud moves at the same speed: (dx + 7)
        // cells at dur seconds per cell.
        float t1 = ((float)dx1 + 7) * dur;
        float t2 = ((float)dx2 + 7) * dur;
        float t3 = ((float)dx3 + 7) * dur;
        float t4 = ((float)dx4 + 7) * dur;
        // Only a fallback; each branch below overwrites it.
        float dura = 1;

        // Clouds are reset to the cell centre because pooled objects come back with the positions
        // left by their last tween.
        l1.transform.localPosition = Vector3.zero;
        l2.transform.localPosition = Vector3.zero;
        l3.transform.localPosition = Vector3.zero;
        l4.transform.localPosition = Vector3.zero;
        Sequence anim = new Sequence();
        if (type == SHOOTINGSTAR_TYPE.CROSS)
        {
            int[] rank = new[] { dx1, dx2, dx3, dx4 };
            // Pool return and callback are timed on the bare edge distance without the extra 7
            // cells. The object can therefore be abandoned while the clouds are still moving
            // toward their end points.
            dura = Mathf.Max(rank) * dur;
            l1.gameObject.SetActive(true);
            l2.gameObject.SetActive(true);
            l3.gameObject.SetActive(true);
            l4.gameObject.SetActive(true);
            anim.Insert(0f, HOTween.To(l1, t1, new TweenParms().Prop("localPosition", v1)));
            anim.Insert(0f, HOTween.To(l2, t2, new TweenParms().Prop("localPosition", v2)));
            anim.Insert(0f, HOTween.To(l3, t3, new TweenParms().Prop("localPosition", v3)));
            anim.Insert(0f, HOTween.To(l4, t4, new TweenParms().Prop("localPosition", v4)));
        }
        else if (type == SHOOTINGSTAR_TYPE.ROW)
        {
            dura = Mathf.Max(dx1 * dur, dx2 * dur);
            l1.gameObject.SetActive(true);
            l2.gameObject.SetActive(true);
            // Unused directions are switched off explicitly, since a reused object may still have
            // them active from an earlier cross or column blast.
            l3.gameObject.SetActive(false);
            l4.gameObject.SetActive(false);
            anim.Insert(0f, HOTween.To(l1, t1, new TweenParms().Prop("localPosition", v1)));
            anim.Insert(0f, HOTween.To(l2, t2, new TweenParms().Prop("localPosition", v2)));
        }
        else
        {
            dura = Mathf.Max(dx3 * dur, dx4 * dur);
            l1.gameObject.SetActive(false);
            l2.gameObject.SetActive(false);
            l3.gameObject.SetActive(true);
            l4.gameObject.SetActive(true);
            anim.Insert(0f, HOTween.To(l3, t3, new TweenParms().Prop("localPosition", v3)));
            anim.Insert(0f, HOTween.To(l4, t4, new TweenParms().Prop("localPosition", v4)));
        }

        anim.Play();
        Abandon(dura, dura, callback);
    }

    public void PlayShootingStar(Action callback)
    {
        shootingStar.SetActive(true);
        Abandon(0.5f, 0.5f, callback);
    }

    public void PlayBombExplosion()
    {
        bombExplosion.SetActive(true);
        Abandon(1.6f, 0);
    }

    public void PlayAuroraBombCrash()
    {
        auroraBombCrash.SetActive(true);
        Abandon(1.5f, 0);
    }

    /// <summary>
    /// The object is not returned to the pool here; the caller must do that or follow with a call
    /// that does.
    /// </summary>
    public void PlayBlockChange()
    {
        blockChange.SetActive(true);
    }

    public void PlayFrozen()
    {
        aniBlockImage.Play("ice");
        aniBlockImage.gameObject.SetActive(true);
        frozen.SetActive(true);
        Abandon(1f, 0);
    }

    public void PlayJollyFish()
    {
        jollyFishIce.SetActive(true);
        Abandon(0.5f, 0);
    }

    public void PlayMoonMergeParticle(float dur)
    {
        moonMergeParticle.SetActive(true);
        Abandon(dur, 0);
    }

    public void PlayMove(Vector3 position, float dur)
    {
        // Runs on its own and never schedules Abandon; it is meant to be combined with another
        // Play call.
        HOTween.To(this.transform, dur, "position", position);
    }

    public void PlayChangeBlock(bool isPaint, int color, Action callback)
    {
        blockChange.SetActive(true);
        if (isPaint)
        {
            // color indexes itemColor with no range check, so it must be a valid index into that
            // array.
            blockChangeIce.GetComponent<Renderer>().material = itemColor[color];
            blockChangeIce.Emit(10);
        }

        Abandon(1.9f, 0.7f, callback);
    }

    public void PlayCrashPenguin(Action callback)
    {
        PlayCrashEssentialEffect();
        blockCrash.SetActive(true);
        // Index 3 is fixed here; iceBlock must have at least four entries.
        blockCrashIce.GetComponent<Renderer>().material = iceBlock[3];
        Abandon(1f, 0.2f, callback);
    }

    public void PlayCrashItem(Action callback)
    {
        PlayCrashEssentialEffect();
        blockGlow.SetActive(true);
        // The glow is shown without its ice particles, unlike PlayCrashHammer, which tints them.
        blockGlowIce.gameObject.SetActive(false);
        Abandon(0.3f, 0.2f, callback);
    }

    public void PlayCrashDefault(int color, Action callback)
    {
        PlayCrashEssentialEffect();
        blockCrash.SetActive(true);
        blockCrashIce.GetComponent<Renderer>().material = iceBlock[color];
        Abandon(1f, 0.2f, callback);
    }

    public void PlayCrashAuroraBomb(Action callback)
    {
        PlayCrashEssentialEffect();
        auroraBombCrash.SetActive(true);
        Abandon(1f, 0.2f, callback);
    }

    public void PlayCrashFrozenstar(Action callback)
    {
        PlayCrashEssentialEffect();
        aniBlockImage.gameObject.SetActive(false);
        frozen.SetActive(false);
        iceCrash.SetActive(true);
        Abandon(1f, 0.2f, callback);
    }

    public void PlayCrashLayered(Action callback)
    {
        blockCrash.SetActive(true);
        Abandon(1f, 0.2f, callback);
    }

    public void PlayCrashHammer(int color, Action callback)
    {
        PlayCrashEssentialEffect();
        blockGlow.SetActive(true);
        // Switched back on, as an item crash before on this pooled object may have left them off.
        blockGlowIce.gameObject.SetActive(true);
        blockGlowIce.GetComponent<Renderer>().material = iceBlock[color];
        Abandon(1.9f, 0.7f, callback);
    }

    public void PlayCrashEssentialEffect()
    {
        blockCrashLight.SetActive(true);
        blockCrashCrystal.SetActive(true);
    }

    /// <summary>
    /// Both timers start now and run independently; callbackDelayTime is usually shorter, so the
    /// callback fires before the object goes back to the pool. A null callback schedules only the
    /// pool return.
    /// </summary>
    public void Abandon(float delayTime, float callbackDelayTime, Action callback = null)
    {
        if (callback != null)
        {
            TaskManager.DoSecondsAfter(() => callback(), callbackDelayTime);
        }

        // The object must not be touched after delayTime, because the pool may already have handed
        // it out again.
        TaskManager.DoSecondsAfter(() => BMPool.Abandon(this.gameObject), delayTime);
    }
}
