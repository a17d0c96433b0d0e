/*
 * Runs the visual effects for one board cell from a pooled object. Init hides the child effects
 * and places the object. A Play method then switches one effect on, sometimes swaps a particle
 * material, and calls Abandon. Abandon sets two timers, one for the optional callback and one that
 * returns the object to BMPool. PlayBlockRocket also tweens up to four cloud children outward from
 * cell p along its row, column or both, timed by p's distance to the board edges. Play methods
 * only switch effects on, so Init has to run before each reuse to clear what an earlier play left
 * active.
 */
using UnityEngine;
using Holoville.HOTween;

public class RNBlockCrash : BMRecycler
{
    /// <summary>
    /// Chooses which clouds PlayBlockRocket moves: CROSS moves all four, ROW moves only right and
    /// left, and COL (the final else branch) moves only up and down.
    /// </summary>
    public enum SHOOTINGSTAR_TYPE
    {
        CROSS,
        ROW,
        COL
    }

    /// <summary>
    /// iceBlock is indexed by the color argument in PlayCrashDefault and PlayCrashHammer, and index
    /// 3 is used for the penguin. gingerManMat needs at least four entries and popcornMat at least
    /// two, for the random picks below.
    /// </summary>
    public Material[] iceBlock;
    public Material[] itemColor;
    public Material[] gingerManMat;
    public Material[] popcornMat;

    public GameObject    blockCrash;
    public GameObject    blockGlow;
    public GameObject    blockChange;
    public GameObject    cloud;
    public GameObject    shootingStar;
    public GameObject    blockRocket;
    public GameObject    blockBigRocket;
    public GameObject    jollyFishIce;
    public GameObject    blockCrashLight;
    public GameObject    blockCrashCrystal;
    public GameObject    bombExplosion;
    public GameObject    moonMergeParticle;
    public GameObject    frozen;
    public GameObject    auroraBombCrash;
    public GameObject    iceCrash;

    public ParticleSystem blockCrashIce;
    public ParticleSystem blockGlowIce;
    public ParticleSystem blockChangeIce;
    public ParticleSystem circle;
    public ParticleSystem spreadStar;
    public tk2dSpriteAnimator aniBlockImage;

    /// <summary>
    /// Hides every child effect except circle, spreadStar and blockGlowIce. PlayCircleParticle,
    /// PlayCrashItem and PlayCrashHammer set the active state of those three themselves.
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

    public void PlayCloud(System.Action callback)
    {
        cloud.SetActive(true);

        Abandon(0.5f, 0.5f, callback);
    }

    public void PlayBlockRocket(bool isBig, SHOOTINGSTAR_TYPE type, float dur, Point p, System.Action callback)
    {
        float cellsize = RNAccessOption.CELL_SCALE;

        GameObject rocket;
        if (isBig)
            rocket = blockBigRocket;
        else
            rocket = blockRocket;

        rocket.SetActive(true);

        Transform _cloudR = rocket.transform.Find("CloudR");
        Transform _cloudL = rocket.transform.Find("CloudL");
        Transform _cloudU = rocket.transform.Find("CloudU");
        Transform _cloudD = rocket.transform.Find("CloudD");

        // Counts cells from p to each edge for coordinates 0..9. For p.x = 2 this gives r = 7 and
        // l = 2.
        int r = 9 - p.x;
        int l = p.x;
        int u = 9 - p.y;
        int d = p.y;

        // Each target lies 7 cells beyond the edge, so the cloud leaves the board entirely. For r
        // = 7 the target is x = 14 * cellsize.
        Vector3 targetR = new Vector3((r + 7) * cellsize, 0.0f, -1.0f);
        Vector3 targetL = new Vector3(-(l + 7) * cellsize, 0.0f, -1.0f);
        Vector3 targetU = new Vector3(0.0f, (u + 7) * cellsize, -1.0f);
        Vector3 targetD = new Vector3(0.0f, -(d + 7) * cellsize, -1.0f);

        // Tween time grows with the travel distance, so every cloud moves at the same speed of one
        // cell per dur. For r = 7: timeR = 14 * dur.
        float timeR = (r + 7) * dur;
        float timeL = (l + 7) * dur;
        float timeU = (u + 7) * dur;
        float timeD = (d + 7) * dur;
        // Placeholder only; every branch below overwrites it.
        float duration = 1f;

        // Pooled objects keep their last positions and may still be tweened by an earlier play, so
        // those tweens are stopped and every cloud restarts from the centre before tweening.
        HOTween.Kill(_cloudR);
        HOTween.Kill(_cloudL);
        HOTween.Kill(_cloudU);
        HOTween.Kill(_cloudD);
        _cloudR.transform.localPosition = Vector3.zero;
        _cloudL.transform.localPosition = Vector3.zero;
        _cloudU.transform.localPosition = Vector3.zero;
        _cloudD.transform.localPosition = Vector3.zero;

        Sequence s = new Sequence();

        if (type == SHOOTINGSTAR_TYPE.CROSS)
        {
            int[] edges = { r, l, u, d };
            // Uses the edge distances without the +7, so the object is abandoned when the farthest
            // cloud reaches the board edge, before its tween ends. For p = (2,4) the distances are
            // 7, 2, 5 and 4, so duration is 7 * dur while timeR is 14 * dur.
            duration = Mathf.Max(edges) * dur;

            _cloudR.gameObject.SetActive(true);
            _cloudL.gameObject.SetActive(true);
            _cloudU.gameObject.SetActive(true);
            _cloudD.gameObject.SetActive(true);

            s.Insert(0.0f, HOTween.To(_cloudR, timeR, new TweenParms().Prop("localPosition", targetR)));
            s.Insert(0.0f, HOTween.To(_cloudL, timeL, new TweenParms().Prop("localPosition", targetL)));
            s.Insert(0.0f, HOTween.To(_cloudU, timeU, new TweenParms().Prop("localPosition", targetU)));
            s.Insert(0.0f, HOTween.To(_cloudD, timeD, new TweenParms().Prop("localPosition", targetD)));
        }
        else if (type == SHOOTINGSTAR_TYPE.ROW)
        {
            // Only the horizontal distances count here, because only the right and left clouds
            // move.
            duration = Mathf.Max(r * dur, l * dur);

            _cloudR.gameObject.SetActive(true);
            _cloudL.gameObject.SetActive(true);
            _cloudU.gameObject.SetActive(false);
            _cloudD.gameObject.SetActive(false);

            s.Insert(0.0f, HOTween.To(_cloudR, timeR, new TweenParms().Prop("localPosition", targetR)));
            s.Insert(0.0f, HOTween.To(_cloudL, timeL, new TweenParms().Prop("localPosition", targetL)));
        }
        else
        {
            duration = Mathf.Max(u * dur, d * dur);

            _cloudR.gameObject.SetActive(false);
            _cloudL.gameObject.SetActive(false);
            _cloudU.gameObject.SetActive(true);
            _cloudD.gameObject.SetActive(true);

            s.Insert(0.0f, HOTween.To(_cloudU, timeU, new TweenParms().Prop("localPosition", targetU)));
            s.Insert(0.0f, HOTween.To(_cloudD, timeD, new TweenParms().Prop("localPosition", targetD)));
        }

        s.Play();

        // The callback and the pool return share one delay, so the callback runs as the object is
        // recycled.
        Abandon(duration, duration, callback);
    }

    public void PlayShootingStar(System.Action callback)
    {
        shootingStar.SetActive(true);

        Abandon(0.5f, 0.5f, callback);
    }

    public void PlayBombExplosion()
    {
        bombExplosion.SetActive(true);

        // No callback is passed, so only the pool return is scheduled, after 1.6 seconds.
        Abandon(1.6f, 0.0f);
    }

    public void PlayAuroraBombCrash()
    {
        auroraBombCrash.SetActive(true);

        Abandon(1.5f, 0.0f);
    }

    /// <summary>
    /// Only shows blockChange and never calls Abandon, so the caller must return this object to the
    /// pool.
    /// </summary>
    public void PlayBlockChange()
    {
        blockChange.SetActive(true);
    }

    public void PlayFrozen()
    {
        // Shows the "ice" clip and the frozen overlay. PlayCrashFrozenstar hides both again when
        // the frozen block breaks.
        aniBlockImage.Play("ice");
        aniBlockImage.gameObject.SetActive(true);

        frozen.SetActive(true);

        Abandon(1f, 0.0f);
    }

    public void PlayJollyFish()
    {
        jollyFishIce.SetActive(true);

        Abandon(0.5f, 0.0f);
    }

    public void PlayMoonMergeParticle(float dur)
    {
        moonMergeParticle.SetActive(true);

        Abandon(dur, 0.0f);
    }

    public void PlayMove(Vector3 position, float dur)
    {
        // Tweens the world position, not localPosition, and schedules no pool return, so another
        // Play call must abandon the object.
        HOTween.To(transform, dur, "position", position);
    }

    public void PlayChangeBlock(bool isPaint, int color, System.Action callback)
    {
        blockChange.SetActive(true);

        // The material swap and the burst of 10 particles happen only when painting. Otherwise
        // blockChangeIce keeps whatever material it last had.
        if (isPaint)
        {
            blockChangeIce.GetComponent<Renderer>().material = itemColor[color];
            blockChangeIce.Emit(10);
        }

        Abandon(1.9f, 0.7f, callback);
    }

    public void PlayCircleParticle()
    {
        circle.gameObject.SetActive(true);
        spreadStar.gameObject.SetActive(true);

        // Stopping first makes Play restart both systems from the beginning on a reused object,
        // instead of continuing an old emission.
        circle.Stop();
        spreadStar.Stop();

        circle.Play();
        spreadStar.Play();

        // The callback hides both systems at 1 second, the same time as the pool return, because
        // Init leaves them untouched.
        Abandon(1f, 1f, () =>
            {
                circle.gameObject.SetActive(false);
                spreadStar.gameObject.SetActive(false);
            });
    }

    public void PlayCrashPenguin(System.Action callback)
    {
        PlayCrashEssentialEffect();

        blockCrash.SetActive(true);
        // The penguin always uses iceBlock[3], regardless of color.
        blockCrashIce.GetComponent<Renderer>().material = iceBlock[3];

        Abandon(1f, 0.2f, callback);
    }

    public void PlayCrashItem(System.Action callback)
    {
        PlayCrashEssentialEffect();

        blockGlow.SetActive(true);
        // Hidden explicitly because Init does not reset it, and an earlier PlayCrashHammer on this
        // object leaves it active.
        blockGlowIce.gameObject.SetActive(false);

        Abandon(0.3f, 0.2f, callback);
    }

    public void PlayCrashDefault(int color, System.Action callback)
    {
        PlayCrashEssentialEffect();

        blockCrash.SetActive(true);
        blockCrashIce.GetComponent<Renderer>().material = iceBlock[color];

        Abandon(1f, 0.2f, callback);
    }

    public void PlayCrashAuroraBomb(System.Action callback)
    {
        PlayCrashEssentialEffect();

        auroraBombCrash.SetActive(true);

        Abandon(1f, 0.2f, callback);
    }

    public void PlayCrashFrozenstar(System.Action callback)
    {
        PlayCrashEssentialEffect();

        aniBlockImage.gameObject.SetActive(false);
        frozen.SetActive(false);

        iceCrash.SetActive(true);

        Abandon(1f, 0.2f, callback);
    }

    public void PlayCrashGingerMan(int life, System.Action callback = null)
    {
        PlayCrashEssentialEffect();

        blockCrash.SetActive(true);

        // Random.Range with ints excludes the upper bound. When life is 0 the pick is index 0 or
        // 1; any other life gives 2 or 3.
        if (life == 0)
            blockCrashIce.GetComponent<Renderer>().material = gingerManMat[Random.Range(0, 2)];
        else
            blockCrashIce.GetComponent<Renderer>().material = gingerManMat[Random.Range(2, 4)];

        Abandon(1f, 0.2f, callback);
    }

    public void PlayPopcorn()
    {
        PlayCrashEssentialEffect();

        blockCrash.SetActive(true);
        // Picks index 0 or 1 and passes no callback.
        blockCrashIce.GetComponent<Renderer>().material = popcornMat[Random.Range(0, 2)];

        Abandon(1f, 0.2f);
    }

    public void PlayCrashLayered(System.Action callback)
    {
        // Skips PlayCrashEssentialEffect and keeps the material blockCrashIce already has.
        blockCrash.SetActive(true);

        Abandon(1f, 0.2f, callback);
    }

    public void PlayCrashHammer(int color, System.Action callback)
    {
        PlayCrashEssentialEffect();

        blockGlow.SetActive(true);
        blockGlowIce.gameObject.SetActive(true);
        // Tints the glow with the block's color. It runs longer than the other crashes: the
        // callback fires at 0.7 seconds and the pool return at 1.9.
        blockGlowIce.GetComponent<Renderer>().material = iceBlock[color];

        Abandon(1.9f, 0.7f, callback);
    }

    public void PlayCrashEssentialEffect()
    {
        // Adds the light and crystal layers that most crash methods share.
        blockCrashLight.SetActive(true);
        blockCrashCrystal.SetActive(true);
    }

    /// <summary>
    /// The two timers run independently: a null callback schedules only the pool return, and the
    /// call order depends only on the two delays. Every caller here passes a callbackDelayTime no
    /// greater than delayTime, so the callback never fires after recycling.
    /// </summary>
    public void Abandon(float delayTime, float callbackDelayTime, System.Action callback = null)
    {
        if (callback != null)
        {
            TaskManager.DoSecondsAfter(() => { callback(); }, callbackDelayTime);
        }

        TaskManager.DoSecondsAfter(() => { BMPool.Abandon(this.gameObject); }, delayTime);
    }
}
