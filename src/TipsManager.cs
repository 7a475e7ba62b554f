/*
 * Shows the localized gameplay tips one at a time. Awake builds the tip list, and OnEnable starts
 * a Job running CycleTips; OnDisable kills it. Each tip shows for up to 9 seconds, then fades out,
 * followed by a 1 second gap. Cycle cuts the current tip's wait short.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TipsManager : MonoBehaviour {
	[SerializeField]
	private Animator animator;
	[SerializeField]
	private Text tipsText;
	
	private string[] tips;
	private Job cycleJob;
	private bool cycle;
	
	void Awake(){
		tips = new string[] {
			Localizer.String("gr_113"),
			Localizer.String("gr_114"),
			Localizer.String("gr_115"),
			Localizer.String("gr_116"),
			Localizer.String("gr_117"),
			Localizer.String("gr_118"),
			Localizer.String("gr_119"),
			Localizer.String("gr_120"),
			Localizer.String("gr_121"),
			Localizer.String("gr_122"),
			Localizer.String("gr_123"),
			Localizer.String("gr_124"),
			Localizer.String("gr_125"),
			Localizer.String("gr_126"),
			Localizer.String("gr_127"),
			Localizer.String("gr_128"),
			Localizer.String("gr_129"),
			Localizer.String("gr_130")
		};

	}	
	void OnEnable() {
		if(cycleJob != null)
			cycleJob.Kill();
		// The list is a copy, so the shuffle never reorders the tips field and each enable
		// reshuffles from the same order.
		cycleJob = new Job(CycleTips(new List<string>(tips)), true);
	}
	
	void OnDisable() {
		if(cycleJob != null)
			cycleJob.Kill();
		cycleJob = null;
	}
	
	IEnumerator CycleTips(List<string> tips) {
		if(tips == null || tips.Count == 0)
			yield break;
		
		// This shuffle swaps slot i with a random slot from i to the end. The int Random.Range
		// excludes its upper bound.
		for(var i = 0; i < tips.Count; ++i) {
			string tmp = tips[i];
			int rand = UnityEngine.Random.Range(i,tips.Count);
			tips[i] = tips[rand];
			tips[rand] = tmp;
		}

		// Runs through the shuffled list ten times and then ends. With 18 tips, that is 180
		// showings.
		for(var i = 0; i < tips.Count * 10; ++i) {
			ShowTip(tips[i % tips.Count]);
			
			var waitTime = Time.time + 9f;
			while(Time.time < waitTime && !cycle) 
				yield return null;
			// Resetting the flag gives the next tip its full wait.
			cycle = false;
			
			HideTip();
			
			yield return new WaitForSeconds(1f);
		}
	}

	void ShowTip(string tip) {
		// Random.Range(0,2) yields 0 or 1, which picks one of two prefixes.
		tipsText.text = string.Format("{0}: {1}",(UnityEngine.Random.Range(0,2)==0 ? Localizer.String("gr_112",true) : Localizer.String("gr_193", true)),tip);
		animator.SetTrigger("Reset");
	}
	
	void HideTip() {
		animator.SetTrigger("Fade");
	}
	
	public void Cycle() {
		cycle = true;
	}
}
