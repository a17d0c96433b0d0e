using UnityEngine;

/// <summary>
/// A bolt from one point to another, pooled as "Lightning". It returns to the pool when it fades.
/// </summary>
public class Lightning : BMRecycler
{
    public Vector3 from;
    public Vector3 to;

    public void EmitLightning(Vector3 from, Vector3 to, float duration)
    {
        this.from = from;
        this.to = to;
        transform.position = from;
        TaskManager.DoSecondsAfter(() => BMPool.Abandon(gameObject), duration);
    }
}
