/*
 * Small math and formatting helpers for vectors, quaternions, line renderers and colors, each
 * computed only from its arguments apart from the Time.deltaTime read and the Image color write.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extension class containing custom extension methods
/// </summary>
public static class Extensions
{

    public static bool isNaN(this Vector3 v)
    {

        float[] fV3 = { v.x, v.y, v.z };
        for (int i = 0; i < 3; i++)
        {
            if (float.IsNaN(fV3[i]))
            {
                return true;
            }
        }

        return false;
    }

    public static Vector3 GetAvgVector(Vector3[] positions)
    {
        // An empty array returns the origin rather than dividing by zero; otherwise each axis is
        // averaged, so (0,0,0) and (2,4,6) give (1,2,3).
        if (positions.Length == 0)
            return Vector3.zero;
        float x = 0f;
        float y = 0f;
        float z = 0f;

        foreach (Vector3 pos in positions)
        {
            x += pos.x;
            y += pos.y;
            z += pos.z;
        }

        return new Vector3(x / positions.Length, y / positions.Length, z / positions.Length);
    }


    public static Vector3 GetQuaternionDiffAsVector(
        Quaternion rotation,
        Quaternion previousRotation)
    {
        // This is the change from previousRotation to rotation; the result is an angular velocity
        // in radians per second about that change's axis.
        Quaternion deltaRotation =
            rotation * Quaternion.Inverse(previousRotation);

        float rotMagnitude;
        // q and -q describe the same rotation, so a negative w is handled with -w and a negated
        // magnitude, which picks the shorter way round.
        if (deltaRotation.w < 0)
        {
            var angle = Mathf.Acos(-deltaRotation.w);
            rotMagnitude =
                (float)(-2.0 * angle / (Mathf.Sin(angle) * Time.deltaTime));
        }
        else
        {
            float angle = Mathf.Acos(deltaRotation.w);
            // acos(w) is half the turn angle and xyz divided by its sine is the axis, so
            // 2*angle/sin(angle)/deltaTime scales xyz into radians per second. Example: 90 degrees
            // about z in 0.5 s gives w = z = 0.707, angle π/4, magnitude 4.44 and a z result of π.
            // Identical rotations give angle 0 and 0/0, so the components are NaN, which isNaN
            // detects.
            rotMagnitude =
                (float)(2.0 * angle / (Mathf.Sin(angle) * Time.deltaTime));
        }

        return new Vector3(
            deltaRotation.x * rotMagnitude,
            deltaRotation.y * rotMagnitude,
            deltaRotation.z * rotMagnitude);
    }


    public static float GetLength(this LineRenderer lineRenderer)
    {
        float distance = 0.0f;
        // Sums the lengths of the segments between consecutive points; fewer than two points give
        // 0.
        for (int i = 1; i < lineRenderer.positionCount; i++)
        {
            distance += (lineRenderer.GetPosition(i - 1) - lineRenderer.GetPosition(i)).magnitude;
        }
        return distance;
    }

    public static Color clamp(this Color c, Color minColor, Color maxColor)
    {
        // Clamping happens only when all three channels are below the minimum or all three are
        // above the maximum, so (0.1, 0.5, 0.1) against a minimum of 0.2 per channel is returned
        // unchanged. A clamped result has alpha 1.
        if (c.r < minColor.r && c.g < minColor.g && c.b < minColor.b || c.r > maxColor.r && c.g > maxColor.g && c.b > maxColor.b)
        {
            float r = System.Math.Clamp(c.r, minColor.r, maxColor.r);
            float g = System.Math.Clamp(c.g, minColor.g, maxColor.g);
            float b = System.Math.Clamp(c.b, minColor.b, maxColor.b);
            return new Color(r, g, b);
        }
        return c;
    }

    public static Color setAlpha(this Color c, float alpha)
    {
        return new Color(c.r, c.g, c.b, alpha);
    }

    public static void setAlpha(this Image image, float alpha)
    {
        // Image.color is a struct property, so a whole new Color is assigned rather than the alpha
        // being changed in place.
        Color c = new Color(image.color.r, image.color.g, image.color.b, alpha);
        image.color = c;
    }
    public static string parseForNet(this Color c)
    {
        StringBuilder str = new StringBuilder();
        // Written with a dot whatever the device locale, so the comma only separates the channels.
        str.AppendFormat(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", c.r, c.g, c.b, c.a);
        return str.ToString();
    }

    // Map a value from one refentail to another
    public static float Map(this float x, float fromMin, float fromMax, float toMin, float toMax)
    {
        // A linear remap that also extrapolates outside the source range: 5 mapped from 0..10 to
        // 0..100 gives 50, and 15 gives 150. Equal fromMin and fromMax divide by zero.
        return (x - fromMin) * (toMax - toMin) / (fromMax - fromMin) + toMin;
    }

}
