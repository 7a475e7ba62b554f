/*
 * Runs a computer-controlled player as a state machine built on SimpleFSM. EnterState sets up each
 * named State by attaching coroutine jobs to it, and those jobs poll the world and assign `state`
 * to move between behaviours. Hit, TeammateHit, TeammateAttacking, Die and Berzerk let other code
 * push the bot into combat, fleeing or death. Shared fields carry decisions from one state's jobs
 * to the next: target, targetPickup, returnState, nextFlee, lastHit and the personality values
 * rolled in OnEnable. For example, LookForPickups stores returnState before switching to looting,
 * and Loot later reads it to decide where to go back.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class AIController : SimpleFSM
{
    // WORLD STUFF
    [SerializeField]
    private AIPlayer aiPlayer;
    [SerializeField]
    private LayerMask targetMask;
    [SerializeField]
    private LayerMask pickupsMask;
    [SerializeField]
    private Text debugText;

    // TARGETS
    [HideInInspector]
    public NetworkedPlayer target;
    [HideInInspector]
    public IWorldPickup targetPickup;

    // STATS
    private float lastHit;
    /// <summary>
    /// Time of the last accepted target change. A SetTarget call that is not forced is ignored
    /// until 3 seconds have passed since this time.
    /// </summary>
    private float lastTargetChange;
    /// <summary>
    /// Re-rolled between 3 and 8 units on every accepted target change. KeepPreferredDistance uses
    /// it when the player is not in melee range.
    /// </summary>
    private float preferredDistance;
    /// <summary>
    /// Write cursor into the recentHitTimes ring buffer. It wraps at its length, so slot 9 is
    /// followed by slot 0.
    /// </summary>
    private int hitTimeIndex;
    [HideInInspector]
    public Vector2 fireDirection = Vector2.zero;

    private bool doesFlee;
    private bool doesRetreat;
    /// <summary>
    /// Length in seconds of the window Hit uses when counting recent hits, rolled between 1.5 and 3
    /// on enable.
    /// </summary>
    private float definitionOfRecent;
    /// <summary>
    /// Fraction of maxHealth at or below which fleeing is considered. For example, 0.5 with
    /// maxHealth 100 means health under 50.
    /// </summary>
    private float fleeThreshold;
    /// <summary>
    /// Last time the player was seen firing, or the time attack or push was entered. It feeds the
    /// 5-second idle check in the distance-keeping routines.
    /// </summary>
    private float lastShootTime;
    /// <summary>
    /// State to resume after a heal or a loot. HealIfNecessary and LookForPickups set it just
    /// before switching away; Heal, Loot and the post-loot timer switch back to it.
    /// </summary>
    private State returnState;
    /// <summary>
    /// Ring of the last ten hit times. The slots start at 0, so while Time.time is still within
    /// definitionOfRecent of zero, every unused slot also counts as a recent hit.
    /// </summary>
    private float[] recentHitTimes = new float[10];
    /// <summary>
    /// Coin flip passed to the wander loop's node lookups in Wander.
    /// </summary>
    private bool conservativeZonePlayer;
    /// <summary>
    /// Value in [0,1] passed to IsPickupWorthwhile when scanning for ordinary loot.
    /// </summary>
    private float lootiness;
    /// <summary>
    /// Earliest time a new flee may start. Before it, decisions that would flee become retreats or
    /// no change.
    /// </summary>
    private float nextFlee;
    /// <summary>
    /// Last target sent to the master client, so the same target is not reported twice in a row. It
    /// is reset when the target is cleared.
    /// </summary>
    private NetworkedPlayer lastReportedTarget;
    /// <summary>
    /// True while Loot is performing the actual pickup. The looting-state target watcher reacts
    /// only when this is false.
    /// </summary>
    private bool pickingUp;
    /// <summary>
    /// Set 10 seconds ahead by DinoDismount. Until then, the gun scan in LookForPickups skips
    /// dinosaurs.
    /// </summary>
    private float noDinosUntil;
    /// <summary>
    /// Re-rolled at random intervals by DinoDesire. The gun scan accepts dinosaurs only while it is
    /// true.
    /// </summary>
    private bool wantsDino;

    // STATES
    protected State idleState = new State("idle");
    protected State wanderState = new State("wander");
    protected State attackState = new State("attacking");
    protected State retreatState = new State("retreating");
    protected State fleeState = new State("fleeing");
    protected State lootState = new State("looting");
    protected State deadState = new State("dead");
    protected State healState = new State("healing");
    protected State lootGunState = new State("looting gun");
    protected State centerState = new State("centering");
    protected State postLootState = new State("post looting");
    protected State pushState = new State("pushing");
    protected State berzerkState = new State("berzerking");
    protected State warpathState = new State("warpath");
    protected State lockedState = new State("locked");

    // MISC
    Collider[] colliderArray_antiPosse = new Collider[10];
    Collider[] colliderArray_lookForPickups = new Collider[10];
    Collider[] colliderArray_flee = new Collider[10];
    Collider[] colliderArray_watchForTargets = new Collider[10];

    /// <summary>
    /// Clears only the jobs of the current state, and does nothing when there is none.
    /// </summary>
    public void KillAllJobs()
    {
        if (state != null) state.ClearJobs();
    }

    /// <summary>
    /// Non-null targets are throttled: unless force is true, a change is ignored within 3 seconds
    /// of the last one. For example, after a change at t=10, a hit at t=12 keeps the old target and
    /// a hit at t=13.1 switches. Null always clears. Passing the same target returns at once; a
    /// throttled or accepted call still reaches ZeroSmoothedTarget.
    /// </summary>
    void SetTarget(NetworkedPlayer target, bool force = false, bool report = true)
    {
        if (this.target == target) return;

        if (target == null)
        {
            this.target = null;
            lastReportedTarget = null;
        }
        else if (force || Time.time > lastTargetChange + 3)
        {
            this.target = target;
            lastTargetChange = Time.time;
            preferredDistance = UnityEngine.Random.Range(3f, 8f);

            // Sends the new target to the master client through MatchManager's photonView, only
            // when report is set and the target differs from the last one reported.
            if (report && target != lastReportedTarget && aiPlayer != null && aiPlayer.photonView != null && target != null && target.photonView != null)
            {
                MatchManager.Instance().photonView.RPC("ReportTarget", PhotonNetwork.masterClient, aiPlayer.photonView.viewID, target.photonView.viewID);
                lastReportedTarget = target;
            }
        }

        if (aiPlayer != null) aiPlayer.ZeroSmoothedTarget();
    }

    /// <summary>
    /// Passing null always clears the target, because the throttle applies only to non-null
    /// targets.
    /// </summary>
    void ClearTarget()
    {
        SetTarget(null, false);
    }

    /// <summary>
    /// Every enable restarts in idle and re-rolls the personality values, so a re-enabled bot may
    /// act differently from before.
    /// </summary>
    void OnEnable()
    {
        state = idleState;

        // PERSONALITY
        doesRetreat = true;
        doesFlee = true;
        definitionOfRecent = UnityEngine.Random.Range(1.5f, 3f);
        fleeThreshold = UnityEngine.Random.Range(0.3f, 0.6f);
        // Equivalent to a 50% coin flip, since Range(0, 2) on ints returns 0 or 1.
        conservativeZonePlayer = !(UnityEngine.Random.Range(0, 2) == 0);
        lootiness = UnityEngine.Random.value;

    }

    /// <summary>
    /// Records the hit, then picks a reaction, and later checks overwrite earlier ones. Teammate
    /// hits are ignored entirely. A null hitter still counts as a hit but clears the target. In
    /// flee, heal, push or gun-loot states the hit is only recorded.
    /// </summary>
    public void Hit(NetworkedPlayer hitter)
    {
        if (aiPlayer == null) return;

        if (hitter != null && aiPlayer.IsTeammate(hitter)) return;

        recentHitTimes[hitTimeIndex] = Time.time;
        hitTimeIndex = (hitTimeIndex + 1) % recentHitTimes.Length;

        if (state != fleeState && state != healState && state != pushState && state != lootGunState)
        {
            SetTarget(hitter, false, false);

            // This retreat applies only when the player is hurt and also needs a gun. The flee
            // test below can still override it.
            if (aiPlayer.health < aiPlayer.maxHealth && aiPlayer.NeedsGun()) state = retreatState;

            // Example: maxHealth 100, fleeThreshold 0.5, health 40 and hitter health 80. Since 80
            // >= 40*2, the bot flees if nextFlee has passed and it needs a gun; otherwise it
            // retreats.
            if (doesFlee && aiPlayer.health < fleeThreshold * aiPlayer.maxHealth && hitter != null && hitter.health >= aiPlayer.health * 2)
            {
                if (Time.time < nextFlee || !aiPlayer.NeedsGun()) state = retreatState;
                else state = fleeState;
            }
            else if (doesRetreat && state != retreatState)
            {
                // Counts the slots within the recent window. Four or more hits lead to a flee if
                // the bot needs a gun, an attack if health is above 40%, and a retreat otherwise.
                int numHitsWithinTime = 0;
                for (int i = 0; i < recentHitTimes.Length; i++)
                {
                    if (Time.time - recentHitTimes[i] <= definitionOfRecent) numHitsWithinTime++;
                }
                if (numHitsWithinTime >= 4)
                {
                    if (aiPlayer.NeedsGun()) state = fleeState;
                    else if (aiPlayer.health > 0.4f * aiPlayer.maxHealth)
                    {
                        if (state != attackState) state = attackState;
                    }
                    else state = retreatState;
                }
            }
        }

        // Updated even in the states excluded above, so the idle-fight timers still see the hit.
        lastHit = Time.time;
    }

    /// <summary>
    /// Switches to pushing the enemy who hit a teammate. This happens only when that enemy is
    /// within 20 units and is closer than the current target (squared distances are compared).
    /// SetTarget is not forced, so inside the 3-second throttle the state can become push while the
    /// old target is kept.
    /// </summary>
    public void TeammateHit(NetworkedPlayer hitter)
    {
        if (aiPlayer == null) return;

        if (hitter == null || aiPlayer.IsTeammate(hitter)) return;

        if (state != fleeState && state != healState && state != pushState && state != lootGunState)
        {
            if (Vector3.Distance(transform.position, hitter.transform.position) > 20f) return;
            if (target == null || (transform.position - target.transform.position).sqrMagnitude > (transform.position - hitter.transform.position).sqrMagnitude)
            {
                SetTarget(hitter, false, false);
                state = pushState;
            }
        }
    }

    /// <summary>
    /// Works like TeammateHit, but reacts to the enemy a teammate is attacking.
    /// </summary>
    public void TeammateAttacking(NetworkedPlayer attackTarget)
    {
        if (aiPlayer == null) return;

        if (attackTarget == null || aiPlayer.IsTeammate(attackTarget)) return;

        if (state != fleeState && state != healState && state != pushState && state != lootGunState)
        {
            if (Vector3.Distance(transform.position, attackTarget.transform.position) > 20f) return;
            if (target == null || (transform.position - target.transform.position).sqrMagnitude > (transform.position - attackTarget.transform.position).sqrMagnitude)
            {
                SetTarget(attackTarget, false, false);
                state = pushState;
            }
        }
    }

    public void Die()
    {
        state = deadState;
    }

    /// <summary>
    /// True only while the player is being spectated. Most states then redirect to warpath on
    /// entry.
    /// </summary>
    public bool ShouldWarpath()
    {
        if (aiPlayer != null && aiPlayer.spectated) return true;
        return false;
    }

    /// <summary>
    /// Receives each state as it is entered. It publishes the state name, redirects to dead if the
    /// player has died, and adds four watcher jobs to every state, dead included. The per-state
    /// branch then adds that state's own jobs to `state` or assigns a new state.
    /// </summary>
    protected override void EnterState(State stateEntered)
    {
        if (aiPlayer == null) return;

        aiPlayer.SetStateString(stateEntered.name);

        if (stateEntered != deadState && aiPlayer.isDead)
        {
            state = deadState;
            return;
        }

        // Watch for stuck
        state.AddJob(new Job(MovementFailsafe(), true));

        // Watch for dino dismount
        state.AddJob(new Job(DinoDismount(), true));

        // Dino desire
        state.AddJob(new Job(DinoDesire(), true));

        // Watch for freeze
        state.AddJob(new Job(WaitForLock(), true));

        if (stateEntered == lockedState)
        {
            ClearTarget();
            // Once a second, leaves lock for wander when the player is alive and movement is no
            // longer locked.
            state.AddJob(new Job(DoPeriodically(1f, 1f, () =>
            {
                if (aiPlayer != null && aiPlayer.IsAlive() && !aiPlayer.MovementLocked())
                    state = wanderState;
            }), true));
        }
        else if (stateEntered == idleState)
        {
            ClearTarget();

            // Idle is a one-second pause that becomes wander once the player is alive.
            state.AddJob(new Job(DoPeriodically(1f, 1f, () =>
            {
                if (aiPlayer != null && aiPlayer.IsAlive())
                {
                    state = wanderState;
                }
            }), true));
        }
        else if (stateEntered == wanderState)
        {
            ClearTarget();

            // Checked after the target is cleared, so warpath starts by picking the nearest enemy
            // itself.
            if (ShouldWarpath())
            {
                state = warpathState;
                return;
            }

            state.AddJob(new Job(Wander(), true));
            // Runs each time WatchForTargets finds and force-sets an enemy. Example: fleeThreshold
            // 0.55, health 50/100, enemy health 100 meets the flee test. If nextFlee is still
            // ahead, 50 is not below 40, so the bot keeps wandering.
            state.AddJob(new Job(WatchForTargets(() =>
            {
                if (aiPlayer != null && aiPlayer.health < fleeThreshold * aiPlayer.maxHealth && target.health >= aiPlayer.health * 2 && doesFlee && aiPlayer.NeedsGun())
                {
                    if (Time.time < nextFlee)
                    {
                        if (aiPlayer != null && aiPlayer.health < 0.4f * aiPlayer.maxHealth)
                            state = retreatState;
                    }
                    else state = fleeState;
                }
                else if ((aiPlayer != null && aiPlayer.health >= 0.4f * aiPlayer.maxHealth) || !doesRetreat) state = attackState;
                else state = retreatState;
            }), true));
            // Whether to hunt for a gun is decided once, when wander is entered.
            state.AddJob(new Job(LookForPickups(aiPlayer != null && aiPlayer.NeedsGun()), true));
            state.AddJob(new Job(KeepInPlayZone(), true));
            state.AddJob(new Job(HealIfNecessary(), true));
            state.AddJob(new Job(TeamSeparation(), true));
        }
        else if (stateEntered == attackState)
        {

            if (ShouldWarpath())
            {
                state = warpathState;
                return;
            }

            // In all-vs-all matches, an attack away from human players turns into a retreat.
            if (MatchManager.Instance().gameType == MatchManager.GAME_TYPE_ALL_VS_ALL && aiPlayer != null && !aiPlayer.nearRealPeople)
                state = retreatState;
            else
            {


                // Resets both timers so the 5-second idle rule in KeepPreferredDistance counts
                // from the start of the attack.
                lastHit = Time.time;
                lastShootTime = Time.time;
                state.AddJob(new Job(AntiPosse(), true));
                state.AddJob(new Job(TeamSeparation(), true));
                state.AddJob(new Job(KeepPreferredDistance(), true));
                // Once a second, drops back to wander when the target is gone, dead or more than
                // 13 units away; otherwise it records firing time.
                state.AddJob(new Job(DoPeriodically(1f, 1f, () =>
                {
                    if (this != null && aiPlayer != null)
                    {
                        if (target == null || target.isDead || Vector3.Distance(transform.position, target.transform.position) > 13f)
                        {
                            state = wanderState;
                        }
                        else if (aiPlayer.IsFiring())
                        {
                            lastShootTime = Time.time;
                        }
                    }
                }), true));
                // An attacker without a gun does not stay in the fight. It flees if nextFlee has
                // passed and retreats otherwise.
                if (aiPlayer != null && aiPlayer.NeedsGun())
                {
                    if (Time.time < nextFlee)
                    {
                        state = retreatState;
                    }
                    else state = fleeState;
                }

                // The push check runs only at HARD difficulty or above, by the enum's ordering.
                if (GameController.difficulty >= Difficulty.HARD)
                {
                    state.AddJob(new Job(PushIfNecessary(), true));
                }
            }
        }
        else if (stateEntered == pushState)
        {

            if (ShouldWarpath())
            {
                state = warpathState;
                return;
            }

            lastHit = Time.time;
            lastShootTime = Time.time;
            state.AddJob(new Job(AntiPosse(), true));
            state.AddJob(new Job(TeamSeparation(), true));
            state.AddJob(new Job(CloseDistance(), true));
            // Unlike attack, push has no distance limit; it ends only when the target is gone or
            // dead.
            state.AddJob(new Job(DoPeriodically(1f, 1f, () =>
            {
                if (this != null && aiPlayer != null)
                {
                    if (target == null || target.isDead) state = wanderState;
                    else if (aiPlayer.IsFiring())
                    {
                        lastShootTime = Time.time;
                    }
                }
            }), true));
        }
        else if (stateEntered == retreatState)
        {

            if (ShouldWarpath())
            {
                state = warpathState;
                return;
            }

            // KeepAwayFromTarget keeps the bot at 15 units. Every 2 to 5 seconds, a coin flip
            // sends it to wander or back to attack, and to wander when there is no target.
            state.AddJob(new Job(KeepAwayFromTarget(), true));
            state.AddJob(new Job(DoPeriodically(2f, 5f, () =>
            {
                if (UnityEngine.Random.Range(0, 2) == 0) state = wanderState;
                else if (target != null) state = attackState;
                else state = wanderState;
            }), true));
            state.AddJob(new Job(HealIfNecessary(), true));
            if (aiPlayer != null && aiPlayer.NeedsGun())
            {
                state.AddJob(new Job(LookForPickups(true), true));
            }
            // After 2 to 5 seconds, a gunless bot flees whether or not nextFlee has passed.
            state.AddJob(new Job(WaitThenDo(UnityEngine.Random.Range(2f, 5f), () =>
            {
                if (aiPlayer != null && aiPlayer.NeedsGun()) state = fleeState;
            }), true));
            // Flees at once when the cooldown has passed and the bot has no gun.
            if (Time.time >= nextFlee && aiPlayer != null && aiPlayer.NeedsGun()) state = fleeState;
            if (GameController.difficulty >= Difficulty.HARD)
            {
                state.AddJob(new Job(PushIfNecessary(), true));
            }
            state.AddJob(new Job(TeamSeparation(), true));
        }
        else if (stateEntered == fleeState)
        {

            if (ShouldWarpath())
            {
                state = warpathState;
                return;
            }

            // Fleeing drops the target. Flee steers away from all live players nearby, not from
            // one target.
            ClearTarget();
            state.AddJob(new Job(Flee(), true));
            if (aiPlayer != null && aiPlayer.NeedsGun())
            {
                state.AddJob(new Job(LookForPickups(true), true));
            }
            state.AddJob(new Job(TeamSeparation(), true));
        }
        else if (stateEntered == lootState)
        {
            // Looting is skipped while riding a dinosaur.
            if (aiPlayer != null && aiPlayer.IsOnDino())
            {
                state = wanderState;
            }
            else
            {
                // A pickup cut short when the state last changed left the flag set.
                pickingUp = false;
                state.AddJob(new Job(Loot(), true));
                // While looting, the bot attacks only at 75% health or more (40% elsewhere), and
                // it ignores enemies while pickingUp is set. The target is still updated during
                // that time.
                state.AddJob(new Job(WatchForTargets(() =>
                {
                    if (!pickingUp)
                    {
                        if (aiPlayer != null && aiPlayer.health < fleeThreshold * aiPlayer.maxHealth && target.health >= aiPlayer.health * 2 && doesFlee && aiPlayer.NeedsGun())
                        {
                            if (Time.time < nextFlee) state = retreatState;
                            else state = fleeState;
                        }
                        else if ((aiPlayer != null && aiPlayer.health >= 0.75f * aiPlayer.maxHealth) || !doesRetreat) state = attackState;
                        else state = retreatState;
                    }
                }), true));
                state.AddJob(new Job(TeamSeparation(), true));
            }
        }
        else if (stateEntered == healState)
        {
            state.AddJob(new Job(Heal(), true));
        }
        else if (stateEntered == lootGunState)
        {
            // A gun run has no target watcher, and Hit also ignores this state, so it runs until
            // Loot ends it.
            if (aiPlayer != null && aiPlayer.IsOnDino())
            {
                state = wanderState;
            }
            else
            {
                state.AddJob(new Job(Loot(), true));
                state.AddJob(new Job(TeamSeparation(), true));
            }
        }
        else if (stateEntered == postLootState)
        {

            if (ShouldWarpath())
            {
                state = warpathState;
                return;
            }

            // The pause after a pickup shrinks with difficulty. Any other difficulty value keeps
            // the default of 2 seconds.
            float delay = 2;
            switch (GameController.difficulty)
            {
                case Difficulty.EASY:
                    delay = 2.5f;
                    break;
                case Difficulty.MEDIUM:
                    delay = 2f;
                    break;
                case Difficulty.HARD:
                    delay = 1f;
                    break;
                case Difficulty.PRO:
                    delay = 0.2f;
                    break;
            }
            // Goes back to the state LookForPickups saved: wander after a gun run, or the state
            // active when the ordinary loot was chosen.
            state.AddJob(new Job(WaitThenDo(delay, () =>
            {
                state = returnState;
            }), true));

            // Any enemy seen during the pause gets a coin flip between attack and retreat.
            state.AddJob(new Job(WatchForTargets(() =>
            {
                if (aiPlayer != null)
                {
                    if (UnityEngine.Random.Range(0, 2) == 0) state = attackState;
                    else state = retreatState;
                }
            }), true));
        }
        else if (stateEntered == centerState)
        {

            if (ShouldWarpath())
            {
                state = warpathState;
                return;
            }

            // Center walks to the play-zone centre. Only the target watcher, the failsafe jobs or
            // a heal move it on.
            state.AddJob(new Job(Center(), true));
            state.AddJob(new Job(WatchForTargets(() =>
            {
                if (aiPlayer != null && aiPlayer.health < fleeThreshold * aiPlayer.maxHealth && target.health >= aiPlayer.health * 2 && doesFlee && aiPlayer.NeedsGun())
                {
                    if (Time.time < nextFlee) state = retreatState;
                    else state = fleeState;
                }
                else if ((aiPlayer != null && aiPlayer.health >= 0.4f * aiPlayer.maxHealth) || !doesRetreat) state = attackState;
                else state = retreatState;
            }), true));
            state.AddJob(new Job(HealIfNecessary(), true));
        }
        else if (stateEntered == berzerkState)
        {

            if (ShouldWarpath())
            {
                state = warpathState;
                return;
            }

            state.AddJob(new Job(GoBerzerk(), true));
            state.AddJob(new Job(TeamSeparation(), true));
        }
        else if (stateEntered == warpathState)
        {
            // Forces the nearest enemy as target, skipping the throttle and the report.
            if (aiPlayer != null)
                SetTarget(aiPlayer.GetNearestEnemy(), true, false);
            state.AddJob(new Job(WarpathTargets(), true));
            state.AddJob(new Job(AntiPosse(), true));
            state.AddJob(new Job(TeamSeparation(), true));
            state.AddJob(new Job(KeepPreferredDistance(), true));
            state.AddJob(new Job(HealIfNecessary(), true));
            if (aiPlayer != null && aiPlayer.NeedsGun())
            {
                state.AddJob(new Job(LookForPickups(true), true));
            }
            // Looks for loot briefly after each kill; see LootAfterKill.
            state.AddJob(new Job(LootAfterKill(), true));
        }
        else if (stateEntered == deadState)
        {
            ClearTarget();
        }
    }

    protected override void ExitState(State stateExited)
    {
        // Exit adds nothing beyond the base behaviour.
        base.ExitState(stateExited);
    }

    /// <summary>
    /// Only attack, retreat and push can turn into berzerk, and only above EASY difficulty.
    /// </summary>
    public void Berzerk()
    {
        if (state == attackState || state == retreatState || state == pushState)
        {
            if (GameController.difficulty > Difficulty.EASY) state = berzerkState;
        }
    }

    /// <summary>
    /// Detects the target going from alive to not alive, which includes a live target being cleared
    /// to null. It then runs one ordinary pickup scan about a second later. oldAlive starts false,
    /// so a target that is already dead when this starts does not trigger it.
    /// </summary>
    IEnumerator LootAfterKill()
    {
        bool oldAlive = false;
        while (true)
        {
            bool newAlive = target != null ? target.IsAlive() : false;
            if (!newAlive && newAlive != oldAlive)
            {
                yield return Util.WaitForSeconds(1, 0.1f);
                // A single-iteration scan with findGun false, added to the current state.
                state.AddJob(new Job(LookForPickups(false, true), true));
                yield return Util.WaitForSeconds(1, 0.1f);
            }
            oldAlive = newAlive;
            yield return Util.WaitForSeconds(0.5f, 0.1f);
        }
    }

    /// <summary>
    /// Every 2 to 5 seconds, either fetches the nearest enemy when there is no target, or
    /// force-switches to the closest live non-teammate within 10 units. When no one is that close,
    /// the current target is kept.
    /// </summary>
    IEnumerator WarpathTargets()
    {
        ColliderDictionaryManager dm = ColliderDictionaryManager.Instance;
        while (true)
        {
            if (target == null && aiPlayer != null)
            {
                SetTarget(aiPlayer.GetNearestEnemy(), true, false);
            }
            else
            {
                NetworkedPlayer closestPlayer = null;
                float closestDistance = Mathf.Infinity;
                int numResults = Physics.OverlapSphereNonAlloc(transform.position, 10f, colliderArray_watchForTargets, targetMask);
                // Limits the count to the buffer size before indexing.
                if (numResults > colliderArray_watchForTargets.Length) numResults = colliderArray_watchForTargets.Length;
                for (int i = 0; i < numResults; i++)
                {
                    NetworkedPlayer np;
                    if (dm.TryGet<NetworkedPlayer>(colliderArray_watchForTargets[i], out np))
                    {
                        // Skips itself, dead players and teammates; compares squared distances.
                        if (np == null || np == aiPlayer || !np.IsAlive() || np.isDead || np.IsTeammate(aiPlayer)) continue;
                        float dist = (np.transform.position - transform.position).sqrMagnitude;
                        if (dist < closestDistance)
                        {
                            closestPlayer = np;
                            closestDistance = dist;
                        }
                    }
                }
                if (closestPlayer != null)
                {
                    SetTarget(closestPlayer, true, false);
                }
            }
            yield return Util.WaitForSeconds(UnityEngine.Random.Range(2f, 5f), 0.5f);
        }
    }

    /// <summary>
    /// Stays until the berzerk target dies or the target changes, checking each frame, and
    /// meanwhile BerzerkDistance circles it at melee range. It then returns to wander.
    /// </summary>
    IEnumerator GoBerzerk()
    {
        NetworkedPlayer berzerkTarget = target;
        state.AddJob(new Job(BerzerkDistance(), true));
        while (berzerkTarget != null && target == berzerkTarget && berzerkTarget.IsAlive()) yield return null;
        state = wanderState;
    }

    /// <summary>
    /// Every 1 to 2 seconds, switches to push when the target's health is at most 0.3 and the bot's
    /// health is at least 0.5 and it has a gun. These health values are compared as they are, not
    /// scaled by maxHealth.
    /// </summary>
    IEnumerator PushIfNecessary()
    {
        while (true)
        {
            yield return Util.WaitForSeconds(UnityEngine.Random.Range(1f, 2f), 0.5f);
            if (target != null && target.health <= 0.3f && aiPlayer != null && aiPlayer.health >= 0.5f && !aiPlayer.NeedsGun())
            {
                state = pushState;
                yield break;
            }
        }
    }

    /// <summary>
    /// Checks ShouldHeal at a difficulty-dependent interval: 2 to 6 seconds on EASY and MEDIUM, 1
    /// to 3 on HARD and 1 on PRO. When ShouldHeal is true, it saves the current state as
    /// returnState before entering heal, and the job ends.
    /// </summary>
    IEnumerator HealIfNecessary()
    {
        while(true)
        {
            switch(GameController.difficulty)
            {
                case Difficulty.EASY:
                case Difficulty.MEDIUM:
                    yield return Util.WaitForSeconds(UnityEngine.Random.Range(2f, 6f), 1f);
                    break;
                case Difficulty.HARD:
                    yield return Util.WaitForSeconds(UnityEngine.Random.Range(1f, 3f), 1f);
                    break;
                case Difficulty.PRO:
                    yield return Util.WaitForSeconds(1f, 1f);
                    break;
            }
            if (aiPlayer != null && aiPlayer.ShouldHeal())
            {
                returnState = state;
                state = healState;
                yield break;
            }
        }
    }

    /// <summary>
    /// Re-issues the centre destination every 2 to 5 seconds and never ends on its own.
    /// </summary>
    IEnumerator Center()
    {
        while(true)
        {
            if (aiPlayer != null)
            {
                aiPlayer.SetDestination(PlayAreaWall.playZoneCenter);
            }
            yield return Util.WaitForSeconds(UnityEngine.Random.Range(2f, 5f), 1f);
        }
    }



    /// <summary>
    /// Stops in place, waits half a second, uses a health item, waits a second and resumes
    /// returnState. That value was set by HealIfNecessary just before the switch.
    /// </summary>
    IEnumerator Heal()
    {
        if (aiPlayer != null)
        {
            aiPlayer.SetDestination(this.transform.position);
        }
        yield return Util.WaitForSeconds(0.5f, 0.1f);
        if (aiPlayer != null) aiPlayer.UseHealth();
        yield return Util.WaitForSeconds(1f, 0.1f);
        state = returnState;
    }

    /// <summary>
    /// Keeps AI teammates from stacking. When another live AI teammate is within 3 units and has a
    /// higher viewID, this bot sets its stutterStepMultiplier to 0 and rechecks every 0.1 s instead
    /// of every second. Example: with viewIDs 1001 and 1002 side by side, only 1001 zeroes its
    /// multiplier. This routine only ever writes zero, and the teammate list is fetched once.
    /// </summary>
    IEnumerator TeamSeparation()
    {
        List<AIPlayer> aiTeammates = MatchManager.Instance().AITeammates(aiPlayer);

        if (aiTeammates == null) yield break;

        bool stutterStepped = false;
        while (true)
        {
            stutterStepped = false;
            if (aiPlayer != null && aiPlayer.photonView != null)
            {
                foreach (NetworkedPlayer np in aiTeammates)
                {
                    if (np == null || np.photonView == null || !np.IsAlive()) continue;
                    if (Vector3.Distance(aiPlayer.transform.position, np.transform.position) > 3f) continue;

                    if (np.photonView.viewID > aiPlayer.photonView.viewID)
                    {
                        aiPlayer.stutterStepMultiplier = 0f;
                        stutterStepped = true;
                        break;
                    }
                }
            }

            if (stutterStepped)
            {
                yield return Util.WaitForSeconds(0.1f, 0.1f);
            }
            else
            {
                yield return Util.WaitForSeconds(1f, 0.1f);
            }
        }
    }

    /// <summary>
    /// Every 3 to 5 seconds, looks for a live non-teammate within 2 units who is closer than half
    /// the distance to the current target. Example: a target 6 units away and a player 1.5 units
    /// away gives 1.5 &lt; 3, so the bot switches. The switch is not forced, so the 3-second
    /// throttle applies.
    /// </summary>
    IEnumerator AntiPosse()
    {
        ColliderDictionaryManager dm = ColliderDictionaryManager.Instance;
        while (true)
        {
            yield return Util.WaitForSeconds(UnityEngine.Random.Range(3.0f, 5f), 1.5f);

            if (this == null || aiPlayer == null) yield break;

            if (target != null && target.IsAlive())
            {
                int numResults = Physics.OverlapSphereNonAlloc(transform.position, 2f, colliderArray_antiPosse, targetMask, QueryTriggerInteraction.Ignore);
                if (numResults > colliderArray_antiPosse.Length) numResults = colliderArray_antiPosse.Length;
                for (int i = 0; i < numResults; i++)
                {
                    NetworkedPlayer player;
                    if (dm.TryGet<NetworkedPlayer>(colliderArray_antiPosse[i], out player))
                    {
                        if (player != null && player != aiPlayer && player.IsAlive() && Vector3.Distance(transform.position, player.transform.position) < 0.5f * Vector3.Distance(transform.position, target.transform.position))
                        {
                            if (aiPlayer != null && aiPlayer.IsTeammate(player)) continue;
                            SetTarget(player);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True only when the chosen pickup is a dinosaur.
    /// </summary>
    public bool TargetingDino()
    {
        if (targetPickup == null) return false;
        return targetPickup.GetWorldDinosaur() != null;
    }

    /// <summary>
    /// Walks to targetPickup, performs the pickup over the network, then enters postLoot. It gives
    /// up to returnState (or to wander) if the pickup disappears, is hidden or leaves the play
    /// area, and to wander if the bot mounts a dinosaur on the way.
    /// </summary>
    IEnumerator Loot()
    {

        // Quit if the target pickup is null or is out of area
        if (targetPickup == null || targetPickup.IsHidden() || !PlayAreaWall.IsInArea(targetPickup.GetPosition()))
        {
            targetPickup = null;
            state = returnState;
            yield break;
        }

        // Aim at the pickup and set the destination
        if (aiPlayer != null)
        {
            aiPlayer.SetDestination(targetPickup.GetPosition());
        }
        else
        {
            yield break;
        }

        // Wait until we get close or the pickup is removed or gone
        while (this != null && (transform.position - targetPickup.GetPosition()).sqrMagnitude > 1)
        {
            if (aiPlayer != null
                && aiPlayer.IsOnDino()) // Get off dinos
            {
                targetPickup = null;
                state = wanderState;
                yield break;
            }

            if (targetPickup == null || targetPickup.IsHidden() || !PlayAreaWall.IsInArea(targetPickup.GetPosition()))
            {
                if (returnState != null) state = returnState;
                else state = wanderState;
                yield break;
            }

            yield return Util.WaitForSeconds(0.1f, 0.1f);
        }

        // Even after arriving, the pickup must still exist and be visible, or the bot falls
        // through to wander.
        if (this != null && targetPickup != null && !targetPickup.IsHidden() && (transform.position - targetPickup.GetPosition()).sqrMagnitude <= 1)
        {
            pickingUp = true;
            aiPlayer.SetDestination(this.transform.position);
            yield return Util.WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f), 0.5f);
            WorldPickup worldPickup = targetPickup.GetWorldPickup();
            if (worldPickup != null)
            {
                // The pickup animation is sent to all clients; a weapon gets the gun animation and
                // anything else gets the other one.
                aiPlayer.photonView.RPC(worldPickup is WeaponPickup ? "PickupGunAnim" : "PickupOtherAnim", PhotonTargets.All);
            }

            yield return Util.WaitForSeconds(0.5f, 0.1f);

            if (worldPickup != null && worldPickup.photonView != null)
            {
                // For a crate, ammo is taken first. A gunless bot then claims the first weapon
                // that is not a punch weapon, and otherwise the first item in the crate is
                // claimed. The claims go to the master client.
                if (worldPickup is CratePickup)
                {
                    bool gunPickup = false;
                    aiPlayer.TryGetAmmo((CratePickup)worldPickup);
                    if (aiPlayer.NeedsGun())
                    {
                        foreach (WorldPickup wp in ((CratePickup)worldPickup).contents)
                        {
                            if (wp is WeaponPickup)
                            {
                                if (((WeaponPickup)wp).gunDescriptor != null && ((WeaponPickup)wp).gunDescriptor.type != GunType.Punch)
                                {
                                    wp.photonView.RPC("PickUp", PhotonTargets.MasterClient, aiPlayer.photonView.viewID);
                                    gunPickup = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (!gunPickup && ((CratePickup)worldPickup).contents.Count > 0)
                    {
                        ((CratePickup)worldPickup).contents[0].photonView.RPC("PickUp", PhotonTargets.MasterClient, aiPlayer.photonView.viewID);
                    }
                }
                else worldPickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, aiPlayer.photonView.viewID);
            }

            yield return Util.WaitForSeconds(0.5f, 0.1f);
            // Hands over to the post-loot pause, which later resumes returnState.
            state = postLootState;
            pickingUp = false;
            yield break;
        }

        state = wanderState;
    }

    /// <summary>
    /// Scans 10 units for the closest suitable pickup and switches to looting it. With findGun, it
    /// goes to lootGun and returns to wander afterwards. Otherwise it goes to loot and returns to
    /// the current state. The loop condition makes singleIteration run exactly once: loop is true
    /// on entry and cleared inside the body.
    /// </summary>
    IEnumerator LookForPickups(bool findGun = false, bool singleIteration = false)
    {
        if (aiPlayer != null && aiPlayer.IsOnDino()) yield break; // Don't bother looking

        bool loop = true;

        while (!singleIteration || loop)
        {
            loop = false;
            if (aiPlayer == null) yield break;
            if (aiPlayer.IsOnDino()) yield break;
            IWorldPickup closestPickup = null;
            float closestDistance = Mathf.Infinity;
            int numResults = Physics.OverlapSphereNonAlloc(transform.position, 10f, colliderArray_lookForPickups, pickupsMask);
            if (numResults > colliderArray_lookForPickups.Length) numResults = colliderArray_lookForPickups.Length;
            for (int i = 0; i < numResults; i++)
            {
                IWorldPickup ip;
                if (Arena.TryGetIWorldPickupFromCollider(colliderArray_lookForPickups[i], out ip) && ip != null)
                {
                    // In gun mode, the only candidates are visible weapons of a needed type,
                    // crates holding a needed gun, and dinosaurs while wantsDino is true and
                    // noDinosUntil has passed. Everything else is skipped, and the play-area check
                    // is not applied.
                    if (findGun)
                    {
                        WeaponPickup wp = ip as WeaponPickup;
                        CratePickup cp = ip as CratePickup;
                        WorldDinosaur wdp = ip as WorldDinosaur;
                        if (wdp != null && Time.time <= noDinosUntil)
                        {
                            Util.LogFormat("NO DINOS UNTIL");
                            continue;
                        }

                        bool gunOfNeededType = false;

                        if (wp != null)
                        {
                            if (wp.IsHidden() || !aiPlayer.NeedsGunType(wp.GetGunType())) continue;
                            ip = wp;
                            gunOfNeededType = true;
                        }
                        if (cp != null)
                        {
                            if (cp.IsHidden() || !aiPlayer.NeedsGunFromCrate(cp)) continue;
                            ip = cp;
                            gunOfNeededType = true;
                        }
                        if (wdp != null)
                        {
                            if (wdp.IsHidden() || aiPlayer.IsOnDino() || !wantsDino) continue;
                            ip = wdp;
                            gunOfNeededType = true;
                        }

                        if (!gunOfNeededType) continue;
                    }

                    else
                    {
                        // In ordinary mode, a pickup must be visible, worthwhile for this bot's
                        // lootiness and inside the play area.
                        if (ip == null || ip.IsHidden() || !aiPlayer.IsPickupWorthwhile(ip, lootiness) || !PlayAreaWall.IsInArea(ip.GetPosition())) continue;
                    }

                    if (ip != null)
                    {
                        float dist = (ip.GetPosition() - transform.position).sqrMagnitude;
                        if (dist < closestDistance)
                        {
                            closestPickup = ip;
                            closestDistance = dist;
                        }
                    }
                }
            }

            if (closestPickup != null)
            {
                targetPickup = closestPickup;
                if (findGun)
                {
                    returnState = wanderState;
                    state = lootGunState;
                }
                else
                {
                    returnState = state;
                    state = lootState;
                }
            }
            // Waits 2 to 3 seconds before the next scan, or before ending in single-iteration
            // mode.
            yield return Util.WaitForSeconds(UnityEngine.Random.Range(2f, 3f), 0.5f);
        }
    }

    /// <summary>
    /// Every 1 to 2 seconds, checks whether the player has left the play area. If so, it sets
    /// wander, which heads for the nearest wander node, and the job ends.
    /// </summary>
    IEnumerator KeepInPlayZone()
    {
        while (true)
        {
            yield return Util.WaitForSeconds(UnityEngine.Random.Range(1f, 2f), 0.5f);

            if (aiPlayer == null) yield break;

            if (!PlayAreaWall.IsInArea(aiPlayer.transform.position))
            {
                state = wanderState;
                yield break;
            }
        }
    }

    /// <summary>
    /// Runs while health stays at or below fleeThreshold and for at most 6 to 10 seconds. Each pass
    /// sums the offsets to every live player within 10 units, with no teammate filter, and heads 20
    /// units the opposite way. Example: one player 4 units east gives a destination 20 units west,
    /// clamped into the play area.
    /// </summary>
    IEnumerator Flee()
    {
        float endTime = Time.time + UnityEngine.Random.Range(6f, 10f);
        float lastDangerousTime = Time.time;
        ColliderDictionaryManager dm = ColliderDictionaryManager.Instance;

        while (aiPlayer != null && aiPlayer.health / aiPlayer.maxHealth <= fleeThreshold && Time.time < endTime)
        {
            if (aiPlayer == null) yield break;

            Vector3 vecToPlayers = Vector3.zero;
            int numPlayers = 0;

            int numResults = Physics.OverlapSphereNonAlloc(transform.position, 10f, colliderArray_flee, targetMask);
            if (numResults > colliderArray_flee.Length) numResults = colliderArray_flee.Length;
            for (int i = 0; i < numResults; i++)
            {
                NetworkedPlayer np;
                if (dm.TryGet<NetworkedPlayer>(colliderArray_flee[i], out np))
                {
                    if (np == null || np == aiPlayer || !np.IsAlive() || np.isDead) continue;

                    vecToPlayers += np.transform.position - transform.position;
                    numPlayers++;
                }
            }

            if (numPlayers > 0)
            {
                NavMeshHit samplePoint;
                // If the nearest navmesh point lies more than 15 units from the ideal escape
                // point, a random direction at 20 units is used instead.
                if (NavMeshHandler.SamplePosition(FilteredPosition(transform.position - vecToPlayers.normalized * 20f), out samplePoint, 20f, aiPlayer.navGroup))
                {
                    if (Vector3.Distance(transform.position - vecToPlayers.normalized * 20f, samplePoint.position) > 15f)
                    {
                        aiPlayer.SetDestination(FilteredPosition(transform.position + Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * vecToPlayers.normalized * 20f));
                    }
                    else
                    {
                        aiPlayer.SetDestination(FilteredPosition(transform.position - vecToPlayers.normalized * 20f));
                    }
                }
                else
                {
                    aiPlayer.SetDestination(FilteredPosition(transform.position - vecToPlayers.normalized * 20f));
                }

                lastDangerousTime = Time.time;
            }
            else if (Time.time - lastDangerousTime > 5f)
            {
                nextFlee = Time.time + UnityEngine.Random.Range(1f, 3f);
                state = wanderState;
            }

            yield return Util.WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.5f), 0.5f);
        }

        // A normal end leaves a 3 to 5 second cooldown during which flee decisions become
        // retreats.
        nextFlee = Time.time + UnityEngine.Random.Range(3f, 5f);
        state = wanderState;
    }

    /// <summary>
    /// Clamps any computed destination into the play area through PlayAreaWall.ClosestInside.
    /// </summary>
    Vector3 FilteredPosition(Vector3 position, bool safeZoneOnly = false)
    {
        return PlayAreaWall.ClosestInside(position, safeZoneOnly);
    }

    /// <summary>
    /// Aims 15 units from the target, along the line from the target through the bot. Example:
    /// target at the origin and bot at (3,0,4) gives (9,0,12) before clamping. A zero offset gets a
    /// random direction, and a missing or dead target sends the bot to wander.
    /// </summary>
    IEnumerator KeepAwayFromTarget()
    {
        while (true)
        {
            if (this == null || aiPlayer == null) yield break;
            if (target == null || !target.IsAlive())
            {
                state = wanderState;
                yield break;
            }
            Vector3 difference = transform.position - target.transform.position;
            if (difference.magnitude == 0) difference = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * Vector3.forward;
            aiPlayer.SetDestination(FilteredPosition(target.transform.position + difference.normalized * 15));
            yield return Util.WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f), 0.5f);
        }
    }

    /// <summary>
    /// Waits first and then calls the action, forever. When the two bounds are equal, the fixed
    /// period is used without a random roll.
    /// </summary>
    IEnumerator DoPeriodically(float minPeriod, float maxPeriod, Action onPeriod)
    {
        while (true)
        {
            yield return Util.WaitForSeconds(minPeriod == maxPeriod ? minPeriod : UnityEngine.Random.Range(minPeriod, maxPeriod), 0.5f);
            if (onPeriod != null) onPeriod();
        }
    }

    /// <summary>
    /// Keeps the bot inside a band around a preferred range from the target, re-aiming only when it
    /// drifts out. On a dinosaur the band is 0.7 to 1.2 times the dino distance. On foot with a
    /// ranged weapon it is 0.7 to 1.2 times preferredDistance; for example, 5 gives 3.5 to 6. In
    /// melee range d, the band is 0.5d to d with an aim of 0.7d. The job ends when the target
    /// becomes null.
    /// </summary>
    IEnumerator KeepPreferredDistance()
    {
        while (true)
        {
            if (this == null || aiPlayer == null || target == null) yield break;

            float pDist;
            float pDistMin;
            float pDistMax;

            if (aiPlayer.IsOnDino())
            {
                pDist = aiPlayer.PreferredDinoDistance();
                pDistMin = 0.7f * pDist;
                pDistMax = 1.2f * pDist;
                // With no hit for more than 5 seconds and no shot since the same limit, it picks a
                // random point around the target at pDistMax.
                if (Time.time - lastHit > 5f && Time.time > lastShootTime + 5f)
                {
                    aiPlayer.SetDestination(FilteredPosition(target.transform.position + Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * Vector3.forward * pDistMax));
                }
                else
                {
                    Vector3 difference = transform.position - target.transform.position;
                    float distance = difference.magnitude;
                    if (distance < pDistMin || distance > pDistMax) aiPlayer.SetDestination(
                        FilteredPosition(target.transform.position + Quaternion.Euler(0, UnityEngine.Random.Range(-15f, 15f), 0) * difference.normalized * pDist));
                }
            }

            else
            {
                if (!aiPlayer.MeleeDistance(out pDist))
                {
                    pDist = preferredDistance;
                    pDistMax = pDist * 1.2f;
                    pDistMin = pDist * 0.7f;
                }
                else
                {
                    pDistMax = pDist;
                    pDistMin = pDist * 0.5f;
                    pDist = pDist * 0.7f;
                }

                // On foot the idle rule moves to a random point 2.5 units from the target instead.
                if (Time.time - lastHit > 5f && Time.time > lastShootTime + 5f)
                {
                    aiPlayer.SetDestination(FilteredPosition(target.transform.position + Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * Vector3.forward * 2.5f));
                }
                else
                {
                    Vector3 difference = transform.position - target.transform.position;
                    float distance = difference.magnitude;
                    if (distance < pDistMin || distance > pDistMax)
                    {
                        // Within 0.8 units, the direction from the target is replaced by a random
                        // one before normalizing.
                        if (distance <= 0.8f) difference = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * Vector3.forward;
                        aiPlayer.SetDestination(
                            FilteredPosition(target.transform.position + Quaternion.Euler(0, UnityEngine.Random.Range(-15f, 15f), 0) * difference.normalized * pDist));
                    }
                }
            }

            yield return Util.WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f), 0.5f);
        }

    }

    /// <summary>
    /// Like KeepPreferredDistance on foot, but always closes to melee range, or 2 units when
    /// MeleeDistance reports false. The band is 0.7 to 1.2 of that, so 2 gives 1.4 to 2.4. The job
    /// ends when the target is lost.
    /// </summary>
    IEnumerator CloseDistance()
    {
        while (aiPlayer != null && target != null)
        {
            if (this == null || aiPlayer == null || target == null) yield break;

            float closedDistance;
            if (!aiPlayer.MeleeDistance(out closedDistance))
            {
                closedDistance = 2f;
            }

            if (Time.time - lastHit > 5f && Time.time > lastShootTime + 5f)
            {
                aiPlayer.SetDestination(FilteredPosition(target.transform.position + Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * Vector3.forward * 2.5f));
            }
            else
            {
                Vector3 difference = transform.position - target.transform.position;
                float distance = difference.magnitude;
                if (distance < closedDistance * 0.7f || distance > closedDistance * 1.2f)
                {
                    if (distance <= 0.8f) difference = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * Vector3.forward;
                    aiPlayer.SetDestination(
                        FilteredPosition(target.transform.position + Quaternion.Euler(0, UnityEngine.Random.Range(-15f, 15f), 0) * difference.normalized * closedDistance));
                }
            }

            yield return Util.WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f), 0.5f);
        }

    }

    /// <summary>
    /// Every 1 to 2 seconds, picks a fresh random point around the target at melee range, or at 2
    /// units.
    /// </summary>
    IEnumerator BerzerkDistance()
    {
        while (aiPlayer != null && target != null)
        {
            if (this == null || aiPlayer == null || target == null) yield break;

            float berzerkDistance;
            if (!aiPlayer.MeleeDistance(out berzerkDistance))
            {
                berzerkDistance = 2f;
            }

            aiPlayer.SetDestination(FilteredPosition(target.transform.position + Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * Vector3.forward * berzerkDistance));

            yield return Util.WaitForSeconds(UnityEngine.Random.Range(1f, 2f), 0.5f);
        }

    }

    /// <summary>
    /// Walks the arena's wander loop in one direction, chosen by a coin flip. It starts at the
    /// nearest node and advances once within 10 units of the current node (squared distance 100),
    /// but not while on an off-mesh link. A missing next node sends the bot to center.
    /// </summary>
    IEnumerator Wander()
    {
        if (aiPlayer == null) yield break;

        bool forwards = UnityEngine.Random.Range(0, 2) == 0;

        //get the wander loop
        AIWanderLoop wl = Arena.Current().AiWanderLoop();
        if (wl == null) yield break;

        //find the nearest node
        Transform wanderTarget = wl.NearestNode(this.transform.position, conservativeZonePlayer);
        if (wanderTarget == null) yield break;
        aiPlayer.SetDestination(wanderTarget.position);

        while (true)
        {
            if (aiPlayer == null) yield break;

            if (wanderTarget != null && (wanderTarget.position - transform.position).sqrMagnitude <= 100f && aiPlayer.navAgent != null && !aiPlayer.navAgent.isOnOffMeshLink)
            {

                if (forwards)
                {
                    wanderTarget = wl.NextNode(wanderTarget, conservativeZonePlayer);
                }
                else
                {
                    wanderTarget = wl.PreviousNode(wanderTarget, conservativeZonePlayer);
                }

                if (wanderTarget != null)
                {
                    aiPlayer.SetDestination(wanderTarget.position);
                }
            }

            if (wanderTarget == null)
            {
                state = centerState;
                yield break;
            }

            // Checks node progress every 2 to 2.25 seconds.
            yield return Util.WaitForSeconds(UnityEngine.Random.Range(2f, 2.25f), 0.1f);
        }

    }

    /// <summary>
    /// Every 0.5 to 1.5 seconds, force-sets the closest live non-teammate within 10 units and runs
    /// onComplete. The callback repeats on every scan that finds someone, even if the state does
    /// not change.
    /// </summary>
    IEnumerator WatchForTargets(Action onComplete)
    {
        ColliderDictionaryManager dm = ColliderDictionaryManager.Instance;
        while (true)
        {
            if (aiPlayer == null) yield break;
            NetworkedPlayer closestPlayer = null;
            float closestDistance = Mathf.Infinity;
            int numResults = Physics.OverlapSphereNonAlloc(transform.position, 10f, colliderArray_watchForTargets, targetMask);
            if (numResults > colliderArray_watchForTargets.Length) numResults = colliderArray_watchForTargets.Length;
            for (int i = 0; i < numResults; i++)
            {
                NetworkedPlayer np;
                if (dm.TryGet<NetworkedPlayer>(colliderArray_watchForTargets[i], out np))
                {
                    if (np == null || np == aiPlayer || !np.IsAlive() || np.isDead || np.IsTeammate(aiPlayer)) continue;
                    float dist = (np.transform.position - transform.position).sqrMagnitude;
                    if (dist < closestDistance)
                    {
                        closestPlayer = np;
                        closestDistance = dist;
                    }
                }
            }
            if (closestPlayer != null)
            {
                SetTarget(closestPlayer, true);
                if (onComplete != null) onComplete();
            }
            yield return Util.WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.5f), 0.5f);
        }
    }

    /// <summary>
    /// Runs the action once after the wait; the job then ends.
    /// </summary>
    IEnumerator WaitThenDo(float waitTime, Action action)
    {
        yield return Util.WaitForSeconds(waitTime, 1f);
        if (action != null) action();
    }

    /// <summary>
    /// Every 3 seconds, compares the position with the last check. An exact match while the bot is
    /// alive counts as stuck, and it moves to retreat when there is a target and to wander
    /// otherwise.
    /// </summary>
    IEnumerator MovementFailsafe()
    {

        if (this == null || this.transform == null) yield break;

        Vector3 lastCheckedPos = transform.position;
        while (true)
        {
            yield return Util.WaitForSeconds(3, 0.1f);

            if (this == null || aiPlayer == null) yield break;

            if (lastCheckedPos == transform.position && aiPlayer != null && aiPlayer.IsAlive())
            {
                if (target != null)
                {
                    state = retreatState;
                }
                else state = wanderState;
            }
            lastCheckedPos = transform.position;
        }
    }

    /// <summary>
    /// Every 3 to 8 seconds, dismounts a dinosaur that is having trouble pathing, and blocks
    /// dinosaur pickups for the next 10 seconds.
    /// </summary>
    IEnumerator DinoDismount()
    {
        while (true)
        {
            yield return Util.WaitForSeconds(UnityEngine.Random.Range(3f, 8f), 2f);

            if (aiPlayer != null && aiPlayer.IsOnDino() && aiPlayer.HavingTroublePathing())
            {
                aiPlayer.DoDinoDismount();
                noDinosUntil = Time.time + 10;
            }
        }
    }

    /// <summary>
    /// Re-rolls a 50% wish for a dinosaur every 3 to 15 seconds.
    /// </summary>
    IEnumerator DinoDesire()
    {
        while (true)
        {
            wantsDino = UnityEngine.Random.Range(0, 2) == 0;
            yield return Util.WaitForSeconds(UnityEngine.Random.Range(3f, 15f), 3f);
        }
    }

    /// <summary>
    /// Checks every frame so a movement lock is picked up immediately from any other state.
    /// </summary>
    IEnumerator WaitForLock()
    {
        while (true)
        {
            if (state != lockedState && aiPlayer != null && aiPlayer.MovementLocked())
            {
                state = lockedState;
            }
            yield return null;
        }
    }



}
