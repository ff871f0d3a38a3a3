using UnityEngine;
/// Packer packs up to four values between 0.0 and 1.0 into a single float value.
/// ToFloat(float,float,float,float) or ToFloat(Vector4) use 6 bits per value,
/// ToFloat(float,float,float) uses 8 bits per value,
/// ToFloat(float,float) uses 12 bits per value.
public static class Packer
{
    /// <summary>
    /// Packs four values at 6 bits each (0..63) into 24 bits, so the result is a whole number that
    /// a float's 24-bit significand stores exactly. For example, (1, 0.5, 0, 0) gives 63 + (31
    /// &lt;&lt; 6) = 2047.
    /// </summary>
    public static float ToFloat(float x, float y, float z, float w)
    {
        // check preconditions: lower range 0 is respected
        x = x < 0f ? 0f : x;
        y = y < 0f ? 0f : y;
        z = z < 0f ? 0f : z;
        w = w < 0f ? 0f : w;
        // high range 1 needs to be respected as well
        x = 1f < x ? 1f : x;
        y = 1f < y ? 1f : y;
        z = 1f < z ? 1f : z;
        w = 1f < w ? 1f : w;
        // FloorToInt truncates, so only an input of exactly 1 reaches the top step 63. Field order
        // from the low bits up is x, y, z, w.
        return
            (Mathf.FloorToInt(w * 63f) << 18) +
            (Mathf.FloorToInt(z * 63f) << 12) +
            (Mathf.FloorToInt(y * 63f) << 6) +
            (Mathf.FloorToInt(x * 63f));
    }
    /// <summary>
    /// Clamps each component here, then the overload below clamps again, with the same result.
    /// </summary>
    public static float ToFloat(Vector4 factor)
    {
        return ToFloat(Mathf.Clamp01(factor.x), Mathf.Clamp01(factor.y), Mathf.Clamp01(factor.z), Mathf.Clamp01(factor.w));
    }
    /// <summary>
    /// Three values at 8 bits each (0..255) also fill 24 bits. For example, (1, 0, 1) gives 255 +
    /// (255 &lt;&lt; 16) = 16711935.
    /// </summary>
    public static float ToFloat(float x, float y, float z)
    {
        // check preconditions
        x = x < 0f ? 0f : x;
        y = y < 0f ? 0f : y;
        z = z < 0f ? 0f : z;
        // high range 1 needs to be respected as well
        x = 1f < x ? 1f : x;
        y = 1f < y ? 1f : y;
        z = 1f < z ? 1f : z;
        return
            (Mathf.FloorToInt(z * 255f) << 16) +
            (Mathf.FloorToInt(y * 255f) << 8) +
            (Mathf.FloorToInt(x * 255f));
    }
    /// <summary>
    /// Two values at 12 bits each (0..4095) fill 24 bits. For example, (0, 1) gives 4095 &lt;&lt;
    /// 12 = 16773120.
    /// </summary>
    public static float ToFloat(float x, float y)
    {
        // check preconditions
        x = x < 0f ? 0f : x;
        y = y < 0f ? 0f : y;
        // high range 1 needs to be respected as well
        x = 1f < x ? 1f : x;
        y = 1f < y ? 1f : y;
        return
            (Mathf.FloorToInt(y * 4095f) << 12) +
            (Mathf.FloorToInt(x * 4095f));
    }
}
