using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class QualityControl : MonoBehaviour
{
	[Serializable]
	public class QualityPreset
	{
		public string name;
		public bool lowQualityCanopies;
		public bool lowQualityShaders;
		public bool noShadows;
	}
	
	[SerializeField]
	private QualityPreset[] qualityPresets;
	
	private QualityPreset currentQuality;

	private const int perfCountLimit = 4;

	private const float fpsLowerLimit = 20f;
	private const float fpsUpperLimit = 40f;

	private const float perfCheckPeriod = 1f;

	private const float perfCheckSpinUp = 1f;

	private float spinUpTime;

	private float avgFps;

	private float nextPerfCheckTime;

	private int badPerfCount;

	private int goodPerfCount;

	private void Awake()
	{
		// Defaults to the last, highest preset on first launch; a stored index outside the array
		// is clamped into range.
		int level = PlayerPrefs.GetInt("qualitySetting", qualityPresets.Length - 1);
		if (level <= 0)
		{
			level = 0;
		}
		else if (level >= qualityPresets.Length )
		{
			level = qualityPresets.Length - 1;
		}
		ApplyPreset(qualityPresets[level]);
	}

	private void Update()
	{
		// Counters and spin-up reset whenever out of a match or in AR, so each match starts with a
		// fresh settling second.
		if (!MatchManager.InGame() || ArMatchManager.inArMode)
		{
			badPerfCount = goodPerfCount = 0;
			spinUpTime = perfCheckSpinUp;
			return;
		}

		if (spinUpTime > 0f)
		{ // dont do anything on the first second of a match to let stuff settle
			spinUpTime -= Time.deltaTime;
			return;
		}

		if (Time.time < nextPerfCheckTime)
		{ // dont do anything until the time is right
			return;
		}

		// A zero smoothDeltaTime would divide by zero, so that frame is skipped without
		// rescheduling the next check.
		if (Time.smoothDeltaTime > 0f)
		{
			// this dampens perf spikes
			avgFps = 1.0f / Time.smoothDeltaTime;
		}
		else
		{
			return;
		}

		// Between 20 and 40 fps both streaks reset; it takes 4 consecutive one-second checks on
		// one side to change quality.
		if (avgFps < fpsLowerLimit)
		{
			badPerfCount++;
			goodPerfCount = 0;
		}
		else if (avgFps > fpsUpperLimit)
		{
			goodPerfCount++;
			badPerfCount = 0;
		}
		else
		{
			badPerfCount = goodPerfCount = 0;
		}

		if (badPerfCount >= perfCountLimit)
		{
			LowerQuality();
			badPerfCount = goodPerfCount = 0;
		}
		else if (goodPerfCount >= perfCountLimit)
		{
			RaiseQuality();
			badPerfCount = goodPerfCount = 0;
		}

		// A lower or raise keeps its longer wait.
		nextPerfCheckTime = Mathf.Max(nextPerfCheckTime, Time.time + perfCheckPeriod);
	}

	private void LowerQuality()
	{
		for (int i = 0; i < qualityPresets.Length; i++)
		{
			// No break here: after stepping down, currentQuality is the preset at i-1, which the
			// loop has already passed, so it drops only one level.
			if (currentQuality == qualityPresets[i] && i > 0)
			{
				ApplyPreset(qualityPresets[i - 1]);
			}
		}
		nextPerfCheckTime = Time.time + 5f; // wait a few seconds before potentially raising quality back
	}

	private void RaiseQuality()
	{
		for (int i = 0; i < qualityPresets.Length; i++)
		{
			if (currentQuality == qualityPresets[i] && i < qualityPresets.Length - 1)
			{
				ApplyPreset(qualityPresets[i + 1]);
				break;
			}
		}
		nextPerfCheckTime = Time.time + 5f; // wait a few seconds before potentially lowering quality back
	}

	private void ApplyPreset(QualityPreset preset)
	{
		Util.LogFormat("APPLYING QUALITY PRESET '{0}'", preset.name);
		PerformanceCutoffObject.useLowQualityObjects = preset.lowQualityCanopies;
		QualitySettings.shadows = preset.noShadows ? ShadowQuality.Disable : ShadowQuality.HardOnly;
		Shader.globalMaximumLOD = preset.lowQualityShaders ? 125 : 200;
		currentQuality = preset;

		for (int i = 0; i < qualityPresets.Length; i++)
		{
			// The applied preset's index is stored, the highest one too, for the next launch.
			if (currentQuality == qualityPresets[i])
			{
				PlayerPrefs.SetInt("qualitySetting", i);
			}
		}
	}
}
