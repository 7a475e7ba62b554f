using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using Photon;

public class AIPlayer : NetworkedPlayer {
    private float fireDelay;
    
    [SerializeField]
    private string state;

    [SerializeField]
    private float maxAimOffset;
    
    [SerializeField]
    private float aimOffsetChangeSpeed;

    [SerializeField]
    private float behaviour;

    [SerializeField]
    private LineRenderer destLR;

    [SerializeField]
    private AIController aiController;

    [SerializeField]
    private LayerMask playerMask;

    private int regularNavMask;

    private int pickupsNavMask;

    public string fakeName;

    [HideInInspector]
    public NavMeshAgent navAgent;

    [SerializeField]
    private bool violentOffScreen;

    private float violentOffScreenStart;

    private float fullViolenceTime;

    private float violentOffScreenThreshold;

    public bool nearRealPeople;

    public bool spectated;
    
    public void SetStateString(string str) {
        state = str;
    }

    protected override void SetNavRadius(float radius) {
        if (navAgent != null) {
            navAgent.radius = radius;
        }
        navRadius = radius;
        UpdateRadius(radius);
    }

    protected override void SetNavGroup(E_NAV_GROUP grp) {
        base.SetNavGroup(grp);

        if (navAgent != null) {
            navAgent.areaMask = NavMeshHandler.AreaMask(navGroup);
        }
    }

    [PunRPC]
    private void MarkSpectated() {
        spectated = true;
    }

    public NetworkedPlayer GetNearestEnemy() {
        return MatchManager.Instance().GetNearestEnemy(this);
    }
    
    private float FireDelay() {
        if (currentWeaponDescriptor == meleeDescriptor) {
            return 0f;
        }
        return fireDelay;
    }

    private const string prefabPath = "Prefabs/AIPlayer";

    public static NetworkedPlayer Create(bool start = false) {
        if (!PhotonNetwork.isMasterClient) {
            return null;
        }

        Vector3 spawnPos = Vector3.zero;
        NavMeshHit hit;
        if (NavMeshHandler.SamplePosition(spawnPos, out hit, float.PositiveInfinity, E_NAV_GROUP.SMALL)) {
            spawnPos = hit.position;
        }
        GameObject player = PhotonNetwork.InstantiateSceneObject(prefabPath, spawnPos, Quaternion.identity, 0, new object[] { });
        AIPlayer aiPlayer = player.GetComponent<AIPlayer>();
        aiPlayer.hasSpawned = false;
        aiPlayer.fireEffect.isAuthority = true;

        aiPlayer.navAgent = player.GetComponent<NavMeshAgent>();
        if (aiPlayer.navAgent != null) {
            aiPlayer.navAgent.enabled = true;
            aiPlayer.navAgent.updatePosition = aiPlayer.navAgent.updateRotation = false;
        }

        aiPlayer.aiController.enabled = true;
        
        NetworkedPlayer networkedPlayer = player.GetComponent<NetworkedPlayer>();
        if (networkedPlayer.photonView.isMine) {
           Vector2 randomSpot = new Vector2(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
           networkedPlayer.SetSpawnPosition(Arena.Current().NormalizedPositionToWalkablePosition(randomSpot, out randomSpot, E_NAV_GROUP.SMALL));
        }

        string playerSetupInfo = JsonUtility.ToJson(new PlayerSetupInfo() {
            headId = PrefabFactory.Instance.RandomHeadPrefabId(),
            name = GameController.RandomName(true),
        });
        networkedPlayer.photonView.RPC("SetUpPlayer", PhotonTargets.All, playerSetupInfo, false);
        PhotonNetwork.SendOutgoingCommands();

        MatchManager.Instance().photonView.RPC("UpdateMatchScoreboard",
                    PhotonTargets.All,
                    0,
                    PhotonNetwork.player,
                    aiPlayer.AiPhotonViewId(),
                    0,
                    0,
                    0);
        networkedPlayer.MakeDrops();
        return networkedPlayer;
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
        if (photonView.isMine) {
            string playerSetupInfo = JsonUtility.ToJson(new PlayerSetupInfo() {
                headId = headId,
                name = fakeName,
            });
            photonView.RPC("SetUpPlayer", newPlayer, playerSetupInfo, IsAlive());
        }
        base.OnPhotonPlayerConnected(newPlayer);
    }
    public override void OnMasterClientSwitched(PhotonPlayer newMaster) {
        if (PhotonNetwork.player == newMaster) {
            fireEffect.isAuthority = true;
            navAgent = GetComponent<NavMeshAgent>();
            if (navAgent != null) {
                navAgent.enabled = true;
                navAgent.updatePosition = navAgent.updateRotation = false;
            }
            if (aiController != null) {
                aiController.enabled = true;
            }
        } else {
            fireEffect.isAuthority = false;
            navAgent = GetComponent<NavMeshAgent>();
            if (navAgent != null) {
                navAgent.enabled = false;
            }
            if (aiController != null) {
                aiController.enabled = false;
            }
        }
        SetDino(currentDino);
    }

    private IEnumerator WaitThenDestroyOnceMaster() {
        while (this != null
            && gameObject != null
            && photonView != null
            && (!photonView.isMine || !PhotonNetwork.isMasterClient)) {
            yield return null;
        }
        if (this != null
            && gameObject != null
            && photonView != null) {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    public void WaitThenDestroy(float waitTime) {
        StartCoroutine(WaitThenDestroyCR(waitTime));
    }

    private IEnumerator WaitThenDestroyCR(float waitTime) {
        yield return Util.WaitForSeconds(waitTime, 0.1f);
        PhotonNetwork.Destroy(gameObject);
    }

    public bool IsFiring() {
        if (fireEffect == null) {
            return false;
        }
        return fireEffect.IsPlaying();
    }

    [PunRPC]
    protected override void HitCheck(float damage, Vector3 hitPosition, Vector3 hitDirection, int shooterId, int shooterAiPhotonViewId, Weapon.Effect weaponEffect) {

        if (ArMatchManager.inArMode) {
            damage *= 1f;
        }

        base.HitCheck(damage, hitPosition, hitDirection, shooterId, shooterAiPhotonViewId, weaponEffect);
        
        if (isDead) {
            return;
        }
        
        if (aiController != null) {
            PhotonView shooter = PhotonView.Find(shooterId);
            NetworkedPlayer shooterPlayer;

            if (shooter != null && NetworkedPlayer.TryGetFromPhotonView(shooter, out shooterPlayer) && shooterPlayer != null) {
                aiController.Hit(shooterPlayer);
            }
        }
    }

    [PunRPC]
    protected override void MeleeHitCheck(float damage, Vector3 hitPosition, Vector3 hitDirection, int shooterId, int shooterAiPhotonViewId, int effectType, Weapon.Effect weaponEffect) {

        if (ArMatchManager.inArMode) {
            damage *= 1f;
        }

        base.MeleeHitCheck(damage, hitPosition, hitDirection, shooterId, shooterAiPhotonViewId, effectType, weaponEffect);
        
        if (isDead) {
            return;
        }
        
        if (aiController != null) {
            PhotonView shooter = PhotonView.Find(shooterId);
            NetworkedPlayer shooterPlayer;

            if (shooter != null && NetworkedPlayer.TryGetFromPhotonView(shooter, out shooterPlayer) && shooterPlayer != null) {
                aiController.Hit(shooterPlayer);
            }
        }
    }

    protected override void Awake() {
        modifiedRunSpeed = runSpeed;
        DontDestroyOnLoad(gameObject);
        Hide();
        pickupsNavMask = -1;
        regularNavMask = pickupsNavMask ^ (1 << NavMesh.GetAreaFromName("Pickups"));
    }
    
    private Job easyPauseJob;
    
    private bool easyPause;

    private bool Violent() {
        if (GameController.difficulty == Difficulty.EASY &&
            aiController != null &&
            aiController.target != null &&
            aiController.target.AiPhotonViewId() < 0) {
            if (easyPauseJob == null) {
                easyPauseJob = new Job(EasyPauseCycle(), true);
            }
            if (easyPause) {
                return false;
            }
        }
        if (nearRealPeople
            ||  ViolentOffScreen()
            || (aiController != null && aiController.target != null && aiController.target is AIPlayer && ((AIPlayer) aiController.target).ViolentOffScreen())) {
            return true;
        }
        return false;
    }

    private IEnumerator EasyPauseCycle() {
        while (true) {
            yield return Util.WaitForSeconds(fireDelay + UnityEngine.Random.Range(0.5f, 2f), 0.5f);
            easyPause = true;
            yield return Util.WaitForSeconds(UnityEngine.Random.Range(0f, 2f), 1f);
            easyPause = false;
        }
    }

    bool inTeamMode;

    bool checkedTeamMode;

    [SerializeField]
    private Material unlitMaterial;

    private bool ViolentOffScreen() {
        
        if (!checkedTeamMode) {
            inTeamMode = MatchManager.Instance().gameType == GameType.DUO || MatchManager.Instance().gameType == GameType.SQUAD;
            checkedTeamMode = true;
        }

        if (inTeamMode) {  // In team games, AI will always play aggressively, because real players play that way also.
            return true;
        }

        if (violentOffScreen == false) {
            violentOffScreen = violentOffScreenThreshold < Mathf.Lerp(0.5f, 1f, Mathf.InverseLerp(violentOffScreenStart, fullViolenceTime, Time.time));
        }
        return violentOffScreen;
    }

    private float nextCheckForRealPeople;

    private Collider[] realPeopleColliders;

    private NetworkedPlayer realPerson;

    // A real player within 20 units, the reach within which a bot answers a hit (AIController), counts as near.
    private float realPeopleSqrDist = 20f * 20f;

    private float nextMoveTime;
    private bool isStopped = false;
    private bool cancelOffMeshLink = false;
    private float lastFiring;

    [SerializeField]
    private float avgTravel;

    private float nextBestWeaponCheck;

    private float sqrMag;

    private float pauseFiringUntil;

    private float fireIntentStart;

    Vector3 lastOffMeshEndPos;

    private Vector3 smoothedTarget;

    private float smoothSpeed;

    private float smoothTimeOffset;

    private float smoothPerlinOffset;

    private float aimStrength;

    private float surfaceCheckCadence;

    private float nextSurfaceCheck;

    private NavMeshHit surfaceHit;

    private Vector3 lastAiPosition;

    [HideInInspector]
    public float stutterStepMultiplier;

    private bool isMelee;

    private float actualRange;

    private Quaternion noAimRotation;

    private bool firstNavOp;

    private void Start() {
        if (navAgent != null) {
            navAgent.areaMask = NavMeshHandler.AreaMask(navGroup);
        }

        if(!photonViewDictionary.ContainsKey(photonView)) {
            photonViewDictionary.Add(photonView, this);
        }

        MatchManager.Instance().AddNetworkedPlayer(this);
        DieStuff(false);
        surfaceCheckCadence = UnityEngine.Random.Range(0.25f, 0.3f);

        switch (GameController.difficulty) {
            case Difficulty.EASY: {
                    aimStrength = 0.9f;
                    healThreshold = 0.3f;
                    fireDelay = 2f;
                    break;
                }
            case Difficulty.MEDIUM: {
                    aimStrength = 1f;
                    healThreshold = 0.6f;
                    fireDelay = 1f;
                    break;
                }
            case Difficulty.HARD: {
                    aimStrength = 2f;
                    healThreshold = 0.8f;
                    fireDelay = 0.5f;
                    break;
                }
            default: {
                    aimStrength = 12f;
                    healThreshold = 0.8f;
                    fireDelay = 0f;
                    break;
                }
        }
        violentOffScreenThreshold = UnityEngine.Random.value;
        violentOffScreenStart = Time.time;
        fullViolenceTime = violentOffScreenStart + 210; // 3.5 minutes.
        if (MatchManager.isInTutorial == false) {
            StartCoroutine(CleanupLoop());
        }
    }

    private IEnumerator CleanupLoop() {
        bool matchHasStarted = false;
        while (true) {
            if (photonView == null || photonView.isMine == false) {
                yield return Util.WaitForSeconds(5f, 0.1f);
                continue;
            } else if (matchHasStarted == false) {
                matchHasStarted = MatchManager.Instance() != null && MatchManager.Instance().MatchStarted();
                yield return Util.WaitForSeconds(5f, 0.1f);
            } else if (matchHasStarted == true) {
                if (!hasSpawned && !isDead) {
                    photonView.RPC("Die", PhotonTargets.All, Vector3.down, 0f);
                    yield return Util.WaitForSeconds(5f, 0.1f);
                } else {
                    yield break;
                }
            }
        }
    }

    protected override void Update() {
        #if DEDICATED_SERVER
        return;
        #endif

        TryRegisterAsMyTeammate();
        TryShowTeamSpawn();
        if (!IsAlive()) return;

        UpdateFootstepSurface(true);

        if (photonView.isMine) {
            avgDmg = Mathf.MoveTowards(avgDmg, 0f, dmgFalloff * Time.deltaTime);
            UpdateRunSpeed();
            CheckForRealPeople();
            ProcessPlayArea();
            AIMovement();
            ProcessHealth();
        } else {
            SyncedMovement();
        }

        PosePlayer();
        AimUpOrDown();
    }

    private void CheckForRealPeople() {
        if (Time.time >= nextCheckForRealPeople) {
            nearRealPeople = false; // Double-check that we are near real people right now.
            foreach(NetworkedPlayer networkedPlayer in MatchManager.Instance().NetworkedPlayers()) {
                if (networkedPlayer != null && networkedPlayer.AiPhotonViewId() < 0 && networkedPlayer.IsAlive() && Vector3.SqrMagnitude(networkedPlayer.transform.position - transform.position) < realPeopleSqrDist) {
                    nearRealPeople = true;
                    break;
                }
            }
            nextCheckForRealPeople = Time.time + UnityEngine.Random.Range(1f, 2f);
        }
    }

    protected override void Spawn() {
        base.Spawn();
        if (PhotonNetwork.isMasterClient && navAgent != null) {
            navAgent.enabled = true;
            navAgent.Warp(transform.position);
        }
    }

    public void SetDestination(Vector3 destination) {
        if (MovementLocked()) {
            if (navAgent != null) {
                navAgent.ResetPath();
            }
            return;
        }
        if (navAgent != null && navAgent.isActiveAndEnabled && navAgent.isOnNavMesh) {
            if (navAgent.isOnOffMeshLink) {
                cancelOffMeshLink = true;
            }
            navAgent.destination = destination;
        }
    }

    public bool HavingTroublePathing() {
        if (navAgent != null && navAgent.isActiveAndEnabled && navAgent.isOnNavMesh) {
            if (navAgent.pathStatus != NavMeshPathStatus.PathComplete
                || (Time.time > lastFiring + 5f && avgTravel < 0.01f)
                ) {
                return true;
            }
        }
        return false;
    }

    [PunRPC]
    protected void Remove() {
        if (PhotonNetwork.isMasterClient && this != null && this.photonView != null) {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    public void DoDie() {
        if (aiController != null) {
            aiController.Die();
        }
    }

    protected override void DieStuff(bool destroy = false) {
        base.DieStuff(destroy);
        if (navAgent != null) {
            navAgent.enabled = false;
        }
        if (destroy) {
            StartCoroutine(WaitThenDestroy());
        }
    }

    private IEnumerator WaitThenDestroy() {
        yield return Util.WaitForSeconds(3f, 0.1f);
        if (PhotonNetwork.isMasterClient && this != null && this.photonView != null) {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    public void ZeroSmoothedTarget() {
        if (body != null && body.bodyPivot != null) {
            smoothedTarget = (transform.position + (body.bodyPivot.forward.normalized * 6f));
        } else {
            smoothedTarget = (transform.position + (Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward * 6f));
        }
    }
    
    private void SelectBestWeapon() {
        if (Time.time >= nextBestWeaponCheck) {
            if (aiController.target != null) {
                sqrMag = Vector3.SqrMagnitude(transform.position - aiController.target.transform.position);
                if (sqrMag >= 4f) {
                    if (heavyDescriptor != null && heavyAmmo > 0) {
                        if (currentWeaponDescriptor != heavyDescriptor) {
                            SwitchToGun(Weapon.Type.HEAVY);
                        }
                    } else if (mediumDescriptor != null && mediumAmmo > 0) {
                        if (currentWeaponDescriptor != mediumDescriptor) {
                            SwitchToGun(Weapon.Type.MEDIUM);
                        }
                    } else if (lightDescriptor != null && lightAmmo > 0) {
                        if (currentWeaponDescriptor != lightDescriptor) {
                            SwitchToGun(Weapon.Type.LIGHT);
                        }
                    } else if (currentWeaponDescriptor != meleeDescriptor) {
                        SwitchToGun(Weapon.Type.MELEE);
                    }
                } else {
                    if (currentWeaponDescriptor != meleeDescriptor) {
                        SwitchToGun(Weapon.Type.MELEE);
                    }
                }
            } else if (heavyDescriptor != null && heavyAmmo > 0) {
                if (currentWeaponDescriptor != heavyDescriptor) {
                    SwitchToGun(Weapon.Type.HEAVY);
                }
            } else if (mediumDescriptor != null && mediumAmmo > 0) {
                if (currentWeaponDescriptor != mediumDescriptor) {
                    SwitchToGun(Weapon.Type.MEDIUM);
                }
            } else if (lightDescriptor != null && lightAmmo > 0) {
                if (currentWeaponDescriptor != lightDescriptor) {
                    SwitchToGun(Weapon.Type.LIGHT);
                }
            } else if (currentWeaponDescriptor != meleeDescriptor) {
                SwitchToGun(Weapon.Type.MELEE);
            }
            nextBestWeaponCheck = Time.time + UnityEngine.Random.Range(0.5f, 1f);
        }
    }
    
    public void PauseFiring() {
        pauseFiringUntil = Time.time + UnityEngine.Random.Range(0.1f, 0.3f);
    }
    
    private void AIMovement() {
#if !DEDICATED_SERVER
        if (navAgent != null && MovementLocked()) {
            navAgent.nextPosition = transform.position;
            navAgent.velocity = Vector3.zero;
            if (navAgent.destination != transform.position) {
                navAgent.destination = transform.position;
            }
            navAgent.speed = 0;
            return;
        }

        SelectBestWeapon();
        if (aiController == null || navAgent == null) {
            return;
        }

        lastAiPosition = transform.position;

        if (smoothTimeOffset == 0) {
            smoothTimeOffset = UnityEngine.Random.Range(0f, 100f);
        }
        if (smoothPerlinOffset == 0) {
            smoothPerlinOffset = UnityEngine.Random.Range(0f, 100f);
        }

        Vector3 nextPosition = navAgent.nextPosition;

        Vector3 positionDelta = nextPosition - transform.position;

        positionDelta.y = 0;
        if (firstNavOp && positionDelta == Vector3.zero) {
            Util.LogFormat("First nav op PositionDelta is zero");
        }
        avgTravel = Mathf.Lerp(avgTravel, positionDelta.magnitude, 0.5f);
        
        float rotationSpeed = 240;

        switch (GameController.difficulty) {
            case Difficulty.HARD:
                rotationSpeed *= 2;
                break;
            case Difficulty.PRO:
                rotationSpeed *= 4;
                break;
        }
        
        Quaternion bodyTargetRotation = positionDelta == Vector3.zero ? bodyRotation : Quaternion.LookRotation(positionDelta.normalized, Vector3.up);
        noAimRotation = bodyTargetRotation;
        bool isMovingAndAiming = false;
        navAgent.speed = SpeedMultiplier() * RunSpeed() * stutterStepMultiplier;
        if (stutterStepMultiplier != 1) {
            stutterStepMultiplier = Mathf.MoveTowards(stutterStepMultiplier, 1f, Time.deltaTime);
        }
        Vector2 directionToAttackDestination = Vector2.zero;

        if (aiController.target != null && aiController.target.IsAlive()) {
            smoothSpeed = Mathf.Lerp(0f, 10f, Mathf.InverseLerp(0f, 1f, Mathf.PerlinNoise(smoothPerlinOffset, Time.time + smoothTimeOffset)));
            smoothSpeed *= aimStrength;

            if (smoothSpeed >= 6f) {
                smoothedTarget = aiController.target.transform.position;
            } else {
                smoothedTarget = Vector3.Lerp(smoothedTarget, aiController.target.transform.position, smoothSpeed * Time.deltaTime);
            }

            Vector3 directionFromAiToAttackTarget = aiController.target.transform.position - transform.position;
            Vector3 directionFromAiToSmoothedVisualTarget = smoothedTarget - transform.position;
            
            float rangeToTarget = directionFromAiToAttackTarget.magnitude;

            directionFromAiToAttackTarget.y = 0f;

            isMelee = MeleeDistance(out actualRange);

            if (!isMelee) {
                actualRange = range;
            } else {
                actualRange *= 3f;
            }

            if (rangeToTarget < actualRange) {
                if (!Aimcast(transform.position + Vector3.up * 0.5f, directionFromAiToAttackTarget.normalized, rangeToTarget)) {
                    bodyTargetRotation = directionFromAiToSmoothedVisualTarget == Vector3.zero ? bodyRotation : Quaternion.LookRotation(directionFromAiToSmoothedVisualTarget.normalized, Vector3.up);
                    noAimRotation = bodyTargetRotation;
                    if (IsOnDino() && body != null && body.bodyPivot != null && Vector3.Angle(directionFromAiToAttackTarget, body.bodyPivot.forward) > 20f) {    // Dinosaurs must body-track the player in order to attack.
                        directionToAttackDestination = Vector2.zero;
                    } else {
                        directionToAttackDestination = new Vector2(directionFromAiToSmoothedVisualTarget.x, directionFromAiToSmoothedVisualTarget.z).normalized;
                        navAgent.speed = WalkSpeed();
                        rotationSpeed = 200;   // Accelerate the process of getting the AI's gun on the target.
                        aimIsBroken = false;
                        if (aiController != null) {
                            lastAimBreakTarget = aiController.target;
                        }
                    }
                } else if (aiController != null) {
                    if (aiController.target != null && aiController.target.AiPhotonViewId() < 0) {
                        if (aiController.target == lastAimBreakTarget) {
                            if (aimIsBroken == false) {
                                numAimBreaks++;
                                if (numAimBreaks >= 3) {
                                    if (aiController != null) {
                                        aiController.Berzerk();
                                    }
                                    numAimBreaks = 0;
                                }
                            }
                        } else {
                            lastAimBreakTarget = aiController.target;
                        }
                        aimIsBroken = true;
                    } else {
                        lastAimBreakTarget = null;
                        numAimBreaks = 0;
                    }
                }
            }
            isMovingAndAiming = true;
        } else {
            smoothedTarget = smoothedTarget + positionDelta;
        }

        if (Time.time < pauseFiringUntil && !isMelee) {
            directionToAttackDestination = Vector2.zero;
        }

        if (directionToAttackDestination != Vector2.zero && Violent()) {
            if (fireIntentStart == -1) {
                fireIntentStart = Time.time;
            }
            if (Time.time > fireIntentStart + FireDelay()) {
                if (fireEffect.IsPlaying() == false) {
                    photonView.RPC("StartFireEffect", PhotonTargets.All);
                } else {
                    lastFiring = Time.time;
                }
            }
            lastAim = Time.time; // ensures we aim at the guy shooting at us.
        } else {
            if (fireEffect.IsPlaying() == true) {
                fireIntentStart = -1;
                photonView.RPC("StopFireEffect", PhotonTargets.All);
            } else if (fireIntentStart != -1) {
                fireIntentStart = -1;
            }
        }
        if (fireIntentStart != -1) {
            rotationSpeed = 200;
        }
        transform.position = Vector3.Lerp(transform.position, nextPosition, 7f * Time.deltaTime);
        bodyRotation = Quaternion.RotateTowards(bodyRotation, IsOnDino() ? noAimRotation : bodyTargetRotation, Time.deltaTime * (IsOnDino() ? baseDinoObj.turnRate : rotationSpeed));



        moveVelocity = (transform.position - lastAiPosition) / Time.deltaTime;
#endif
    }
    
    private float nextAimcast;

    private bool lastAimCastResult;

    private const float aimcastPeriod = 0.5f;

    private bool Aimcast(Vector3 origin, Vector3 direction, float magnitude) {
        if (Time.time < nextAimcast) {
            return lastAimCastResult;
        }
        lastAimCastResult = Physics.Raycast(origin, direction, magnitude, 1 << 10);
        return lastAimCastResult;
    }
    
    protected override void PosePlayer() {
        Vector3 step = transform.position - lastPos;
        step.y = 0f;
        
        if (step.magnitude < 0.01f) {
            step = Vector3.zero;
        }

        moveDirection = Vector3.Lerp(moveDirection, step, 0.2f);

        if (_mounting) {
            AnimTransition(AnimationState.IDLE, false);
            lastPos = transform.position;
            return;
        }
        if (photonView.isMine && body != null && body.bodyPivot != null) {
            body.bodyPivot.rotation = bodyRotation;
        }

        if (body != null && body.headPivot != null) {
            body.headPivot.localRotation = Quaternion.identity;
        }

        if (!isVisible) {
            return;
        }

        if (step != Vector3.zero) {
            if (body != null && body.bodyPivot != null) {
                targetLegDirection = ComputeLegDirection(moveDirection, body.bodyPivot.forward);
            }
        } else {

            if (fireEffect.IsPlaying()) {
                AnimTransition(AnimationState.IDLE_SHOOT, false);
            } else {
                AnimTransition(AnimationState.IDLE, false);
            }
            if (body != null && body.bodyPivot != null) {
                targetLegDirection = body.bodyPivot.forward;
            }
        }
        if (body != null && body.legsPivot != null) {
            if (_mounting || IsOnDino()) {
                body.legsPivot.forward = body.bodyPivot.forward;
            }
            else {
                body.legsPivot.forward = Vector3.MoveTowards(body.legsPivot.forward, targetLegDirection, 40f * Time.deltaTime);
            }
        }

        if (baseDinoObj != null && body != null && body.bodyPivot != null) {
            baseDinoObj.transform.rotation = body.bodyPivot.rotation;
        }

        lastPos = transform.position;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if (MatchManager.Instance() != null) {
            MatchManager.Instance().OnAILeft(this);
        }
    }

    public bool ShouldHeal() {
        if (healthTarget <= healThreshold && healthPacks > 0) {
            return true;
        }
        return false;
    }
    
    public bool NeedsGun() {
        if (IsOnDino()) {
            return false;
        }
        if (heavyDescriptor != null && heavyAmmo > 0) {
            return false;
        }
        if (mediumDescriptor != null && mediumAmmo > 0) {
            return false;
        }
        if (lightDescriptor != null && lightAmmo > 0) {
            return false;
        }
        if (meleeDescriptor != null && meleeDescriptor.rarity != Rarity.COMMON) {
            return false;
        }
        return true;
    }
    
    public bool NeedsGunType(Weapon.Type gunType) {
        switch (gunType) {
            case Weapon.Type.LIGHT:
                if (lightDescriptor == null) {
                    return true;
                }
                break;
            case Weapon.Type.MEDIUM:
                if (mediumDescriptor == null) {
                    return true;
                }
                break;
            case Weapon.Type.HEAVY:
                if (heavyDescriptor == null) {
                    return true;
                }
                break;
            case Weapon.Type.MELEE:
                if (meleeDescriptor == null || meleeDescriptor.rarity == Rarity.COMMON) {
                    return true;
                }
                break;
        }
        return false;
    }
    
    public bool NeedsGunFromCrate(CratePickup crate) {
        if (crate == null) {
            return false;
        }
        WeaponPickup pickup;
        foreach(WorldPickup worldPickup in crate.contents) {
            pickup = (worldPickup as WeaponPickup);
            if (pickup != null && NeedsGunType(pickup.GetGunType())) {
                return true;
            }
        }
        return false;
    }

    public override void InformOfAttackedTeammate(NetworkedPlayer attacker) {
        if (aiController != null) {
            aiController.TeammateHit(attacker);
        }
    }

    public override void InformOfAttackingTeammate(NetworkedPlayer target) {
        if (aiController != null) {
            aiController.TeammateAttacking(target);
        }
    }

    public bool TargetingDino() {
        if (aiController == null) {
            return false;
        }
        return aiController.TargetingDino();
    }
    
    private NetworkedPlayer lastAimBreakTarget;

    private int numAimBreaks;

    private bool aimIsBroken;

    private float healThreshold;
}
