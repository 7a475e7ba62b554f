/*
 * Keeps three timed missions for the player, saves them in PlayerPrefs, and turns gameplay events
 * into mission progress. On Start it seeds each slot's end-time key, then reloads each slot's
 * saved JSON or rolls a fresh mission, then saves. Gameplay code reports equips, hits and kills
 * through the per-run tracking collections into ProgressMissions. SetupRun clears match progress
 * and tracking at the start of each run. Mission objects reach back through the static Instance to
 * save and to get end times, so a manager must have run Awake first. Local notifications are
 * rescheduled around the soonest mission deadline.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// One row of the mission table: the goal, whether it may only be tracked across matches, inclusive
/// target ranges for cross-match and single-match scope, and a selection weight used by
/// RandomMission.
/// </summary>
public struct MissionConstraint{
    public MissionGoal goal;
    public bool globalScopeOnly;
    public int minGlobalGoal;
    public int maxGlobalGoal;
    public int minRunGoal;
    public int maxRunGoal;
    public int weight;

    public MissionConstraint(MissionGoal goal, bool globalScopeOnly, int minGlobalGoal, int maxGlobalGoal, int minRunGoal, int maxRunGoal, int weight){
        this.goal = goal;
        this.globalScopeOnly = globalScopeOnly;
        this.minGlobalGoal = minGlobalGoal;
        this.maxGlobalGoal = maxGlobalGoal;
        this.minRunGoal = minRunGoal;
        this.maxRunGoal = maxRunGoal;
        this.weight = weight;
    }
}

/// <summary>
/// Singleton kept across scene loads by DontDestroyOnLoad; the last instance to run Awake is the
/// one Instance returns.
/// </summary>
public class MissionsManager : MonoBehaviour {
    private const int version = 0;

    private static int testGoal;

    [SerializeField]
    private GameObject notificationPrompt;

    /// <summary>
    /// Candidate goals for random missions; every weight is 1, so each eligible row is equally
    /// likely. Rows with globalScopeOnly never use their run range. PLAY_TUTORIAL has no row and
    /// comes only from the fixed first mission of slot 0.
    /// </summary>
    private MissionConstraint[] missionConstraints = new MissionConstraint[] {
        new MissionConstraint(MissionGoal.KILLS,            false,       5,   15,      2,   4,   1),
        new MissionConstraint(MissionGoal.PISTOL_KILLS,     false,       2,   5,       1,   1,   1),
        new MissionConstraint(MissionGoal.SMG_KILLS,        false,       3,   10,      1,   3,   1),
        new MissionConstraint(MissionGoal.SHOTGUN_KILLS,    false,       3,   10,      1,   3,   1),
        new MissionConstraint(MissionGoal.RIFLE_KILLS,      false,       3,   10,      1,   3,   1),
        new MissionConstraint(MissionGoal.GRENADE_KILLS,    true,        1,   3,       0,   0,   1),
        new MissionConstraint(MissionGoal.HEALS,            false,       2,   6,       1,   2,   1),
        new MissionConstraint(MissionGoal.WIN_ONLINE,       true,        1,   3,       0,   0,   1),
        new MissionConstraint(MissionGoal.WIN_EASY,         true,        1,   5,       0,   0,   1),
        new MissionConstraint(MissionGoal.WIN_MEDIUM,       true,        1,   4,       0,   0,   1),
        new MissionConstraint(MissionGoal.WIN_HARD,         true,        1,   4,       0,   0,   1),
        new MissionConstraint(MissionGoal.WIN_PRO,          true,        1,   3,       0,   0,   1),
        new MissionConstraint(MissionGoal.GEAR_SCORE,       true,        50,  65,      0,   0,   1),
        new MissionConstraint(MissionGoal.XP,               true,        200, 400,     0,   0,   1),
        new MissionConstraint(MissionGoal.EQUIP_RARE,       false,       5,   15,      1,   2,   1),
        new MissionConstraint(MissionGoal.EQUIP_SMG,        false,       3,   9,       1,   2,   1),
        new MissionConstraint(MissionGoal.EQUIP_SHOTGUN,    false,       3,   9,       1,   2,   1),
        new MissionConstraint(MissionGoal.EQUIP_RIFLE,      false,       3,   9,       1,   2,   1),
        new MissionConstraint(MissionGoal.COINS,            true,        100, 500,     4,   10,  1),
        new MissionConstraint(MissionGoal.EQUIP_HEAD,       true,        3,   6,       1,   2,   1),
        new MissionConstraint(MissionGoal.EQUIP_FACE,       true,        3,   6,       1,   2,   1),
        new MissionConstraint(MissionGoal.EQUIP_CHEST,      true,        3,   6,       1,   2,   1),
        new MissionConstraint(MissionGoal.EQUIP_LEGS,       true,        3,   6,       1,   2,   1),
        new MissionConstraint(MissionGoal.EQUIP_FEET,       true,        3,   6,       1,   2,   1),
        new MissionConstraint(MissionGoal.EQUIP_BACKPACK,   true,        3,   6,       1,   2,   1),
        new MissionConstraint(MissionGoal.EQUIP_HEALTH,     false,       3,   6,       1,   2,   1),
        new MissionConstraint(MissionGoal.EQUIP_GRENADE,    false,       3,   6,       1,   2,   1),
        new MissionConstraint(MissionGoal.OPEN_LOOT,        true,        2,   4,       0,   0,   1),
    };

    /// <summary>
    /// Slots 0 to 2; Start's loop over the lastMissionEndTime keys is hard-coded to 3, so it must
    /// stay in step with this size.
    /// </summary>
    private Mission[] activeMissions = new Mission[3];

    private static MissionsManager missionsManager;
    /// <summary>
    /// Count of missions that reached their target, raised in ProgressMissions and written by
    /// SaveMissions.
    /// </summary>
    private int numCompletedMissions;

    public static bool earnedFreePrize = false;

    /// <summary>
    /// Item ids already counted this run, so equipping the same item again adds no progress;
    /// cleared by ResetTracking.
    /// </summary>
    private List<int> equippedIds = new List<int>();
    /// <summary>
    /// Goal type of the last hit on each target, keyed by "UserId:aiPhotonViewId"; read when that
    /// target is killed and cleared by ResetTracking.
    /// </summary>
    private Dictionary<string, MissionGoal> hitPlayers = new Dictionary<string, MissionGoal>();


    private void Awake() {
        // Registered in Awake so that other objects' Start methods and the Mission callbacks can
        // reach it through Instance.
        missionsManager = this;    
    }

    // Use this for initialization
    private void Start () {
        System.DateTime now = UnbiasedTime.Instance.Now();
        // On first launch, seeds each slot's previous end time so that NextEndTime's +23h puts the
        // slots 6, 12 and 18 hours out: slot 0 gets now-17h, slot 1 now-11h, slot 2 now-5h.
        for(int i = 0; i < 3; i++){
            string key = string.Format("lastMissionEndTime{0}", i);
            if(!PlayerPrefs.HasKey(key)){
                PlayerPrefs.SetString(key, now.AddHours(-6 * (2 - i) - 5).ToFileTime().ToString());
            }
        }

        DontDestroyOnLoad(this.gameObject);
        if (PlayerPrefs.HasKey("numCompletedMissions")){
            numCompletedMissions = PlayerPrefs.GetInt("numCompletedMissions");
        } else {
            numCompletedMissions = 0;
        }

        // An absent saved entry, or one UnMarshal turns into null, is replaced by a new started
        // mission with a fresh deadline.
        for(int i = 0; i < activeMissions.Length; i++){
            Mission mission = null;
            if (PlayerPrefs.HasKey("activeMission" + i.ToString())){
                mission = Mission.UnMarshal(PlayerPrefs.GetString("activeMission" + i.ToString()));
            }
            if(mission == null){
                mission = RandomMission(i, 0);
                mission.SetTimer();
                mission.Start();
            }
            activeMissions[i] = mission;
        }

        // Saving here creates the activeMission keys, which RandomMission checks to decide whether
        // to hand out the fixed starter missions again.
        SaveMissions();

        // Startup scheduling happens only after AcceptNotifications has stored the flag as 1.
        if(PlayerPrefs.GetInt("notificationsAccepted", 0) == 1){
            DoNotifications();
        }
    }

    /// <summary>
    /// A single mission's state, serialized whole with JsonUtility; _endDate is the live deadline
    /// and endDate its file-time copy for saving.
    /// </summary>
    public class Mission{
        public int slot;
        public MissionGoal goal;
        public MissionScope scope;
        public int goalAmount;
        public int goalProgress;
        public bool started;
        public bool claimed;
        public long endDate;
        public System.DateTime _endDate;
        public bool isRewardGems;
        public int rewardValue;
        public int acceptValue;

        public Mission(int slot, MissionGoal goal, MissionScope scope, int goalAmount, int goalProgress = 0){
            this.slot = slot;
            this.goal = goal;
            this.scope = scope;
            this.goalAmount = goalAmount;
            this.goalProgress = goalProgress;
            started = false;
            claimed = false;
            // acceptValue is drawn from 3, 5, 7 and 9, paired in order with the weights 2, 4, 0.5
            // and 0.25.
            acceptValue = Util.WeightedChoice<int>(new float[]{2.0f, 4.0f, 0.5f, 0.25f}, new int[]{3, 5, 7, 9});
        }

        /// <summary>
        /// NextEndTime also rewrites the slot's stored last end time, so the mission is saved right
        /// away to keep both in step.
        /// </summary>
        public void SetTimer(){
            _endDate = NextEndTime(slot);
            Instance().SaveMissions();
        }

        public void Start(){
            if (!started){
                started = true;
            }
        }

        /// <summary>
        /// SetupRun calls this for every mission. Only unfinished single-match missions restart
        /// from zero; cross-match progress and completed missions are kept.
        /// </summary>
        public void Reset(){
            if (scope == MissionScope.MATCH && !IsCompleted()){
                goalProgress = 0;
            }
        }

        /// <summary>
        /// The default reward is 30 without gems, and match-scope missions always keep it.
        /// </summary>
        public void SetReward(MissionConstraint[] missionConstraints){
            isRewardGems = false;
            rewardValue = 30;

            // Only cross-match missions can pay gems. For the listed goals, rolling the top of the
            // global range pays gems worth 3, e.g. KILLS with goalAmount 15. Any other global
            // mission has a 1-in-5 chance of gems worth 1, since Random.Range(0, 5) returns 0 to
            // 4.
            if(scope == MissionScope.GLOBAL){
                switch(goal){
                    case MissionGoal.KILLS:
                    case MissionGoal.PISTOL_KILLS:
                    case MissionGoal.SMG_KILLS:
                    case MissionGoal.SHOTGUN_KILLS:
                    case MissionGoal.RIFLE_KILLS:
                    case MissionGoal.GRENADE_KILLS:
                    case MissionGoal.WIN_ONLINE:
                    case MissionGoal.WIN_HARD:
                    case MissionGoal.WIN_PRO:
                        foreach(MissionConstraint constraint in missionConstraints){
                            if (constraint.goal == goal){
                                if (goalAmount == constraint.maxGlobalGoal){
                                    isRewardGems = true;
                                }
                                break;
                            }
                        }
                        break;
                    default: break;
                }

                // random assignment of gem reward
                if (!isRewardGems && UnityEngine.Random.Range(0, 5) == 0){
                    isRewardGems = true;
                    rewardValue = 1;
                } else{
                    if(isRewardGems){
                        rewardValue = 3;
                    }
                }
            }
        }

        /// <summary>
        /// Progress is capped at goalAmount: a target of 4 with progress 3 plus 5 stops at 4.
        /// </summary>
        public void Progress(int amount){
            goalProgress += amount;
            if (goalProgress >= goalAmount){
                goalProgress = goalAmount;
            }
        }

        public bool IsCompleted(){
            return (goalProgress >= goalAmount);
        }

        /// <summary>
        /// The deadline has passed only when UnbiasedTime's now is strictly later than _endDate; an
        /// equal time still counts as running.
        /// </summary>
        public bool TimeIsUp(){
            if(UnbiasedTime.Instance.Now() > _endDate){
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only on the first call, so callers can grant the reward once; later calls
        /// still save and return false.
        /// </summary>
        public bool Claim(){
            bool first = false;
            if(!claimed){
                first = true;
            }
            claimed = true;
            Instance().SaveMissions();
            return first;
        }

        /// <summary>
        /// JsonUtility does not serialize DateTime, so the deadline is copied into the long endDate
        /// before writing.
        /// </summary>
        public string Marshal(){
            endDate = _endDate.ToFileTime();
            return JsonUtility.ToJson(this);
        }

        public static Mission UnMarshal(string jsonStr){
            Mission mission = JsonUtility.FromJson<Mission>(jsonStr);
            if(mission != null){
                // Rebuilds the DateTime deadline from the saved file time.
                mission._endDate = System.DateTime.FromFileTime(mission.endDate);
            }
            return mission;
        }

        /// <summary>
        /// Maps the goal to a localization key and formats it with goalAmount. A goal without a key
        /// gives an empty text.
        /// </summary>
        public string Stringify(bool current = true){
            string str = string.Empty;

            switch(goal){
                case MissionGoal.KILLS: str = "gr_227";
                    break;
                case MissionGoal.PISTOL_KILLS: str = "gr_228";
                    break;
                case MissionGoal.SMG_KILLS: str = "gr_231";
                    break;
                case MissionGoal.SHOTGUN_KILLS: str = "gr_229";
                    break;
                case MissionGoal.RIFLE_KILLS: str = "gr_230";
                    break;
                case MissionGoal.GRENADE_KILLS: str = "gr_232";
                    break;
                case MissionGoal.HEALS: str = "gr_233";
                    break;
                case MissionGoal.WIN_ONLINE: str = "gr_234";
                    break;
                case MissionGoal.WIN_EASY: str = "gr_235";
                    break;
                case MissionGoal.WIN_MEDIUM: str = "gr_236";
                    break;
                case MissionGoal.WIN_HARD: str = "gr_237";
                    break;
                case MissionGoal.WIN_PRO: str = "gr_238";
                    break;
                case MissionGoal.GEAR_SCORE: str = "gr_239";
                    break;
                case MissionGoal.XP: str = "gr_240";
                    break;
                case MissionGoal.EQUIP_RARE: str = "gr_241";
                    break;
                case MissionGoal.EQUIP_PISTOL: str = "gr_228";
                    break;
                case MissionGoal.EQUIP_SMG: str = "gr_242";
                    break;
                case MissionGoal.EQUIP_SHOTGUN: str = "gr_243";
                    break;
                case MissionGoal.EQUIP_RIFLE: str = "gr_244";
                    break;
                case MissionGoal.COINS: str = "gr_245";
                    break;
                case MissionGoal.EQUIP_HEAD: str = "gr_246";
                    break;
                case MissionGoal.EQUIP_FACE: str = "gr_247";
                    break;
                case MissionGoal.EQUIP_CHEST: str = "gr_248";
                    break;
                case MissionGoal.EQUIP_LEGS: str = "gr_249";
                    break;
                case MissionGoal.EQUIP_FEET: str = "gr_250";
                    break;
                case MissionGoal.EQUIP_BACKPACK: str = "gr_251";
                    break;
                case MissionGoal.EQUIP_HEALTH: str = "gr_252";
                    break;
                case MissionGoal.EQUIP_GRENADE: str = "gr_253";
                    break;
                case MissionGoal.OPEN_LOOT: str = "gr_254";
                    break;
                case MissionGoal.PLAY_TUTORIAL: str = "gr_260";
                    break;
                default: break;
            }

            string retString = string.Empty;
            // In English, counts above 1 use the key with a "p" suffix for the listed goals, e.g.
            // KILLS with 3 uses "gr_227p".
            if(!string.IsNullOrEmpty(str)){
                if (Localizer.CurrentSystemLanguage() == SystemLanguage.English){
                    switch(goal){
                        case MissionGoal.KILLS:
                        case MissionGoal.PISTOL_KILLS:
                        case MissionGoal.SMG_KILLS:
                        case MissionGoal.SHOTGUN_KILLS:
                        case MissionGoal.RIFLE_KILLS:
                        case MissionGoal.GRENADE_KILLS:
                        case MissionGoal.HEALS:
                        case MissionGoal.WIN_ONLINE:
                        case MissionGoal.WIN_EASY:
                        case MissionGoal.WIN_MEDIUM:
                        case MissionGoal.WIN_HARD:
                        case MissionGoal.WIN_PRO:
                        case MissionGoal.EQUIP_RARE:
                        case MissionGoal.EQUIP_PISTOL:
                        case MissionGoal.EQUIP_SMG:
                        case MissionGoal.EQUIP_SHOTGUN:
                        case MissionGoal.EQUIP_RIFLE:
                        case MissionGoal.COINS:
                        case MissionGoal.EQUIP_BACKPACK:
                        case MissionGoal.EQUIP_HEALTH:
                        case MissionGoal.EQUIP_GRENADE:
                        case MissionGoal.OPEN_LOOT:
                            if(goalAmount > 1) {
                                str = string.Format("{0}p", str);
                            }
                        break;
                        default: break;
                    }
                }
                retString = Localizer.String(str, false, goalAmount.ToString());
            }

            // Match-scope text is put into the gr_255 template in place of its _nest_ placeholder;
            // if that template resolves to empty, the plain text is returned.
            if( scope == MissionScope.MATCH){
                string matchStr = Localizer.String("gr_255", false, "_nest_");
                if(!string.IsNullOrEmpty(matchStr)){
                    retString = matchStr.Replace("_nest_", retString);
                }
            }

            return retString;
        }
    }

    /// <summary>
    /// Returns the instance registered in Awake, or null before any manager has awoken.
    /// </summary>
    public static MissionsManager Instance(){
        return missionsManager;
    }

    /// <summary>
    /// Returns null for slots outside 0..2; a slot in range can still be null before Start fills
    /// it.
    /// </summary>
    public Mission GetActiveMission(int slot){
        if(slot < 0 || slot >= activeMissions.Length){
            return null;
        }

        return activeMissions[slot];
    }

    /// <summary>
    /// Saves on the way into the background; resuming does nothing.
    /// </summary>
    private void OnApplicationPause(bool pausing){
        if (pausing){
            SaveMissions();
        }
    }

    private void OnApplicationQuit(){
        SaveMissions();
    }

    /// <summary>
    /// The old mission is still in the array while the new one is rolled, so RandomMission's
    /// duplicate check also avoids repeating its goal.
    /// </summary>
    public Mission ReplaceMission(int slot){
        if(slot < 0 || slot >= activeMissions.Length){
            return null;
        }
        activeMissions[slot] = RandomMission(slot, 0);
        activeMissions[slot].SetTimer();

        // Reschedules whenever the notificationsAccepted key exists at all, since the soonest
        // deadline may have changed.
        if (PlayerPrefs.HasKey("notificationsAccepted")){
            Instance().DoNotifications();
        }
        SaveMissions();

        return activeMissions[slot];
    }

    /// <summary>
    /// Writes the completed count and each non-null mission's JSON under activeMission0..2, then
    /// calls GameController.Save.
    /// </summary>
    public void SaveMissions(){
        PlayerPrefs.SetInt("numCompletedMissions", numCompletedMissions);
        for(int i = 0; i < activeMissions.Length; i++){
            if(activeMissions[i] == null){
                continue;
            }

            string json = activeMissions[i].Marshal();
            if(string.IsNullOrEmpty(json)){
                continue;
            }

            PlayerPrefs.SetString("activeMission" + i.ToString(), json);
        }

        GameController.Save();
    }

    /// <summary>
    /// recursion counts rerolls made to avoid a goal that is already active; after 10, the roll is
    /// kept even if it duplicates one.
    /// </summary>
    public Mission RandomMission(int slot, int recursion){
        Mission mission;

        // A slot with no saved entry yet gets a fixed starter mission: slot 0 the tutorial or one
        // rare equip, slot 1 one loot opening, slot 2 three kills paying gems worth 1. These skip
        // SetReward and the duplicate check.
        if(slot == 0 && !PlayerPrefs.HasKey("activeMission0")){
            if(!GameController.HasDoneTutorial()){
                mission = new Mission(slot, MissionGoal.PLAY_TUTORIAL, MissionScope.GLOBAL, 1);                
            }else{
                mission = new Mission(slot, MissionGoal.EQUIP_RARE, MissionScope.GLOBAL, 1);
            }
            mission.isRewardGems = false;
            mission.rewardValue = 30;
            mission.goalAmount = 1;
            return mission;
        }

        if(slot == 1 && !PlayerPrefs.HasKey("activeMission1")){
            mission = new Mission(slot, MissionGoal.OPEN_LOOT, MissionScope.GLOBAL, 1);
            mission.isRewardGems = false;
            mission.rewardValue = 30;
            mission.goalAmount = 1;
            return mission;
        }

        if(slot == 2 && !PlayerPrefs.HasKey("activeMission2")){
            mission = new Mission(slot, MissionGoal.KILLS, MissionScope.GLOBAL, 1);
            mission.isRewardGems = true;
            mission.rewardValue = 1;
            mission.goalAmount = 3;
            return mission;
        }

        int weightSum = 0;
        List<MissionConstraint> missionConstraintList = new List<MissionConstraint>();
        // WIN_HARD is left out until trophyUnlocked reaches 1, and WIN_PRO until it reaches 4.
        foreach(MissionConstraint missionConstraint in missionConstraints){
            if((missionConstraint.goal == MissionGoal.WIN_HARD && TrophiesManager.trophyUnlocked < 1) ||
                (missionConstraint.goal == MissionGoal.WIN_PRO && TrophiesManager.trophyUnlocked < 4)){
                continue;
            }
            missionConstraintList.Add(missionConstraint);
        } 
  
        foreach(MissionConstraint missionConstraint in missionConstraintList){
            weightSum += missionConstraint.weight;
        }


        MissionConstraint constraint;

        // Weighted pick: roll is in [0, weightSum) and the first row whose running sum exceeds it
        // wins. With all weights 1, roll 4 selects the fifth row, RIFLE_KILLS.
        int roll = UnityEngine.Random.Range(0, weightSum);
        weightSum = 0;
        constraint = missionConstraintList[missionConstraintList.Count - 1];
        foreach(MissionConstraint missionConstraint in missionConstraintList){
            weightSum += missionConstraint.weight;
            if (roll < weightSum){
                constraint = missionConstraint;
                break;
            }
        }

        // determine if this should be a single match scope
        MissionScope scope = constraint.globalScopeOnly ? MissionScope.GLOBAL : (UnityEngine.Random.Range(0, 2) == 0 ? MissionScope.GLOBAL : MissionScope.MATCH);  
        // The target is drawn from the scope's inclusive range, with +1 because Random.Range on
        // ints excludes its maximum. For example, match-scope KILLS gives 2, 3 or 4.
        mission = new Mission(slot, constraint.goal, scope, UnityEngine.Random.Range((scope == MissionScope.GLOBAL ? constraint.minGlobalGoal : constraint.minRunGoal), (scope == MissionScope.GLOBAL ? constraint.maxGlobalGoal : constraint.maxRunGoal) + 1));
        // A target of 1 always becomes cross-match; for example, PISTOL_KILLS rolled for match
        // scope has range 1..1.
        if (mission.goalAmount == 1){
            mission.scope = MissionScope.GLOBAL;
        }

        // check there are no duplicate missions
        if (recursion < 10){
            foreach (Mission activeMission in activeMissions){
                if(activeMission != null){
                    if(activeMission.goal == mission.goal){
                        return RandomMission(slot, recursion + 1);
                    }
                }
            }
        }

        // The reward uses the final scope, after the target-of-1 override.
        mission.SetReward(missionConstraints);

        return mission;
    }

    /// <summary>
    /// Call at the start of each run, and only after Start has filled every slot, because each slot
    /// is used without a null check.
    /// </summary>
    public void SetupRun(){
        foreach(Mission mission in activeMissions){
            mission.Reset();
        }
        ResetTracking();
    }

    public void ProgressMissions(MissionGoal goalType, int amount = 1){
        if (amount <= 0){
            return;
        }

        // While a tutorial match is running, only PLAY_TUTORIAL progress counts.
        if(MatchManager.Instance() != null && MatchManager.isInTutorial && goalType != MissionGoal.PLAY_TUTORIAL){
            return;
        }

        List<Mission> announceMissions = new List<Mission>();

        // update mission progress
        foreach(Mission mission in activeMissions){
            if(!mission.started){
                continue;
            }

            if(mission.goal != goalType){
                continue;
            }

            // Completed missions are skipped, so each one adds to numCompletedMissions once.
            // Nothing is saved here; the change is kept on the next SaveMissions.
            if(mission.IsCompleted()){
                continue;
            }

            mission.Progress(amount);
            announceMissions.Add(mission);
            if(mission.IsCompleted()){
                numCompletedMissions++;
            }
        }
    }

    /// <summary>
    /// Moves the slot's deadline forward in 23-hour steps from its stored last end time until it is
    /// in the future, then stores the result. E.g. a last end 50 hours ago steps to -27h, -4h, then
    /// +19h. Without a readable stored time, the base is now plus 6, 12 or 18 hours by slot, giving
    /// 29 to 41 hours. Each call moves the stored time forward by at least 23 hours.
    /// </summary>
    private static System.DateTime NextEndTime(int slot){
        System.DateTime now = UnbiasedTime.Instance.Now();
        System.DateTime retTime = now.AddHours(6 * (slot + 1));

        string last = string.Format("lastMissionEndTime{0}", slot);
        if (PlayerPrefs.HasKey(last)){
            long fileTime;
            if(Int64.TryParse(PlayerPrefs.GetString(last), out fileTime)){
                retTime = System.DateTime.FromFileTime(fileTime);
            }
        }
        
        retTime = retTime.AddHours(23);
        now = UnbiasedTime.Instance.Now();
        while (retTime <= now) {
            retTime = retTime.AddHours(23);
        }
        
        PlayerPrefs.SetString(last, retTime.ToFileTime().ToString());
        return retTime;
    }

    public void ResetTracking(){
        equippedIds.Clear();
        hitPlayers.Clear();
    }

    /// <summary>
    /// Each item id counts once per run. A rare item also advances EQUIP_RARE before its own type's
    /// goal.
    /// </summary>
    public void EquippedItem(MissionGoal type, Rarity rarity, int id){
        if(equippedIds.Contains(id)){
            return;
        }
        equippedIds.Add(id);

        if(rarity == Rarity.RARE){
            ProgressMissions(MissionGoal.EQUIP_RARE, 1);
        }

        ProgressMissions(type, 1);
    }

    /// <summary>
    /// Null players are ignored. A later hit on the same target overwrites the recorded type, so
    /// the last hit decides which goal the kill counts toward.
    /// </summary>
    public void HitPlayer(PhotonPlayer player, int aiPhotonViewId, MissionGoal type){
        if(player == null){
            return;
        }
        string key = string.Format("{0}:{1}", player.UserId, aiPhotonViewId);
        hitPlayers[key] = type;
    }

    /// <summary>
    /// Only kills of targets with a recorded hit count, and each advances the recorded goal and
    /// KILLS. For example, SMG_KILLS recorded adds 1 to SMG_KILLS and 1 to KILLS. The entry stays
    /// until ResetTracking.
    /// </summary>
    public void KilledPlayer(PhotonPlayer player, int aiPhotonViewId){
        if(player == null){
            return;
        }

        string key = string.Format("{0}:{1}", player.UserId, aiPhotonViewId);
        MissionGoal goal;
        if(hitPlayers.TryGetValue(key, out goal)){
            ProgressMissions(goal, 1);
            ProgressMissions(MissionGoal.KILLS, 1);
        }
    }

    /// <summary>
    /// Shows the prompt object assigned in the Inspector; acceptance arrives through
    /// AcceptNotifications.
    /// </summary>
    public void PromptNotifications(){
        notificationPrompt.SetActive(true);
    }

    /// <summary>
    /// Stores acceptance as 1, which Start checks on later launches, then schedules straight away.
    /// </summary>
    public void AcceptNotifications(){
        PlayerPrefs.SetInt("notificationsAccepted", 1);
        DoNotifications();
    }
    
    /// <summary>
    /// Cancels all pending notifications first, then schedules the return notifications and the
    /// mission one again.
    /// </summary>
    public void DoNotifications(){
        Notifications.RegisterForNotifications();
        Notifications.CancelAllNotifications();

        Notifications.SetUpReturnNotifications();

        // mission available soon
        if(activeMissions != null){
            System.DateTime now = UnbiasedTime.Instance.Now();
            System.DateTime soonestEnd = now;
            foreach(Mission mission in activeMissions){
                if(mission._endDate > now){
                    // Finds the soonest future end time; soonestEnd still equal to now means none
                    // was found.
                    if (soonestEnd == now || mission._endDate < soonestEnd){
                        soonestEnd = mission._endDate;
                    }
                }
            }
            if(soonestEnd != now){
                // The delay is passed in whole minutes, and the int cast drops any partial minute:
                // 90.7 becomes 90.
                Notifications.SetLocalNotification("You have a new mission available!", (int)soonestEnd.Subtract(now).TotalMinutes, true);
            }
        }
    }
}
