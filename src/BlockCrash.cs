/*
 * Runs the visual effects for one board cell as a pooled object. Init hides every effect child and
 * places the object; then one Play method switches on the children for a given effect. Most Play
 * methods end in Abandon, which uses TaskManager to run an optional callback after one delay and
 * to hand the object back to BMPool after another. PlayBlockRocket also tweens cloud children
 * outward with a HOTween Sequence, taking their distances and times from the cell's position.
 * Children switched on by one use stay on until Init hides them again, or until a later Play call
 * sets them itself.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class BlockCrash : BMRecycler
{
    /// <summary>
    /// Picks which clouds PlayBlockRocket moves: CROSS moves all four, ROW moves right and left,
    /// and COL (the else branch) moves up and down.
    /// </summary>
    public enum SHOOTINGSTAR_TYPE
    {
        CROSS,
        ROW,
        COL
    }

    /// <summary>
    /// iceBlock is indexed by the color argument in PlayCrashDefault and PlayCrashHammer and by the
    /// fixed index 3 in PlayCrashPenguin, so it needs at least four entries. itemColor is indexed
    /// by color only when PlayChangeBlock paints.
    /// </summary>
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
    /// Hides every effect child, including the animator's object, and sets the local position. The
    /// rocket's cloud children are not reset here, so PlayBlockRocket resets them itself.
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

        GameObject rocket;
        if (isBig)
        {
            rocket = blockBigRocket;
        }
        else
        {
            rocket = blockRocket;
        }

        rocket.SetActive(true);
        Transform cloudR = rocket.transform.Find("CloudR");
        Transform cloudL = rocket.transform.Find("CloudL");
        Transform cloudU = rocket.transform.Find("CloudU");
        Transform cloudD = rocket.transform.Find("CloudD");
        // Distances in cells to index 9 and to index 0 on each axis. For example, p.x = 2 gives
        // distR = 7 and distL = 2.
        int distR = 9 - p.x;
        int distL = p.x;
        int distU = 9 - p.y;
        int distD = p.y;
        // Each cloud travels its edge distance plus 7 more cells, so it always ends past the board
        // edge; z = -1 keeps it in front of the blocks. E.g. distR = 7 with scale 1 gives x = 14.
        Vector3 endR = new Vector3((distR + 7) * scale, 0, -1);
        Vector3 endL = new Vector3(-(distL + 7) * scale, 0, -1);
        Vector3 endU = new Vector3(0, (distU + 7) * scale, -1);
        Vector3 endD = new Vector3(0, -(distD + 7) * scale, -1);
        // Tween time grows with travel distance, so every cloud moves at the same speed: (dist + 7)
        // cells at dur seconds per cell.
        float timeR = (distR + 7) * dur;
        float timeL = (distL + 7) * dur;
        float timeU = (distU + 7) * dur;
        float timeD = (distD + 7) * dur;
        // Each branch below replaces this value.
        float dura = 1;

        // A pooled rocket keeps its clouds where the last tween left them, so they start again
        // from the centre.
        cloudR.transform.localPosition = Vector3.zero;
        cloudL.transform.localPosition = Vector3.zero;
        cloudU.transform.localPosition = Vector3.zero;
        cloudD.transform.localPosition = Vector3.zero;
        Sequence anim = new Sequence();
        if (type == SHOOTINGSTAR_TYPE.CROSS)
        {
            int[] rank = new[] { distR, distL, distU, distD };
            // Uses the farthest plain edge distance without the +7. With p = (2,5) and dur = 0.1,
            // the distances are 7, 2, 4 and 5, so dura = 0.7 s, while cloudR's own tween lasts 1.4
            // s.
            dura = Mathf.Max(rank) * dur;
            cloudR.gameObject.SetActive(true);
            cloudL.gameObject.SetActive(true);
            cloudU.gameObject.SetActive(true);
            cloudD.gameObject.SetActive(true);
            anim.Insert(0f, HOTween.To(cloudR, timeR, new TweenParms().Prop("localPosition", endR)));
            anim.Insert(0f, HOTween.To(cloudL, timeL, new TweenParms().Prop("localPosition", endL)));
            anim.Insert(0f, HOTween.To(cloudU, timeU, new TweenParms().Prop("localPosition", endU)));
            anim.Insert(0f, HOTween.To(cloudD, timeD, new TweenParms().Prop("localPosition", endD)));
        }
        else if (type == SHOOTINGSTAR_TYPE.ROW)
        {
            dura = Mathf.Max(distR * dur, distL * dur);
            cloudR.gameObject.SetActive(true);
            cloudL.gameObject.SetActive(true);
            // The unused pair is switched off explicitly, because an earlier CROSS use may have
            // left them active.
            cloudU.gameObject.SetActive(false);
            cloudD.gameObject.SetActive(false);
            anim.Insert(0f, HOTween.To(cloudR, timeR, new TweenParms().Prop("localPosition", endR)));
            anim.Insert(0f, HOTween.To(cloudL, timeL, new TweenParms().Prop("localPosition", endL)));
        }
        else
        {
            dura = Mathf.Max(distU * dur, distD * dur);
            cloudR.gameObject.SetActive(false);
            cloudL.gameObject.SetActive(false);
            cloudU.gameObject.SetActive(true);
            cloudD.gameObject.SetActive(true);
            anim.Insert(0f, HOTween.To(cloudU, timeU, new TweenParms().Prop("localPosition", endU)));
            anim.Insert(0f, HOTween.To(cloudD, timeD, new TweenParms().Prop("localPosition", endD)));
        }

        anim.Play();
        // The callback and the return to the pool are both scheduled at dura.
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
        // There is no callback, so the callback delay of 0 has no effect.
        Abandon(1.6f, 0);
    }

    public void PlayAuroraBombCrash()
    {
        auroraBombCrash.SetActive(true);
        Abandon(1.5f, 0);
    }

    /// <summary>
    /// Unlike the other effects, this one schedules no return to the pool.
    /// </summary>
    public void PlayBlockChange()
    {
        blockChange.SetActive(true);
    }

    public void PlayFrozen()
    {
        // Starts the "ice" clip, then shows the image and the frozen overlay, and returns the
        // object to the pool after 1 s.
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

    /// <summary>
    /// Tweens the world position rather than the local one, and does not call Abandon.
    /// </summary>
    public void PlayMove(Vector3 position, float dur)
    {
        HOTween.To(this.transform, dur, "position", position);
    }

    /// <summary>
    /// When painting, the particles take the material itemColor[color] and 10 are emitted at once.
    /// The callback fires at 0.7 s and the object goes back to the pool at 1.9 s.
    /// </summary>
    public void PlayChangeBlock(bool isPaint, int color, Action callback)
    {
        blockChange.SetActive(true);
        if (isPaint)
        {
            blockChangeIce.GetComponent<Renderer>().material = itemColor[color];
            blockChangeIce.Emit(10);
        }

        Abandon(1.9f, 0.7f, callback);
    }

    public void PlayCrashPenguin(Action callback)
    {
        PlayCrashEssentialEffect();
        blockCrash.SetActive(true);
        // Penguins always use the ice material at index 3, whatever their color.
        blockCrashIce.GetComponent<Renderer>().material = iceBlock[3];
        Abandon(1f, 0.2f, callback);
    }

    public void PlayCrashItem(Action callback)
    {
        PlayCrashEssentialEffect();
        blockGlow.SetActive(true);
        // Shows the glow without its ice particles, and returns the object after only 0.3 s.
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
        // Hides the image and overlay that PlayFrozen turns on, replacing them with the ice-crash
        // effect.
        aniBlockImage.gameObject.SetActive(false);
        frozen.SetActive(false);
        iceCrash.SetActive(true);
        Abandon(1f, 0.2f, callback);
    }

    public void PlayCrashLayered(Action callback)
    {
        // This is the only crash that skips PlayCrashEssentialEffect, so it shows no light or
        // crystal.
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

    /// <summary>
    /// Light and crystal children shared by every crash method except PlayCrashLayered.
    /// </summary>
    public void PlayCrashEssentialEffect()
    {
        blockCrashLight.SetActive(true);
        blockCrashCrystal.SetActive(true);
    }

    /// <summary>
    /// Sets two separate timers: the callback runs after callbackDelayTime and the pool return
    /// after delayTime. Crashes use 0.2 s and 1 s, so the caller is told before the effect has
    /// finished.
    /// </summary>
    public void Abandon(float delayTime, float callbackDelayTime, Action callback = null)
    {
        if (callback != null)
        {
            TaskManager.DoSecondsAfter(() => callback(), callbackDelayTime);
        }

        TaskManager.DoSecondsAfter(() => BMPool.Abandon(this.gameObject), delayTime);
    }
}
