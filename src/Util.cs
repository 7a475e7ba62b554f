using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by the whole game: waits, weighted picks, logging and transform utilities.
/// </summary>
public static class Util
{
    /// <summary>
    /// A wait of seconds plus a random extra of up to jitter seconds, so loops started together
    /// drift apart.
    /// </summary>
    public static UnityEngine.WaitForSeconds WaitForSeconds(float seconds, float jitter = 0f)
    {
        if (jitter > 0f)
        {
            seconds += Random.Range(0f, jitter);
        }
        return new UnityEngine.WaitForSeconds(seconds);
    }

    /// <summary>
    /// Picks one choice with probability weight / sum of weights. Weights of zero or less are
    /// never picked; if all are, the first choice is returned.
    /// </summary>
    public static T WeightedChoice<T>(float[] weights, T[] choices)
    {
        int count = Mathf.Min(weights.Length, choices.Length);
        float total = 0f;
        for (int i = 0; i < count; i++)
        {
            if (weights[i] > 0f)
            {
                total += weights[i];
            }
        }
        if (total <= 0f)
        {
            return choices[0];
        }

        float pick = Random.Range(0f, total);
        int last = 0;
        for (int i = 0; i < count; i++)
        {
            if (weights[i] <= 0f)
            {
                continue;
            }
            last = i;
            if (pick < weights[i])
            {
                return choices[i];
            }
            pick -= weights[i];
        }
        // Range is inclusive, so a pick equal to the total lands on the last weighted choice.
        return choices[last];
    }

    /// <summary>
    /// In-place Fisher-Yates shuffle using Unity's Random, so a seeded state gives a fixed order.
    /// </summary>
    public static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogFormat(string format, params object[] args)
    {
        Debug.LogFormat(format, args);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        Debug.LogErrorFormat(format, args);
    }

    public static void SetLayerRecursively(GameObject obj, int layer)
    {
        if (obj == null)
        {
            return;
        }
        obj.layer = layer;
        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    /// <summary>
    /// In AR the arena is scaled down onto a table and the camera moves freely, so mesh bounds are
    /// made huge to keep the object from being frustum-culled. Outside AR nothing changes.
    /// </summary>
    public static void MaximizeBoundsForAR(GameObject obj)
    {
        if (obj == null || !ArMatchManager.inArMode)
        {
            return;
        }
        Bounds huge = new Bounds(Vector3.zero, Vector3.one * 10000f);
        foreach (MeshFilter mf in obj.GetComponentsInChildren<MeshFilter>(true))
        {
            if (mf.sharedMesh != null)
            {
                mf.sharedMesh.bounds = huge;
            }
        }
        foreach (SkinnedMeshRenderer smr in obj.GetComponentsInChildren<SkinnedMeshRenderer>(true))
        {
            smr.localBounds = huge;
        }
    }

    /// <summary>
    /// Angle in degrees from v1 to v2, positive when the turn is clockwise around normal.
    /// </summary>
    public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 normal)
    {
        return (float)(System.Math.Atan2(Vector3.Dot(normal, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * 180.0 / System.Math.PI);
    }

    /// <summary>
    /// "m:ss", or "h:mm:ss.fff" style with milliseconds when precise is set (hours only when
    /// there are any).
    /// </summary>
    public static string TimeToString(float seconds, bool precise)
    {
        int whole = Mathf.FloorToInt(seconds);
        int hours = whole / 3600;
        int minutes = (whole / 60) % 60;
        int secs = whole % 60;
        string text = hours > 0
            ? string.Format("{0}:{1:D2}:{2:D2}", hours, minutes, secs)
            : string.Format("{0}:{1:D2}", minutes, secs);
        if (precise)
        {
            int millis = Mathf.FloorToInt((seconds - whole) * 1000f);
            text = string.Format("{0}.{1:D3}", text, millis);
        }
        return text;
    }

    /// <summary>
    /// 1 → "1st", 2 → "2nd", 3 → "3rd", 11..13 → "11th".."13th", 22 → "22nd".
    /// </summary>
    public static string OrdinalSuffix(int n)
    {
        int lastTwo = Mathf.Abs(n) % 100;
        string suffix = "th";
        if (lastTwo < 11 || lastTwo > 13)
        {
            switch (lastTwo % 10)
            {
                case 1:
                    suffix = "st";
                    break;
                case 2:
                    suffix = "nd";
                    break;
                case 3:
                    suffix = "rd";
                    break;
            }
        }
        return n + suffix;
    }
}
