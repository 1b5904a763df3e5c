using UnityEngine;

public static class MathUtils
{
    /// <summary>
    /// The Z angle (degrees) that lays a platform's local Y axis from `from` to `to`.
    /// </summary>
    public static float CalculateAngle(Vector3 from, Vector3 to)
    {
        return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg - 90;
    }
}
