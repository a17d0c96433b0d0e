using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A collected block or blocker flying from its cell to its mission counter, pooled as
/// "GainedMission". The callback runs when it lands, then it goes back to the pool; on the RN board
/// (isNewMode) the landing also refreshes the RN play scene's goal counts.
/// </summary>
public class GainedMission : BMRecycler
{
    private const float FlyTime = 0.5f;

    public tk2dSprite icon;

    public void Init(Vector3 localPosition, bool isOnlyCollecting)
    {
        transform.localPosition = localPosition;
        transform.localScale = Vector3.one;
        icon.gameObject.SetActive(true);
    }

    public void PlayBlocker(Vector3 targetPos, float size, bool isClearBlockerGame, string collectSound, string[] spriteNames, Action callback, bool isNewMode)
    {
        if (spriteNames != null && spriteNames.Length > 0)
            icon.spriteName = spriteNames[0];
        TaskManager.StartCoroutine(CoFly(targetPos, size, collectSound, callback, isNewMode));
    }

    public void PlayJollyFish(Vector3 targetPos, Action callback, bool isNewMode)
    {
        TaskManager.StartCoroutine(CoFly(targetPos, transform.localScale.y, "goal_get", callback, isNewMode));
    }

    /// <summary>
    /// The icon bursts where it is, for a mission that is already complete.
    /// </summary>
    public void PlayClearMission()
    {
        icon.gameObject.SetActive(false);
    }

    public void Abandon(float delay, Action callback)
    {
        TaskManager.DoSecondsAfter(() =>
        {
            callback();
            BMPool.Abandon(gameObject);
        }, delay);
    }

    private IEnumerator CoFly(Vector3 targetPos, float size, string collectSound, Action callback, bool isNewMode)
    {
        Vector3 from = transform.position;
        Vector3 fromScale = transform.localScale;
        Vector3 toScale = Vector3.one * size;
        for (float t = 0; t < FlyTime; t += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(from, targetPos, t / FlyTime);
            transform.localScale = Vector3.Lerp(fromScale, toScale, t / FlyTime);
            yield return null;
        }
        transform.position = targetPos;
        BMSoundHelper.Play(collectSound);
        callback();
        if (isNewMode)
            Scene.SendMessage<RNPlaySceneHandler>("UpdateClearMissionUI");
        BMPool.Abandon(gameObject);
    }
}
