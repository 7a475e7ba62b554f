using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player in a match, human or (through AIPlayer) bot: spawn, movement, aim and attack, health,
/// ammo, pickups, teams, death and drops, and dinosaur riding. Health runs from 0 to maxHealth.
/// The owner (the master client for bots) decides damage, death and pickups; every client plays
/// the RPCs.
/// </summary>
public class NetworkedPlayer : Photon.PunBehaviour
{
    public enum AnimationState
    {
        IDLE,
        IDLE_SHOOT,
        RUN,
        RUN_SHOOT,
        DEAD
    }

    private const string prefabPath = "Prefabs/NetworkedPlayer";
    private const int noTeam = -1;
    // Health per second while healing up to healthTarget; a pack adds half of maxHealth.
    private const float healRate = 0.25f;
    private const float healPackAmount = 0.5f;
    // Health per second lost outside the play zone.
    private const float zoneDamageRate = 0.1f;
    private const float stunTime = 1f;
    private const float mountTime = 0.5f;
    // A wall closer than this in front of the gun raises it, which holds fire.
    private const float aimUpDistance = 0.4f;
    // The shortest stick drag (in ground units) that moves or aims.
    private const float stickDeadZone = 0.05f;

    // The local human player, and the player the local view follows.
    public static NetworkedPlayer myPlayer;
    public static NetworkedPlayer observerPlayer;
    // The local player's last loadout, kept for the results screen.
    public static Clothing.ClothingComboDescriptor[] myClothingDescriptors;
    public static Weapon.WeaponDescriptor[] myGunDescriptors;

    protected static Dictionary<PhotonView, NetworkedPlayer> photonViewDictionary = new Dictionary<PhotonView, NetworkedPlayer>();

    // A spawn point given before the local player exists (the tutorial sets it first).
    private static bool hasPendingSpawn;
    private static Vector3 pendingSpawnPosition;
    private static int teammateMarkers;

    public FireEffect fireEffect;
    public bool hasSpawned;
    public bool isDead;
    public bool aimingUp;
    public float health = 1f;
    public float maxHealth = 1f;
    public int teamId = noTeam;
    public Vector3 nextSpawnPosition;
    public E_NAV_GROUP navGroup = E_NAV_GROUP.HUMAN;
    [HideInInspector]
    public WorldDinosaur currentDino;

    [SerializeField] protected float runSpeed = 4f;
    [SerializeField] protected float dmgFalloff = 0.5f;
    // Where the head and body are built, and the marker shown over a teammate's spawn point.
    [SerializeField] private Transform bodyParent;
    [SerializeField] private SpawnMarker spawnMarker;
    [SerializeField] private Color teammateColor = Color.green;

    protected Body body;
    protected BaseDinosaur baseDinoObj;
    protected string headId;
    protected bool _mounting;
    protected bool isVisible;
    protected float avgDmg;
    protected float healthTarget = 1f;
    protected int healthPacks;
    protected float modifiedRunSpeed;
    protected float navRadius;
    protected float range;
    protected float lastAim;
    protected Vector3 lastPos;
    protected Vector3 moveDirection;
    protected Vector3 moveVelocity;
    protected Vector3 targetLegDirection;
    protected Quaternion bodyRotation = Quaternion.identity;

    protected Weapon.WeaponDescriptor currentWeaponDescriptor;
    protected Weapon.WeaponDescriptor meleeDescriptor;
    protected Weapon.WeaponDescriptor lightDescriptor;
    protected Weapon.WeaponDescriptor mediumDescriptor;
    protected Weapon.WeaponDescriptor heavyDescriptor;
    protected int lightAmmo;
    protected int mediumAmmo;
    protected int heavyAmmo;

    private string displayName;
    private Head head;
    private Animator animator;
    private Weapon heldWeapon;
    private AnimationState animState;
    private SurfaceType footSurface;
    private float stunnedUntil;
    private bool won;
    private bool markedAsTeammate;
    private NetworkedPlayer lastAttacker;
    private Vector3 syncedPosition;
    private Quaternion syncedRotation = Quaternion.identity;

    // Armour by slot (head, body, legs, feet) and the hidden pickups this player carries, dropped
    // on death: weapon pickups by Weapon.Type, clothing by slot, ammo piles and health packs.
    private Clothing.ClothingComboDescriptor[] clothing = new Clothing.ClothingComboDescriptor[4];
    private int[] weaponPickupIds = { -1, -1, -1, -1 };
    private int[] clothingPickupIds = { -1, -1, -1, -1 };
    private List<int> ammoPickupIds = new List<int>();
    private List<int> healthPickupIds = new List<int>();
    private int healthDropId = -1;
    private int crateId = -1;

    // The match HUD's weapon and armour slots, looked up once a scene (none outside a match or in a HUD without them).
    private WeaponSlot weaponHud;
    private ClothingSlot clothingHud;
    // The dino in reach that the local player is offered a ride on (the HUD's ride button).
    private WorldDinosaur promptDino;
    // What is in reach of the local player, last entered last: when the compared one leaves, the one before it is compared.
    private List<WeaponPickup> weaponPickupsInReach = new List<WeaponPickup>();
    private List<ClothingPickup> clothingPickupsInReach = new List<ClothingPickup>();
    private List<WorldDinosaur> dinosInReach = new List<WorldDinosaur>();

    #region Creation and registry

    /// <summary>
    /// Instantiates the local human player, picks its spawn point and builds its look on every
    /// client.
    /// </summary>
    public static void Create()
    {
        GameObject go = PhotonNetwork.Instantiate(prefabPath, Vector3.zero, Quaternion.identity, 0);
        if (go == null)
        {
            return;
        }
        NetworkedPlayer player = go.GetComponent<NetworkedPlayer>();
        player.hasSpawned = false;
        player.fireEffect.isAuthority = true;
        if (hasPendingSpawn)
        {
            player.SetSpawnPosition(pendingSpawnPosition);
            hasPendingSpawn = false;
        }
        else
        {
            Vector2 walkable;
            player.SetSpawnPosition(Arena.Current().NormalizedPositionToWalkablePosition(MatchManager.Instance().GetNormalizedSpawnBasis(player.teamId), out walkable));
        }
        string playerSetupInfo = JsonUtility.ToJson(new PlayerSetupInfo()
        {
            headId = Head.SelectedHeadId(),
            name = PhotonNetwork.player.NickName,
        });
        player.photonView.RPC("SetUpPlayer", PhotonTargets.All, playerSetupInfo, false);
        player.MakeDrops();
    }

    public static void SetMySpawnPosition(Vector3 position)
    {
        if (myPlayer != null)
        {
            myPlayer.SetSpawnPosition(position);
            return;
        }
        pendingSpawnPosition = position;
        hasPendingSpawn = true;
    }

    // The tutorial that counts the local player's moves, shots and pickups, or null outside it.
    private static TutorialManager Tutorial()
    {
        return MatchManager.isInTutorial ? TutorialManager.Current() : null;
    }

    public static bool TryGetFromPhotonView(PhotonView view, out NetworkedPlayer player)
    {
        player = null;
        if (view == null)
        {
            return false;
        }
        if (!photonViewDictionary.TryGetValue(view, out player) || player == null)
        {
            player = view.GetComponent<NetworkedPlayer>();
        }
        return player != null;
    }

    // Bots run AIPlayer.Awake and AIPlayer.Start instead of these two.
    protected virtual void Awake()
    {
        modifiedRunSpeed = runSpeed;
        Hide();
        if (photonView.isMine)
        {
            myPlayer = this;
            observerPlayer = this;
        }
    }

    private void Start()
    {
        if (!photonViewDictionary.ContainsKey(photonView))
        {
            photonViewDictionary.Add(photonView, this);
        }
        MatchManager.Instance().AddNetworkedPlayer(this);
        DieStuff(false);
    }

    protected virtual void OnDestroy()
    {
        if (photonView != null)
        {
            photonViewDictionary.Remove(photonView);
        }
        if (MatchManager.Instance() != null)
        {
            MatchManager.Instance().RemoveNetworkedPlayer(this);
        }
        if (myPlayer == this)
        {
            myPlayer = null;
        }
        if (observerPlayer == this)
        {
            observerPlayer = null;
        }
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (photonView.isMine && !(this is AIPlayer))
        {
            photonView.RPC("SetUpPlayer", newPlayer, JsonUtility.ToJson(new PlayerSetupInfo() { headId = headId, name = displayName }), IsAlive());
        }
    }

    /// <summary>
    /// −1 for a human, the view id for a bot (its id on the scoreboard).
    /// </summary>
    public int AiPhotonViewId()
    {
        return this is AIPlayer ? photonView.viewID : -1;
    }

    // The scoreboard's player: the owner for a human, the master client for a bot.
    private PhotonPlayer ScorePlayer()
    {
        return this is AIPlayer ? PhotonNetwork.masterClient : photonView.owner;
    }

    public Body GetBody()
    {
        return body;
    }

    #endregion

    #region State queries

    public bool IsAlive()
    {
        return hasSpawned && !isDead;
    }

    public bool IsOnDino()
    {
        return currentDino != null;
    }

    public bool HasTeam()
    {
        return teamId >= 0;
    }

    public bool IsTeammate(NetworkedPlayer other)
    {
        return other != null && HasTeam() && other.teamId == teamId;
    }

    /// <summary>
    /// Mounting or stunned; never for the dead, whose bots stay in their dead state.
    /// </summary>
    public bool MovementLocked()
    {
        return !isDead && (_mounting || Time.time < stunnedUntil);
    }

    /// <summary>
    /// True with the reach when the attack is melee (a melee weapon or a dino); false with the
    /// range of the gun otherwise.
    /// </summary>
    public bool MeleeDistance(out float distance)
    {
        if (baseDinoObj != null)
        {
            distance = baseDinoObj.attackReach * GameController.GlobalWeaponRangeMultiplier;
            return true;
        }
        if (currentWeaponDescriptor != null && currentWeaponDescriptor.type == Weapon.Type.MELEE)
        {
            distance = currentWeaponDescriptor._actualMeleeReach * GameController.GlobalWeaponRangeMultiplier;
            return true;
        }
        distance = range;
        return false;
    }

    public float PreferredDinoDistance()
    {
        return baseDinoObj != null ? baseDinoObj.attackReach * GameController.GlobalWeaponRangeMultiplier : 2f;
    }

    /// <summary>
    /// Whether a bot with this lootiness (0..1) walks over for a non-weapon pickup.
    /// </summary>
    public bool IsPickupWorthwhile(IWorldPickup pickup, float lootiness)
    {
        WorldPickup wp = pickup.GetWorldPickup();
        if (wp is HealthPickup)
        {
            return healthPacks < 1 + Mathf.RoundToInt(lootiness * 2f);
        }
        if (wp is AmmoPickup)
        {
            Weapon.Type type = ((AmmoPickup)wp).ammoType;
            return SlotDescriptor(type) != null && Ammo(type) < 20f * lootiness;
        }
        if (wp is ClothingPickup)
        {
            Clothing.ClothingComboDescriptor d = ((ClothingPickup)wp).descriptor;
            int slot = d != null ? ClothingSlotIndex(d.type) : -1;
            return slot >= 0 && (clothing[slot] == null || clothing[slot].rarity < d.rarity);
        }
        return wp is CratePickup && lootiness > 0.3f;
    }

    public Clothing.ClothingComboDescriptor[] ClothingDescriptors()
    {
        return (Clothing.ClothingComboDescriptor[])clothing.Clone();
    }

    public Weapon.WeaponDescriptor[] GunDescriptors()
    {
        return new Weapon.WeaponDescriptor[] { meleeDescriptor, lightDescriptor, mediumDescriptor, heavyDescriptor };
    }

    #endregion

    #region Frame

    protected virtual void Update()
    {
        TryRegisterAsMyTeammate();
        TryShowTeamSpawn();
        CheckForWin();
        if (this == myPlayer && UIManager.Instance() != null)
        {
            UIManager.Instance().ShowDinoButtons(IsAlive() && !IsOnDino() && promptDino != null, IsAlive() && IsOnDino());
        }
        if (!IsAlive())
        {
            return;
        }
        UpdateFootstepSurface(true);
        if (photonView.isMine)
        {
            avgDmg = Mathf.MoveTowards(avgDmg, 0f, dmgFalloff * Time.deltaTime);
            UpdateRunSpeed();
            ProcessPlayArea();
            InputMovement();
            ProcessHealth();
        }
        else
        {
            SyncedMovement();
        }
        PosePlayer();
        AimUpOrDown();
    }

    /// <summary>
    /// The left stick moves at run speed (walk speed while aiming), the dragged right stick aims
    /// and fires while held.
    /// </summary>
    private void InputMovement()
    {
        if (this != myPlayer || !IsAlive() || MovementLocked() || Camera.main == null)
        {
            return;
        }
        Vector2 aim = InputManager.AttackInput();
        bool aiming = InputManager.AttackDragging() && aim.magnitude > stickDeadZone;
        Vector2 move = InputManager.MoveInput();
        if (move.magnitude > stickDeadZone)
        {
            Vector3 direction = new Vector3(move.x, 0f, move.y).normalized;
            Vector3 next = transform.position + direction * SpeedMultiplier() * (aiming ? WalkSpeed() : RunSpeed()) * Time.deltaTime;
            UnityEngine.AI.NavMeshHit hit;
            if (NavMeshHandler.SamplePosition(next, out hit, 1f, navGroup))
            {
                if (Tutorial() != null)
                {
                    Tutorial().PlayerMoved(Vector3.Distance(transform.position, hit.position));
                }
                transform.position = hit.position;
            }
            if (!aiming)
            {
                bodyRotation = Quaternion.LookRotation(direction, Vector3.up);
            }
        }
        if (aiming)
        {
            bodyRotation = Quaternion.LookRotation(new Vector3(aim.x, 0f, aim.y), Vector3.up);
            lastAim = Time.time;
        }
        bool firing = aiming && InputManager.HoldingAttackStrict();
        if (firing)
        {
            if (Tutorial() != null)
            {
                Tutorial().PlayerShot(Time.deltaTime);
            }
        }
        if (firing != fireEffect.IsPlaying())
        {
            photonView.RPC(firing ? "StartFireEffect" : "StopFireEffect", PhotonTargets.All);
        }
    }

    /// <summary>
    /// A tap on the attack side: one attack, turned first to the nearest enemy in range when aim
    /// assist is on; an empty gun dry-fires as when fire is held, then the next weapon is taken.
    /// </summary>
    public void FireOneOffAttack()
    {
        if (!IsAlive())
        {
            return;
        }
        if (GameController.aimAssist && MatchManager.Instance() != null)
        {
            NetworkedPlayer enemy = MatchManager.Instance().GetNearestEnemy(this);
            float reach;
            if (!MeleeDistance(out reach))
            {
                reach = range;
            }
            if (enemy != null && Vector3.Distance(enemy.transform.position, transform.position) <= reach * 1.5f)
            {
                Vector3 to = enemy.transform.position - transform.position;
                to.y = 0f;
                if (to != Vector3.zero)
                {
                    bodyRotation = Quaternion.LookRotation(to, Vector3.up);
                    AimUpOrDown();
                }
            }
        }
        Vector3 origin, direction;
        int numBursts;
        if (fireEffect.GetOneOffAttackParameters(out origin, out direction, out numBursts))
        {
            fireEffect.DoOneOffAttack(numBursts);
            lastAim = Time.time;
        }
        else if (!IsOnDino() && !CheckAmmo(currentWeaponDescriptor.type))
        {
            SoundManager.PlaySoundAt(GameSound.Gameplay_DryFire, transform.position, currentWeaponDescriptor.shotVolume);
            UIManager.Instance().DidDryFire(currentWeaponDescriptor.type);
            TrySwitchGun();
        }
    }

    protected virtual void PosePlayer()
    {
        Vector3 moved = transform.position - lastPos;
        moved.y = 0f;
        moveDirection = Vector3.Lerp(moveDirection, moved, 0.2f);
        if (body != null && body.bodyPivot != null)
        {
            body.bodyPivot.rotation = bodyRotation;
        }
        bool shooting = fireEffect.IsPlaying() || fireEffect.DoingAttack();
        if (_mounting || moved.magnitude < 0.001f)
        {
            AnimTransition(shooting && !_mounting ? AnimationState.IDLE_SHOOT : AnimationState.IDLE, false);
            targetLegDirection = bodyRotation * Vector3.forward;
        }
        else
        {
            AnimTransition(shooting ? AnimationState.RUN_SHOOT : AnimationState.RUN, false);
            targetLegDirection = ComputeLegDirection(moveDirection, bodyRotation * Vector3.forward);
        }
        if (body != null && body.legsPivot != null)
        {
            body.legsPivot.forward = IsOnDino() ? bodyRotation * Vector3.forward : Vector3.MoveTowards(body.legsPivot.forward, targetLegDirection, 40f * Time.deltaTime);
        }
        if (baseDinoObj != null)
        {
            baseDinoObj.transform.rotation = bodyRotation;
        }
        lastPos = transform.position;
    }

    /// <summary>
    /// Legs run along the movement, turned round when it goes backwards against the body.
    /// </summary>
    protected Vector3 ComputeLegDirection(Vector3 moveDirection, Vector3 bodyForward)
    {
        moveDirection.y = 0f;
        if (moveDirection == Vector3.zero)
        {
            return bodyForward;
        }
        moveDirection = moveDirection.normalized;
        return Vector3.Dot(moveDirection, bodyForward) < 0f ? -moveDirection : moveDirection;
    }

    protected void AnimTransition(AnimationState state, bool force)
    {
        if (state == animState && !force)
        {
            return;
        }
        animState = state;
        if (animator != null)
        {
            animator.Play(state.ToString());
        }
        if (head != null)
        {
            if (state == AnimationState.IDLE_SHOOT || state == AnimationState.RUN_SHOOT)
            {
                head.ShowShootingHead();
            }
            else
            {
                head.ShowNormalHead();
            }
        }
    }

    /// <summary>
    /// The gun turns with the upper body; a wall right in front of it raises it (aimingUp).
    /// </summary>
    protected void AimUpOrDown()
    {
        fireEffect.transform.rotation = bodyRotation;
        aimingUp = !IsOnDino() && Physics.Raycast(transform.position + Vector3.up * 0.75f, bodyRotation * Vector3.forward, aimUpDistance, 1 << LayerMask.NameToLayer("Obstacles"));
    }

    protected void SyncedMovement()
    {
        transform.position = Vector3.Lerp(transform.position, syncedPosition, 10f * Time.deltaTime);
        bodyRotation = Quaternion.Slerp(bodyRotation, syncedRotation, 10f * Time.deltaTime);
    }

    protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(bodyRotation);
            stream.SendNext(health);
            stream.SendNext(hasSpawned);
        }
        else
        {
            syncedPosition = (Vector3)stream.ReceiveNext();
            syncedRotation = (Quaternion)stream.ReceiveNext();
            health = (float)stream.ReceiveNext();
            bool spawned = (bool)stream.ReceiveNext();
            if (spawned && !hasSpawned)
            {
                transform.position = nextSpawnPosition = syncedPosition;
                Spawn();
            }
        }
    }

    /// <summary>
    /// Maps hold no footstep zones of their own, so steps are on the map's default surface;
    /// walking into water splashes.
    /// </summary>
    protected void UpdateFootstepSurface(bool playSplash)
    {
        SurfaceType surface = FootstepZone.defaultSurface;
        if (playSplash && surface == SurfaceType.WATER && footSurface != SurfaceType.WATER)
        {
            SoundManager.PlaySoundAt(GameSound.Gameplay_Water_Splash, transform.position);
        }
        footSurface = surface;
    }

    #endregion

    #region Speed and size

    /// <summary>
    /// Run speed scaled by the armour's average speed (an empty slot counts as 1).
    /// </summary>
    protected void UpdateRunSpeed()
    {
        float speed = 0f;
        foreach (Clothing.ClothingComboDescriptor d in clothing)
        {
            speed += d != null ? d._actualSpeed : 1f;
        }
        modifiedRunSpeed = runSpeed * speed / clothing.Length;
    }

    protected float RunSpeed()
    {
        return modifiedRunSpeed;
    }

    protected float WalkSpeed()
    {
        return modifiedRunSpeed * 0.5f;
    }

    /// <summary>
    /// Recent damage slows a player down, to half speed at most.
    /// </summary>
    protected float SpeedMultiplier()
    {
        return 1f - Mathf.Clamp(avgDmg, 0f, 0.5f);
    }

    protected virtual void SetNavRadius(float radius)
    {
        navRadius = radius;
        UpdateRadius(radius);
    }

    protected virtual void SetNavGroup(E_NAV_GROUP grp)
    {
        navGroup = grp;
    }

    protected void UpdateRadius(float radius)
    {
        SphereCollider c = GetComponent<SphereCollider>();
        if (c != null)
        {
            c.radius = radius;
        }
    }

    #endregion

    #region Spawn, teams and visibility

    public void SetSpawnPosition(Vector3 position)
    {
        nextSpawnPosition = position;
    }

    [PunRPC]
    protected void DoSpawn()
    {
        Spawn();
    }

    protected virtual void Spawn()
    {
        if (hasSpawned || isDead)
        {
            return;
        }
        transform.position = lastPos = syncedPosition = nextSpawnPosition;
        health = healthTarget = maxHealth;
        hasSpawned = true;
        Show();
        if (this == myPlayer)
        {
            observerPlayer = this;
            // Whatever counted down to the spawn is over.
            if (UIManager.Instance() != null)
            {
                UIManager.Instance().UpdateCountdownTimer(0f, 0f);
            }
            // The perk bought before the match (PerkPrompt): the master client gives its gun, once.
            if (PlayerPrefs.HasKey("StartBonusDescriptor") && !MatchManager.isInTutorial)
            {
                Arena.Current().photonView.RPC("GiveBonusGun", PhotonTargets.MasterClient, PlayerPrefs.GetString("StartBonusDescriptor"), photonView.viewID);
                PlayerPrefs.DeleteKey("StartBonusDescriptor");
            }
        }
    }

    [PunRPC]
    protected void AssignTeam(int teamId)
    {
        this.teamId = teamId;
        if (PhotonNetwork.isMasterClient && MatchManager.Instance() != null)
        {
            if (this is AIPlayer)
            {
                MatchManager.Instance().PlaceAINearHumanTeammate(this);
            }
            else
            {
                Vector2 walkable;
                SetSpawnPosition(Arena.Current().NormalizedPositionToWalkablePosition(MatchManager.Instance().GetNormalizedSpawnBasis(teamId), out walkable));
                MatchManager.Instance().InformAIsOfSpawnChange(this);
            }
        }
    }

    protected void TryRegisterAsMyTeammate()
    {
        if (markedAsTeammate || myPlayer == null || myPlayer == this || !IsTeammate(myPlayer) || EdgeMarkerController.Instance == null)
        {
            return;
        }
        EdgeMarkerController.Instance.SetUp(this, teammateMarkers++, teammateColor);
        markedAsTeammate = true;
    }

    /// <summary>
    /// Before the spawn, the local player and its teammates show a marker on their spawn point.
    /// </summary>
    protected void TryShowTeamSpawn()
    {
        if (spawnMarker == null)
        {
            return;
        }
        bool show = !hasSpawned && !isDead && myPlayer != null && (myPlayer == this || IsTeammate(myPlayer));
        if (show && !spawnMarker.gameObject.activeSelf)
        {
            spawnMarker.Colorize(teammateColor, displayName);
        }
        spawnMarker.gameObject.SetActive(show);
        spawnMarker.transform.position = nextSpawnPosition;
    }

    protected void Hide()
    {
        SetShown(false);
    }

    private void Show()
    {
        SetShown(true);
    }

    // Renderers and solid colliders of the model; hidden players can be neither seen nor hit.
    private void SetShown(bool shown)
    {
        isVisible = shown;
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.enabled = shown;
        }
        foreach (Collider c in GetComponentsInChildren<Collider>(true))
        {
            c.enabled = shown;
        }
    }

    #endregion

    #region Setup and equipment

    /// <summary>
    /// Builds the head and body from the setup JSON (PlayerSetupInfo) and arms the default weapon.
    /// </summary>
    [PunRPC]
    protected void SetUpPlayer(string playerSetupInfoJson, bool isAlive)
    {
        PlayerSetupInfo info = JsonUtility.FromJson<PlayerSetupInfo>(playerSetupInfoJson);
        headId = info.headId;
        displayName = info.name;
        name = string.Format("Player {0}", displayName);
        AIPlayer ai = this as AIPlayer;
        if (ai != null)
        {
            ai.fakeName = info.name;
        }
        if (body == null)
        {
            head = Head.Create(headId);
            if (head != null)
            {
                body = head.CreateBody();
                body.transform.SetParent(bodyParent != null ? bodyParent : transform, false);
                body.RigHead(head);
                animator = body.GetComponentInChildren<Animator>();
            }
        }
        if (meleeDescriptor == null)
        {
            meleeDescriptor = Weapon.defaultDescriptor;
            SwitchToGun(Weapon.Type.MELEE);
        }
        if (isAlive && !hasSpawned)
        {
            hasSpawned = true;
            Show();
        }
        else if (!hasSpawned)
        {
            Hide();
        }
        RememberMyLoadout();
    }

    private Weapon.WeaponDescriptor SlotDescriptor(Weapon.Type type)
    {
        switch (type)
        {
            case Weapon.Type.MELEE:
                return meleeDescriptor;
            case Weapon.Type.LIGHT:
                return lightDescriptor;
            case Weapon.Type.MEDIUM:
                return mediumDescriptor;
            case Weapon.Type.HEAVY:
                return heavyDescriptor;
        }
        return null;
    }

    /// <summary>
    /// Holds the weapon of that slot: its model in the hand and its stats in the fire effect.
    /// </summary>
    protected void SwitchToGun(Weapon.Type type)
    {
        Weapon.WeaponDescriptor descriptor = SlotDescriptor(type);
        if (descriptor == null)
        {
            return;
        }
        currentWeaponDescriptor = descriptor;
        fireEffect.SetGunDescriptor(descriptor);
        range = descriptor._actualRange * GameController.GlobalWeaponRangeMultiplier;
        if (heldWeapon != null)
        {
            heldWeapon.Recycle();
            heldWeapon = null;
        }
        if (body != null)
        {
            heldWeapon = Weapon.CreateFromDescriptor(descriptor);
            body.RigWeapon(heldWeapon);
        }
        ShowAmmo();
        if (this == myPlayer && WeaponHud() != null)
        {
            WeaponHud().Populate(descriptor, true);
        }
    }

    /// <summary>
    /// After a dry fire: the best other weapon that has ammo, the melee weapon last.
    /// </summary>
    public void TrySwitchGun()
    {
        Weapon.Type[] order = { Weapon.Type.HEAVY, Weapon.Type.MEDIUM, Weapon.Type.LIGHT };
        foreach (Weapon.Type type in order)
        {
            if (SlotDescriptor(type) != null && SlotDescriptor(type) != currentWeaponDescriptor && CheckAmmo(type))
            {
                SwitchToGun(type);
                return;
            }
        }
        SwitchToGun(Weapon.Type.MELEE);
    }

    private int Ammo(Weapon.Type type)
    {
        switch (type)
        {
            case Weapon.Type.LIGHT:
                return lightAmmo;
            case Weapon.Type.MEDIUM:
                return mediumAmmo;
            case Weapon.Type.HEAVY:
                return heavyAmmo;
        }
        return 0;
    }

    private void AddAmmo(Weapon.Type type, int amount)
    {
        switch (type)
        {
            case Weapon.Type.LIGHT:
                lightAmmo = Mathf.Max(0, lightAmmo + amount);
                break;
            case Weapon.Type.MEDIUM:
                mediumAmmo = Mathf.Max(0, mediumAmmo + amount);
                break;
            case Weapon.Type.HEAVY:
                heavyAmmo = Mathf.Max(0, heavyAmmo + amount);
                break;
        }
        ShowAmmo();
    }

    // The local player's weapon slot shows the ammo of the gun in hand.
    private void ShowAmmo()
    {
        if (this != myPlayer || currentWeaponDescriptor == null || currentWeaponDescriptor.type == Weapon.Type.MELEE)
        {
            return;
        }
        WeaponSlot hud = WeaponHud();
        if (hud != null)
        {
            hud.UpdateAmmo(Ammo(currentWeaponDescriptor.type), currentWeaponDescriptor.capacity, 0);
        }
    }

    /// <summary>
    /// Melee needs no ammo.
    /// </summary>
    public bool CheckAmmo(Weapon.Type type)
    {
        return type == Weapon.Type.MELEE || Ammo(type) > 0;
    }

    public bool SpendAmmo(Weapon.Type type)
    {
        if (!CheckAmmo(type))
        {
            return false;
        }
        AddAmmo(type, -1);
        return true;
    }

    public void TryGetAmmo(AmmoPickup pickup)
    {
        if (pickup != null && !pickup.IsHidden())
        {
            pickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, photonView.viewID);
        }
    }

    /// <summary>
    /// Asks the crate for each kind of ammo; the master client hands out what it still holds.
    /// </summary>
    public void TryGetAmmo(CratePickup crate)
    {
        if (crate == null)
        {
            return;
        }
        Weapon.Type[] types = { Weapon.Type.LIGHT, Weapon.Type.MEDIUM, Weapon.Type.HEAVY };
        foreach (Weapon.Type type in types)
        {
            crate.photonView.RPC("RequestAmmo", PhotonTargets.MasterClient, photonView.viewID, type);
        }
    }

    [PunRPC]
    protected void GiveAmmo(int ammoType, int amount, Vector3 sourcePosition, int sourcePickupViewId)
    {
        AddAmmo((Weapon.Type)ammoType, amount);
        if (sourcePickupViewId >= 0 && !ammoPickupIds.Contains(sourcePickupViewId))
        {
            ammoPickupIds.Add(sourcePickupViewId);
        }
        switch ((Weapon.Type)ammoType)
        {
            case Weapon.Type.LIGHT:
                ShowPickupUI(AmmoPickupUI.IndicatorType.SMG, amount);
                break;
            case Weapon.Type.MEDIUM:
                ShowPickupUI(AmmoPickupUI.IndicatorType.SHOTGUN, amount);
                break;
            case Weapon.Type.HEAVY:
                ShowPickupUI(AmmoPickupUI.IndicatorType.RIFLE, amount);
                break;
        }
    }

    /// <summary>
    /// The weapon replaces the one of its type (dropped at the player's feet), comes with its
    /// capacity in ammo on its first take only, and goes in hand.
    /// </summary>
    [PunRPC]
    protected void GiveWeaponPickup(int pickupViewId)
    {
        PhotonView view = PhotonView.Find(pickupViewId);
        WeaponPickup pickup = view != null ? view.GetComponent<WeaponPickup>() : null;
        if (pickup == null || pickup.gunDescriptor == null)
        {
            return;
        }
        Weapon.WeaponDescriptor descriptor = pickup.gunDescriptor;
        int slot = (int)descriptor.type;
        if (slot >= weaponPickupIds.Length)
        {
            return;
        }
        DropCarried("DropGunPickup", weaponPickupIds[slot]);
        weaponPickupIds[slot] = pickupViewId;
        switch (descriptor.type)
        {
            case Weapon.Type.MELEE:
                meleeDescriptor = descriptor;
                break;
            case Weapon.Type.LIGHT:
                lightDescriptor = descriptor;
                break;
            case Weapon.Type.MEDIUM:
                mediumDescriptor = descriptor;
                break;
            case Weapon.Type.HEAVY:
                heavyDescriptor = descriptor;
                break;
        }
        if (!pickup.ammoTaken)
        {
            AddAmmo(descriptor.type, descriptor.capacity);
            pickup.ammoTaken = true;
        }
        // A melee weapon goes in hand only in place of melee or an empty gun: melee never dry-fires back to the guns.
        if (descriptor.type != Weapon.Type.MELEE || Ammo(currentWeaponDescriptor.type) == 0)
        {
            SwitchToGun(descriptor.type);
        }
        if (this == myPlayer)
        {
            MissionGoal[] goals = { MissionGoal.EQUIP_PISTOL, MissionGoal.EQUIP_SMG, MissionGoal.EQUIP_RIFLE, MissionGoal.EQUIP_SHOTGUN };
            MissionsManager.Instance().EquippedItem(goals[slot], descriptor.rarity, pickupViewId);
            if (descriptor.type == Weapon.Type.LIGHT)
            {
                if (Tutorial() != null)
                {
                    Tutorial().PlayerPickedUpSMG();
                }
            }
            WeaponSlot hud = WeaponHud();
            if (hud != null)
            {
                hud.Populate(currentWeaponDescriptor, false);
            }
        }
        RememberMyLoadout();
    }

    [PunRPC]
    protected void GiveClothingPickup(int pickupViewId)
    {
        PhotonView view = PhotonView.Find(pickupViewId);
        ClothingPickup pickup = view != null ? view.GetComponent<ClothingPickup>() : null;
        int slot = pickup != null && pickup.descriptor != null ? ClothingSlotIndex(pickup.descriptor.type) : -1;
        if (slot < 0)
        {
            return;
        }
        DropCarried("DropClothingPickup", clothingPickupIds[slot]);
        clothingPickupIds[slot] = pickupViewId;
        clothing[slot] = pickup.descriptor;
        if (body != null && pickup.descriptor.clothingParts != null)
        {
            foreach (Clothing.ClothingDescriptor part in pickup.descriptor.clothingParts)
            {
                body.RigClothing(PrefabFactory.Instance.CreateClothingPrefab(part.id).GetComponent<Clothing>(), false, false);
            }
        }
        if (this == myPlayer)
        {
            MissionGoal[] goals = { MissionGoal.EQUIP_HEAD, MissionGoal.EQUIP_CHEST, MissionGoal.EQUIP_LEGS, MissionGoal.EQUIP_FEET };
            MissionsManager.Instance().EquippedItem(goals[slot], pickup.descriptor.rarity, pickupViewId);
            if (Tutorial() != null)
            {
                Tutorial().PlayerPickedUpArmor();
            }
            ClothingSlot hud = ClothingHud();
            if (hud != null)
            {
                // The slot plays the equip sound; later comparisons measure against this armour.
                hud.Populate(pickup.descriptor);
            }
            else
            {
                SoundManager.PlaySound2D(GameSound.Gameplay_Equip_Clothing);
            }
        }
        RememberMyLoadout();
    }

    // Armour slot of a combo type: head, body, legs, feet; −1 for other types.
    private static int ClothingSlotIndex(Clothing.Type type)
    {
        switch (type)
        {
            case Clothing.Type.HEAD_ARMOR:
                return 0;
            case Clothing.Type.BODY_ARMOR:
                return 1;
            case Clothing.Type.LEG_ARMOR:
                return 2;
            case Clothing.Type.SHOES:
                return 3;
        }
        return -1;
    }

    // The share of damage the armour stops: the average over the four slots.
    private float Armor()
    {
        float armor = 0f;
        foreach (Clothing.ClothingComboDescriptor d in clothing)
        {
            armor += d != null ? d._actualArmor : 0f;
        }
        return Mathf.Clamp01(armor / clothing.Length);
    }

    private void RememberMyLoadout()
    {
        if (this == myPlayer)
        {
            myGunDescriptors = GunDescriptors();
            myClothingDescriptors = ClothingDescriptors();
        }
    }

    /// <summary>
    /// The local player has no health button, so a pack it takes is used at once.
    /// </summary>
    [PunRPC]
    protected void GiveHealthPickup(int healthPickupViewId)
    {
        healthPacks++;
        healthPickupIds.Add(healthPickupViewId);
        if (this == myPlayer)
        {
            MissionsManager.Instance().EquippedItem(MissionGoal.EQUIP_HEALTH, Rarity.COMMON, healthPickupViewId);
            ShowPickupUI(AmmoPickupUI.IndicatorType.HEALTH, 1);
            UseHealth();
        }
    }

    public void UseHealth()
    {
        if (healthPacks <= 0 || !IsAlive())
        {
            return;
        }
        healthPacks--;
        if (healthPickupIds.Count > 0)
        {
            healthPickupIds.RemoveAt(0);
        }
        healthTarget = Mathf.Min(maxHealth, healthTarget + healPackAmount * maxHealth);
        if (this == myPlayer)
        {
            MissionsManager.Instance().ProgressMissions(MissionGoal.HEALS);
        }
    }

    /// <summary>
    /// A spinning Pickup: health heals fully, ammo refills each carried gun by a crate's share.
    /// </summary>
    [PunRPC]
    protected void ApplyPickup(int pickupType)
    {
        if ((PickupType)pickupType == PickupType.HEALTH)
        {
            healthTarget = maxHealth;
            return;
        }
        if (lightDescriptor != null)
        {
            AddAmmo(Weapon.Type.LIGHT, CratePickup.lightAmmoDrop);
        }
        if (mediumDescriptor != null)
        {
            AddAmmo(Weapon.Type.MEDIUM, CratePickup.mediumAmmoDrop);
        }
        if (heavyDescriptor != null)
        {
            AddAmmo(Weapon.Type.HEAVY, CratePickup.heavyAmmoDrop);
        }
    }

    protected void ProcessHealth()
    {
        if (health < healthTarget)
        {
            health = Mathf.MoveTowards(health, healthTarget, healRate * maxHealth * Time.deltaTime);
        }
    }

    private void ShowPickupUI(AmmoPickupUI.IndicatorType type, int amount)
    {
        if (this == myPlayer && GameCamera.Instance() != null)
        {
            PrefabFactory.Instance.CreatePickupUI(type, amount, transform.position + Vector3.up);
        }
    }

    private WeaponSlot WeaponHud()
    {
        return weaponHud != null ? weaponHud : (weaponHud = FindObjectOfType<WeaponSlot>());
    }

    private ClothingSlot ClothingHud()
    {
        return clothingHud != null ? clothingHud : (clothingHud = FindObjectOfType<ClothingSlot>());
    }

    // Pickups in reach of the local player are shown in the HUD's comparison slot, when it has one.
    public void RegisterWeaponPickupForComparison(WeaponPickup pickup)
    {
        weaponPickupsInReach.Add(pickup);
        WeaponSlot hud = WeaponHud();
        if (hud != null)
        {
            hud.SetComparison(pickup);
        }
    }

    public void DeregisterWeaponPickupForComparison(WeaponPickup pickup)
    {
        weaponPickupsInReach.Remove(pickup);
        WeaponSlot hud = WeaponHud();
        if (hud != null && hud.currentComparisonPickup == pickup)
        {
            hud.SetComparison(LastInReach(weaponPickupsInReach));
        }
    }

    public void RegisterClothingPickupForComparison(ClothingPickup pickup)
    {
        clothingPickupsInReach.Add(pickup);
        ClothingSlot hud = ClothingHud();
        if (hud != null)
        {
            hud.SetComparison(pickup);
        }
    }

    public void DeregisterClothingPickupForComparison(ClothingPickup pickup)
    {
        clothingPickupsInReach.Remove(pickup);
        ClothingSlot hud = ClothingHud();
        if (hud != null && hud.currentComparisonPickup == pickup)
        {
            hud.SetComparison(LastInReach(clothingPickupsInReach));
        }
    }

    // The last one entered that is still there (a destroyed one sends no exit), or null.
    private static T LastInReach<T>(List<T> inReach) where T : Component
    {
        inReach.RemoveAll(p => p == null);
        return inReach.Count > 0 ? inReach[inReach.Count - 1] : null;
    }

    /// <summary>
    /// Health has no comparison slot: the local player takes a pack on contact.
    /// </summary>
    public void RegisterHealthPickupForComparison(HealthPickup pickup)
    {
        if (IsAlive() && pickup != null && !pickup.IsHidden())
        {
            pickup.photonView.RPC("PickUp", PhotonTargets.MasterClient, photonView.viewID);
        }
    }

    // Nothing to take back: the pack was taken on contact.
    public void DeregisterHealthPickupForComparison(HealthPickup pickup)
    {
    }

    #endregion

    #region Attack animations

    [PunRPC]
    protected void StartFireEffect()
    {
        fireEffect.StartEffect();
    }

    [PunRPC]
    protected void StopFireEffect()
    {
        fireEffect.StopEffect();
    }

    /// <summary>
    /// A dino attack (no trigger) plays the dino's bite.
    /// </summary>
    public void DoMeleeAnimation(string animationTrigger)
    {
        Animator target = string.IsNullOrEmpty(animationTrigger) && baseDinoObj != null ? baseDinoObj.GetComponentInChildren<Animator>() : animator;
        if (target != null)
        {
            target.SetTrigger(string.IsNullOrEmpty(animationTrigger) ? "Attack" : animationTrigger);
        }
    }

    public void DoWeaponAnimation()
    {
        if (heldWeapon != null)
        {
            heldWeapon.Animate();
        }
    }

    /// <summary>
    /// A dino lunges forward along the aim, stopping where the ground ends.
    /// </summary>
    public void DoLunge(float distance, float speed)
    {
        Vector3 target = transform.position + bodyRotation * Vector3.forward * distance;
        UnityEngine.AI.NavMeshHit hit;
        if (NavMeshHandler.SamplePosition(target, out hit, distance, navGroup))
        {
            StartCoroutine(Lunge(hit.position, speed));
        }
    }

    private System.Collections.IEnumerator Lunge(Vector3 target, float speed)
    {
        while (IsAlive() && transform.position != target)
        {
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
            yield return null;
        }
    }

    public void ShowConsumableWeapon()
    {
        if (heldWeapon != null)
        {
            heldWeapon.ShowConsumableObject(true);
        }
    }

    public void HideConsumableWeapon()
    {
        if (heldWeapon != null)
        {
            heldWeapon.ShowConsumableObject(false);
        }
    }

    public void ShowTeammateMarker()
    {
        markedAsTeammate = false;
        TryRegisterAsMyTeammate();
    }

    [PunRPC]
    protected void PickupGunAnim()
    {
        if (animator != null)
        {
            animator.SetTrigger("PickupGun");
        }
    }

    [PunRPC]
    protected void PickupOtherAnim()
    {
        if (animator != null)
        {
            animator.SetTrigger("PickupOther");
        }
    }

    #endregion

    #region Damage and death

    [PunRPC]
    protected virtual void HitCheck(float damage, Vector3 hitPosition, Vector3 hitDirection, int shooterId, int shooterAiPhotonViewId, Weapon.Effect weaponEffect)
    {
        TakeHit(damage, hitDirection, shooterId, KillType.GUN, weaponEffect);
    }

    /// <summary>
    /// A projectile that reached this player's copy: the owner confirms the hit by blowing it up.
    /// </summary>
    [PunRPC]
    protected void HitCheck(Vector3 projectilePosition, int projectileViewId)
    {
        PhotonView projectile = PhotonView.Find(projectileViewId);
        if (photonView.isMine && IsAlive() && projectile != null && Vector3.Distance(projectilePosition, transform.position) <= 1.5f)
        {
            projectile.RPC("Explode", PhotonTargets.All);
        }
    }

    /// <summary>
    /// hitPosition is in this player's local space.
    /// </summary>
    [PunRPC]
    protected virtual void MeleeHitCheck(float damage, Vector3 hitPosition, Vector3 hitDirection, int shooterId, int shooterAiPhotonViewId, int effectType, Weapon.Effect weaponEffect)
    {
        if (IsAlive() && Singleton<EffectsManager>.Instance != null)
        {
            Singleton<EffectsManager>.Instance.CreateEffect((E_EFFECTTYPE)effectType, transform.TransformPoint(hitPosition), Quaternion.identity, this);
        }
        PhotonView shooterView = PhotonView.Find(shooterId);
        NetworkedPlayer shooter;
        bool byDino = TryGetFromPhotonView(shooterView, out shooter) && shooter.IsOnDino();
        TakeHit(damage, hitDirection, shooterId, byDino ? KillType.DINO : KillType.MELEE, weaponEffect);
    }

    /// <summary>
    /// A ridden dino takes the hit instead of its rider; armour stops part of the rest. The owner
    /// reports the hit and, at zero health, the kill.
    /// </summary>
    private void TakeHit(float damage, Vector3 direction, int shooterId, KillType killType, Weapon.Effect effect)
    {
        if (!IsAlive())
        {
            return;
        }
        NetworkedPlayer shooter;
        TryGetFromPhotonView(PhotonView.Find(shooterId), out shooter);
        if (shooter != null && shooter != this)
        {
            lastAttacker = shooter;
            if (shooter == myPlayer)
            {
                MissionsManager.Instance().HitPlayer(ScorePlayer(), AiPhotonViewId(), shooter.KillGoal());
            }
        }
        if (effect == Weapon.Effect.STUN)
        {
            stunnedUntil = Time.time + stunTime;
        }
        if (currentDino != null)
        {
            currentDino.currentHealth -= damage;
            if (currentDino.currentHealth <= 0f && photonView.isMine)
            {
                DoDinoDismount();
            }
            return;
        }
        damage *= 1f - Armor();
        avgDmg += damage;
        health -= damage;
        healthTarget = Mathf.Min(healthTarget, health);
        if (!photonView.isMine)
        {
            return;
        }
        if (shooter != null && MatchManager.Instance() != null)
        {
            MatchManager.Instance().photonView.RPC("ReportHit", PhotonTargets.MasterClient, photonView.viewID, shooterId);
        }
        if (health <= 0f)
        {
            ReportAndDie(shooter, killType, direction);
        }
    }

    // The kill mission a hit by this player's current weapon counts toward.
    private MissionGoal KillGoal()
    {
        Weapon.Type type = currentWeaponDescriptor != null ? currentWeaponDescriptor.type : Weapon.Type.MELEE;
        switch (type)
        {
            case Weapon.Type.LIGHT:
                return MissionGoal.SMG_KILLS;
            case Weapon.Type.MEDIUM:
                return MissionGoal.SHOTGUN_KILLS;
            case Weapon.Type.HEAVY:
                return MissionGoal.RIFLE_KILLS;
        }
        return MissionGoal.PISTOL_KILLS;
    }

    /// <summary>
    /// Owner side, each frame after the match started: outside the play zone health drains; dying
    /// there is a bounds death.
    /// </summary>
    protected void ProcessPlayArea()
    {
        if (!MatchManager.InGame() || PlayAreaWall.IsInArea(transform.position))
        {
            return;
        }
        float damage = zoneDamageRate * maxHealth * Time.deltaTime;
        health -= damage;
        healthTarget = Mathf.Min(healthTarget, health);
        if (health <= 0f)
        {
            ReportAndDie(null, KillType.ZONE, Vector3.down);
        }
    }

    /// <summary>
    /// Tells MatchManager of the death (kill feed, scoreboard, deaths) and kills the player on
    /// every client. With no killer the death is self-caused or a bounds death.
    /// </summary>
    private void ReportAndDie(NetworkedPlayer killer, KillType killType, Vector3 direction)
    {
        MatchManager mm = MatchManager.Instance();
        if (mm != null)
        {
            if (killType == KillType.ZONE)
            {
                mm.photonView.RPC("ReportBoundsDeath", PhotonTargets.All, ScorePlayer(), AiPhotonViewId());
            }
            else
            {
                NetworkedPlayer creditedKiller = killer != null ? killer : this;
                mm.photonView.RPC("ReportKill", PhotonTargets.All, creditedKiller.ScorePlayer(), creditedKiller.AiPhotonViewId(), ScorePlayer(), AiPhotonViewId(), (int)killType);
            }
            mm.photonView.RPC("ReportDeath", PhotonTargets.All, ScorePlayer(), AiPhotonViewId());
        }
        photonView.RPC("Die", PhotonTargets.All, direction, 1f);
    }

    [PunRPC]
    protected void Die(Vector3 direction, float force)
    {
        if (isDead)
        {
            return;
        }
        bool spawned = hasSpawned;
        isDead = true;
        health = healthTarget = 0f;
        AIPlayer ai = this as AIPlayer;
        if (ai != null)
        {
            ai.DoDie();
        }
        if (spawned && PhotonNetwork.isMasterClient)
        {
            DropLoot();
        }
        if (currentDino != null)
        {
            DoDinoDismount();
        }
        AnimTransition(AnimationState.DEAD, true);
        DieStuff(ai != null);
        if (this == myPlayer)
        {
            OnMyDeath();
        }
    }

    /// <summary>
    /// The dead or not-yet-spawned state: not firing, hidden and not hittable.
    /// </summary>
    protected virtual void DieStuff(bool destroy = false)
    {
        if (fireEffect != null && fireEffect.IsPlaying())
        {
            fireEffect.StopEffect();
        }
        Hide();
    }

    /// <summary>
    /// The local player died: it watches its killer, and the match ends once its team is out.
    /// In a solo match the rank is the number of players still alive plus one.
    /// </summary>
    private void OnMyDeath()
    {
        RememberMyLoadout();
        if (lastAttacker != null && lastAttacker.IsAlive())
        {
            observerPlayer = lastAttacker;
            if (lastAttacker is AIPlayer)
            {
                lastAttacker.photonView.RPC("MarkSpectated", PhotonTargets.All);
            }
        }
        MatchManager mm = MatchManager.Instance();
        List<NetworkedPlayer> teammates = new List<NetworkedPlayer>();
        int alive = 0;
        foreach (NetworkedPlayer np in mm.NetworkedPlayers())
        {
            if (np != null && np != this && np.IsAlive())
            {
                alive++;
                if (IsTeammate(np))
                {
                    teammates.Add(np);
                }
            }
        }
        if (!HasTeam())
        {
            MenuMatchOverMP.Instance().Populate(alive + 1, mm.TotalPlayers());
        }
        mm.WaitForTeamToDie(teammates);
    }

    /// <summary>
    /// The last player (or team, the dead local player's too) standing wins: rank 1, and the match
    /// ends as after a death.
    /// </summary>
    private void CheckForWin()
    {
        if (won || this != myPlayer || !hasSpawned || MatchManager.isInTutorial || !MatchManager.InGame())
        {
            return;
        }
        MatchManager mm = MatchManager.Instance();
        foreach (NetworkedPlayer np in mm.NetworkedPlayers())
        {
            if (np != null && np != this && np.IsAlive() && !IsTeammate(np))
            {
                return;
            }
        }
        won = true;
        RememberMyLoadout();
        MenuMatchOverMP.Instance().Populate(1, HasTeam() ? mm.Totalteams() : mm.TotalPlayers());
        mm.WaitForTeamToDie(new List<NetworkedPlayer>());
    }

    #endregion

    #region Drops

    /// <summary>
    /// Asks the master client for this player's hidden drops: a health pack and a crate
    /// (answered by RegisterDrops and RegisterCrate).
    /// </summary>
    public void MakeDrops()
    {
        Arena.Current().photonView.RPC("MakeDrops", PhotonTargets.MasterClient, photonView.viewID);
        Arena.Current().photonView.RPC("MakeCrate", PhotonTargets.MasterClient, photonView.viewID);
    }

    [PunRPC]
    protected void RegisterDrops(int healthPickupViewId, int id2, int id3, int id4)
    {
        healthDropId = healthPickupViewId;
    }

    [PunRPC]
    protected void RegisterCrate(int crateViewId)
    {
        crateId = crateViewId;
    }

    // Master client: puts a carried pickup down at the player's feet.
    private void DropCarried(string arenaRpc, int pickupViewId)
    {
        if (pickupViewId >= 0 && PhotonNetwork.isMasterClient)
        {
            Arena.Current().photonView.RPC(arenaRpc, PhotonTargets.MasterClient, transform.position + Vector3.up * 0.5f, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f), pickupViewId);
        }
    }

    /// <summary>
    /// Master client, on death: the carried weapons, armour, ammo piles and health packs go into
    /// the player's crate, dropped where it died, with its health drop beside it. Without a crate
    /// each is dropped on its own.
    /// </summary>
    private void DropLoot()
    {
        Arena arena = Arena.Current();
        Vector3 position = transform.position + Vector3.up * 0.5f;
        PhotonView crate = PhotonView.Find(crateId);
        List<int> carried = new List<int>(healthPickupIds);
        foreach (int id in weaponPickupIds)
        {
            if (id >= 0)
            {
                carried.Add(id);
            }
        }
        foreach (int id in clothingPickupIds)
        {
            if (id >= 0)
            {
                carried.Add(id);
            }
        }
        if (crate != null)
        {
            foreach (int id in carried)
            {
                crate.RPC("AddPickup", PhotonTargets.All, id);
            }
            foreach (int id in ammoPickupIds)
            {
                arena.photonView.RPC("CrateAmmoPickup", PhotonTargets.MasterClient, id, crateId, position);
            }
            // The crate also hands out once each kind of ammo the player still carried.
            crate.RPC("SetAmmo", PhotonTargets.All, lightAmmo > 0, mediumAmmo > 0, heavyAmmo > 0);
            arena.photonView.RPC("DropCratePickup", PhotonTargets.MasterClient, position, Quaternion.identity, crateId);
        }
        else
        {
            for (int i = 0; i < weaponPickupIds.Length; i++)
            {
                DropCarried("DropGunPickup", weaponPickupIds[i]);
                DropCarried("DropClothingPickup", clothingPickupIds[i]);
            }
            foreach (int id in ammoPickupIds)
            {
                DropCarried("DropAmmoPickup", id);
            }
            foreach (int id in healthPickupIds)
            {
                DropCarried("DropHealthPickup", id);
            }
        }
        DropCarried("DropHealthPickup", healthDropId);
    }

    #endregion

    #region Dinosaurs

    /// <summary>
    /// A dino in reach: a bot that went for it asks to mount; the local player is offered a ride.
    /// </summary>
    public void RegisterDinosaurForPrompt(WorldDinosaur dino)
    {
        if (dino == null || !IsAlive() || IsOnDino() || !photonView.isMine)
        {
            return;
        }
        AIPlayer ai = this as AIPlayer;
        if (ai != null && ai.TargetingDino())
        {
            dino.photonView.RPC("Mount", PhotonTargets.MasterClient, photonView.viewID);
        }
        else if (this == myPlayer)
        {
            dinosInReach.Add(dino);
            promptDino = dino;
        }
    }

    // The dino is out of reach (or hidden): the ride is offered on one still in reach, if any.
    public void DeregisterDinosaurForPrompt(WorldDinosaur dino)
    {
        dinosInReach.Remove(dino);
        if (dino == promptDino)
        {
            promptDino = LastInReach(dinosInReach);
        }
    }

    // A tap on the HUD's ride button.
    public void RidePromptedDinosaur()
    {
        if (promptDino != null)
        {
            promptDino.photonView.RPC("Mount", PhotonTargets.MasterClient, photonView.viewID);
        }
    }

    [PunRPC]
    protected void MountDino(int dinoViewId)
    {
        PhotonView view = PhotonView.Find(dinoViewId);
        SetDino(view != null ? view.GetComponent<WorldDinosaur>() : null);
    }

    /// <summary>
    /// Riding: the dino's model goes under the player, its attack replaces the weapon and its size
    /// sets the navigation group. Mounting takes a moment during which the player stands still.
    /// </summary>
    protected void SetDino(WorldDinosaur dino)
    {
        if (baseDinoObj != null && (dino == null || dino != currentDino))
        {
            Destroy(baseDinoObj.gameObject);
            baseDinoObj = null;
        }
        currentDino = dino;
        if (dino != null && baseDinoObj == null && dino.basePrefab != null)
        {
            baseDinoObj = Instantiate(dino.basePrefab, transform);
            baseDinoObj.transform.localPosition = Vector3.zero;
            StartCoroutine(Mounting());
        }
        fireEffect.SetDino(baseDinoObj);
        if (dino == null)
        {
            SetNavGroup(E_NAV_GROUP.HUMAN);
            SetNavRadius(0.5f);
            _mounting = false;
            return;
        }
        switch (dino.dinoType)
        {
            case E_DINO_TYPE.REX:
                SetNavGroup(E_NAV_GROUP.LARGE);
                SetNavRadius(1.5f);
                break;
            case E_DINO_TYPE.TRI:
                SetNavGroup(E_NAV_GROUP.MEDIUM);
                SetNavRadius(1f);
                break;
            default:
                SetNavGroup(E_NAV_GROUP.SMALL);
                SetNavRadius(0.75f);
                break;
        }
    }

    private System.Collections.IEnumerator Mounting()
    {
        _mounting = true;
        yield return new WaitForSeconds(mountTime);
        _mounting = false;
    }

    /// <summary>
    /// Gets off: the master client puts the dino back in the world with its health, and every
    /// client unmounts the player.
    /// </summary>
    public void DoDinoDismount()
    {
        if (currentDino == null)
        {
            return;
        }
        Arena.Current().photonView.RPC("DismountDino", PhotonTargets.MasterClient, transform.position, bodyRotation, currentDino.photonView.viewID, currentDino.currentHealth);
        photonView.RPC("MountDino", PhotonTargets.All, -1);
    }

    #endregion

    #region Team help

    // Only bots come to a teammate's help (AIPlayer).
    public virtual void InformOfAttackedTeammate(NetworkedPlayer attacker)
    {
    }

    public virtual void InformOfAttackingTeammate(NetworkedPlayer target)
    {
    }

    #endregion
}
