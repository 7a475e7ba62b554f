/*
 * Fills each configured MissionSlot from the manager's mission for its slot whenever the panel is
 * enabled, then refreshes every slot's timer at most every quarter second.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionsUI : MonoBehaviour {
    [SerializeField]
    private MissionSlot[] missions;
    private float nextTimerUpdate;

    private void OnEnable(){
        for (int i = 0; i < missions.Length; i++){
            missions[i].Populate(MissionsManager.Instance().GetActiveMission(missions[i].slot));
        }
    }

    private void Update(){
        if(Time.time > nextTimerUpdate){
            for (int i = 0; i < missions.Length; i++){
                missions[i].UpdateTimer();
            }

            nextTimerUpdate = Time.time + 0.25f;
        }
    }
}
