using UnityEngine;

/// <summary>
/// Five bars shrink one after another over showTime seconds, then all renderers hide.
/// </summary>
public class PickupIndicator : MonoBehaviour
{
    [SerializeField]
    private ProgressBarInfo[] progressBars;

    private float timeShown;
    private float showTime = 1.0f;

    /// <summary>
    /// Default scales must be saved before any Scale call, since Scale multiplies from them.
    /// </summary>
    void Start()
    {
        foreach (var pb in progressBars)
        {
            pb.SetDefaultLocalScale();
        }
        Hide();
    }

    void Update()
    {
        if (timeShown < showTime)
        {
            float t = timeShown / showTime;

            // Bars 0 and 4 each take an eighth of the time, and bars 1 to 3 a quarter each. With
            // showTime 2, bar 1 empties between 0.25 and 0.75 seconds. Each bar also empties the one
            // before, which a frame may have stepped past before it reached zero.
            if (t <= 1.0f / 8.0f)
            {
                progressBars[0].Scale(1.0f - (t / 0.125f));
            }
            else if (t <= 3.0f / 8.0f)
            {
                progressBars[0].Scale(0f);
                progressBars[1].Scale(1.0f - (t - 0.125f) / 0.25f);
            }
            else if (t <= 5.0f / 8.0f)
            {
                progressBars[1].Scale(0f);
                progressBars[2].Scale(1.0f - (t - 0.375f) / 0.25f);
            }
            else if (t <= 7.0f / 8.0f)
            {
                progressBars[2].Scale(0f);
                progressBars[3].Scale(1.0f - (t - 0.625f) / 0.25f);
            }
            else if (t <= 1.0f)
            {
                progressBars[3].Scale(0f);
                progressBars[4].Scale(1.0f - (t - 0.875f) / 0.125f);
            }

            timeShown += Time.deltaTime;
            if (timeShown >= showTime)
            {
                Hide();
            }
        }
    }

    /// <summary>
    /// duration is in seconds. With a duration of zero or less the indicator stays shown, because
    /// Update never reaches Hide.
    /// </summary>
    public void Show(float duration)
    {
        timeShown = 0.0f;
        showTime = duration;
        foreach (var r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = true;
        }
        foreach (var pb in progressBars)
        {
            pb.Scale(1.0f);
        }
    }

    public void Hide()
    {
        foreach (var r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
        }
    }

    [System.Serializable]
    class ProgressBarInfo
    {
        public GameObject gameObject;

        Vector3 defaultLocalScale;

        public void SetDefaultLocalScale()
        {
            defaultLocalScale = gameObject.transform.localScale;
        }

        /// <summary>
        /// Only x shrinks: a t of 0.5 halves the width from the saved default.
        /// </summary>
        public void Scale(float t)
        {
            var scale = defaultLocalScale;
            gameObject.transform.localScale = new Vector3(scale.x * t, scale.y, scale.z);
        }
    }
}
