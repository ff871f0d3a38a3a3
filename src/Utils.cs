using UnityEngine;

public static class Utils {

    public static bool GetRandomBoolean() {
        return (Random.value > .5f);
    }

    /// <summary>
    /// For floats, max can be returned.
    /// </summary>
    public static float GetRandom(float min, float max) {
        return Random.Range(min, max);
    }

    /// <summary>
    /// For ints, max is exclusive: GetRandom(0, 3) returns 0, 1 or 2.
    /// </summary>
    public static int GetRandom(int min, int max) {
        return Random.Range(min, max);
    }

    /// <summary>
    /// An empty call throws, because Random.Range(0, 0) returns 0 and there is no element at that
    /// index.
    /// </summary>
    public static int PickOne(params int[] values) {
        return values[Random.Range(0, values.Length)];
    }

    /// <summary>
    /// Checks how many percentage represents the current value relative to a total value.
    /// 
    /// Example: (Percent(15, 20) -> 75) - 15 represents 75% of the value 20  
    /// </summary>
    /// <param name="current">Current value</param>
    /// <param name="total">Total value</param>
    /// <returns>Percentage of the current value in relation of the total value</returns>
    public static float Percent(float current, float total) {
        // A total of 0 gives Infinity or NaN, not an exception.
        return current / total * 100;
    }

    /// <summary>
    /// Sums a value with a percent of itself.
    /// 
    ///  Example: SumPercent(50, 25) -> 62.5 - 50 with 25% is 62,5
    /// </summary>
    /// <param name="current">Current Value</param>
    /// <param name="percent">Percentage to sum</param>
    /// <returns>Value summed with the percentage</returns>
    public static float SumPercent(float current, float percent) {
        return current + current * percent / 100;
    }

    /// <summary>
    /// Calculate a new position based on an angle and a distance.
    /// 
    /// The angle starts with 0°, when you are on the bottom (-90°) or top (90°) of a circle.
    /// </summary>
    /// <param name="currentPosition">Current position</param>
    /// <param name="angle">Angle beetween 0° and 360°</param>
    /// <param name="distance">Distance based on the current position</param>
    /// <returns>New position based on the current position, angle and distance.</returns>
    public static Vector3 CalculatePosition(Vector3 currentPosition, float angle, float distance) {
        // Both x and y use Cos, so the two offsets are always equal in size. For angle 60 and
        // distance 2, x = y = 1. A negative angle only flips the sign of x.
        float x = distance * Mathf.Cos(angle * Mathf.PI / 180f);
        float y = distance * Mathf.Cos(angle * Mathf.PI / 180f);

        Vector3 position = currentPosition;
        if (angle < 0) {
            x = -x;
        }
        position.x += x;
        position.y += y;
        return position;
    }

    /// <summary>
    /// Verify if the player touched the screen
    /// </summary>
    public static bool IsScreenTouched() {
        if (Input.touchCount > 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Get number converted to text. Can be K, M or G.
    /// E.g.: Value = 1.000.000 => Get 1 M, in English Localization
    /// </summary>
    /// <param name="number">Number to be converted</param>
    /// <param name="decimals">Number of decimals in the resulting text</param>
    /// <returns>Result Text</returns>
    public static string GetTextWithDecimal(float number, int decimals = 2) {
        // Values up to 999 keep their raw float text, so fractions and negatives pass through with
        // no suffix.
        if (number <= 999) {
            return number.ToString();
        }
        else if (number <= 999999) {
            // 1500 shows as "1.50 K" with 2 decimals. The digit grouping follows the current
            // culture.
            return string.Format("{0:N" + decimals + "} K", number / 1000f);
        }
        else if (number <= 1000000000) {
            // The upper bound is inclusive, so exactly 1,000,000,000 shows as "1,000.00 M".
            return string.Format("{0:N" + decimals + "} M", number / 1000000f);
        }

        // Rounding to 2 places happens before formatting, so extra decimals past 2 show as zeros.
        double newNumber = System.Math.Round(number / 1000000000f, 2);
        return string.Format("{0:N" + decimals + "} G", newNumber);
    }

}
