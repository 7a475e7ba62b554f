// SKELETON: members only; behaviour still to be written
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player in a match, human or (through AIPlayer) bot: spawn, movement, aim and attack, health,
/// ammo, pickups, teams, death and drops, and dinosaur riding.
/// </summary>
public class NetworkedPlayer : Photon.PunBehaviour
{
    public enum AnimationState
    {
        IDLE,
        IDLE_SHOOT
    }

    // The local human player, and the player the local view follows.
    public static NetworkedPlayer myPlayer;
    public static NetworkedPlayer observerPlayer;
    // The local player's last loadout, kept for the results screen.
    public static Clothing.ClothingComboDescriptor[] myClothingDescriptors;
    public static Weapon.WeaponDescriptor[] myGunDescriptors;

    protected static Dictionary<PhotonView, NetworkedPlayer> photonViewDictionary = new Dictionary<PhotonView, NetworkedPlayer>();

    public FireEffect fireEffect;
    public bool hasSpawned;
    public bool isDead;
    public bool aimingUp;
    public float health;
    public float maxHealth;
    public int teamId;
    public Vector3 nextSpawnPosition;
    public E_NAV_GROUP navGroup;
    public WorldDinosaur currentDino;

    [SerializeField] protected float runSpeed;
    [SerializeField] protected float dmgFalloff;

    protected Body body;
    protected BaseDinosaur baseDinoObj;
    protected string headId;
    protected bool _mounting;
    protected bool isVisible;
    protected float avgDmg;
    protected float healthTarget;
    protected int healthPacks;
    protected float modifiedRunSpeed;
    protected float navRadius;
    protected float range;
    protected float lastAim;
    protected Vector3 lastPos;
    protected Vector3 moveDirection;
    protected Vector3 moveVelocity;
    protected Vector3 targetLegDirection;
    protected Quaternion bodyRotation;

    protected Weapon.WeaponDescriptor currentWeaponDescriptor;
    protected Weapon.WeaponDescriptor meleeDescriptor;
    protected Weapon.WeaponDescriptor lightDescriptor;
    protected Weapon.WeaponDescriptor mediumDescriptor;
    protected Weapon.WeaponDescriptor heavyDescriptor;
    protected int lightAmmo;
    protected int mediumAmmo;
    protected int heavyAmmo;

    public static void Create() { throw new System.NotImplementedException("SKELETON"); }

    public static void SetMySpawnPosition(Vector3 position) { throw new System.NotImplementedException("SKELETON"); }

    public static bool TryGetFromPhotonView(PhotonView view, out NetworkedPlayer player) { throw new System.NotImplementedException("SKELETON"); }

    protected virtual void Awake() { throw new System.NotImplementedException("SKELETON"); }

    protected virtual void Update() { throw new System.NotImplementedException("SKELETON"); }

    protected virtual void OnDestroy() { throw new System.NotImplementedException("SKELETON"); }

    protected virtual void PosePlayer() { throw new System.NotImplementedException("SKELETON"); }

    protected virtual void SetNavRadius(float radius) { throw new System.NotImplementedException("SKELETON"); }

    protected virtual void SetNavGroup(E_NAV_GROUP grp) { throw new System.NotImplementedException("SKELETON"); }

    protected virtual void Spawn() { throw new System.NotImplementedException("SKELETON"); }

    protected virtual void DieStuff(bool destroy = false) { throw new System.NotImplementedException("SKELETON"); }

    public virtual void InformOfAttackedTeammate(NetworkedPlayer attacker) { throw new System.NotImplementedException("SKELETON"); }

    public virtual void InformOfAttackingTeammate(NetworkedPlayer target) { throw new System.NotImplementedException("SKELETON"); }

    public int AiPhotonViewId() { throw new System.NotImplementedException("SKELETON"); }

    public bool IsAlive() { throw new System.NotImplementedException("SKELETON"); }

    public bool IsOnDino() { throw new System.NotImplementedException("SKELETON"); }

    public bool IsTeammate(NetworkedPlayer other) { throw new System.NotImplementedException("SKELETON"); }

    public bool HasTeam() { throw new System.NotImplementedException("SKELETON"); }

    public bool MovementLocked() { throw new System.NotImplementedException("SKELETON"); }

    public bool MeleeDistance(out float distance) { throw new System.NotImplementedException("SKELETON"); }

    public float PreferredDinoDistance() { throw new System.NotImplementedException("SKELETON"); }

    public bool IsPickupWorthwhile(IWorldPickup pickup, float lootiness) { throw new System.NotImplementedException("SKELETON"); }

    public Body GetBody() { throw new System.NotImplementedException("SKELETON"); }

    public Clothing.ClothingComboDescriptor[] ClothingDescriptors() { throw new System.NotImplementedException("SKELETON"); }

    public Weapon.WeaponDescriptor[] GunDescriptors() { throw new System.NotImplementedException("SKELETON"); }

    public void SetSpawnPosition(Vector3 position) { throw new System.NotImplementedException("SKELETON"); }

    public void MakeDrops() { throw new System.NotImplementedException("SKELETON"); }

    public bool CheckAmmo(Weapon.Type type) { throw new System.NotImplementedException("SKELETON"); }

    public bool SpendAmmo(Weapon.Type type) { throw new System.NotImplementedException("SKELETON"); }

    public void TryGetAmmo(AmmoPickup pickup) { throw new System.NotImplementedException("SKELETON"); }

    public void TryGetAmmo(CratePickup crate) { throw new System.NotImplementedException("SKELETON"); }

    public void TrySwitchGun() { throw new System.NotImplementedException("SKELETON"); }

    public void UseHealth() { throw new System.NotImplementedException("SKELETON"); }

    public void FireOneOffAttack() { throw new System.NotImplementedException("SKELETON"); }

    public void DoLunge(float distance, float speed) { throw new System.NotImplementedException("SKELETON"); }

    public void DoMeleeAnimation(string animationTrigger) { throw new System.NotImplementedException("SKELETON"); }

    public void DoWeaponAnimation() { throw new System.NotImplementedException("SKELETON"); }

    public void ShowConsumableWeapon() { throw new System.NotImplementedException("SKELETON"); }

    public void HideConsumableWeapon() { throw new System.NotImplementedException("SKELETON"); }

    public void ShowTeammateMarker() { throw new System.NotImplementedException("SKELETON"); }

    public void DoDinoDismount() { throw new System.NotImplementedException("SKELETON"); }

    public void RegisterDinosaurForPrompt(WorldDinosaur dino) { throw new System.NotImplementedException("SKELETON"); }

    public void DeregisterDinosaurForPrompt(WorldDinosaur dino) { throw new System.NotImplementedException("SKELETON"); }

    public void RegisterHealthPickupForComparison(HealthPickup pickup) { throw new System.NotImplementedException("SKELETON"); }

    public void DeregisterHealthPickupForComparison(HealthPickup pickup) { throw new System.NotImplementedException("SKELETON"); }

    protected void Hide() { throw new System.NotImplementedException("SKELETON"); }

    protected void SetDino(WorldDinosaur dino) { throw new System.NotImplementedException("SKELETON"); }

    protected void SwitchToGun(Weapon.Type type) { throw new System.NotImplementedException("SKELETON"); }

    protected void AimUpOrDown() { throw new System.NotImplementedException("SKELETON"); }

    protected void AnimTransition(AnimationState state, bool force) { throw new System.NotImplementedException("SKELETON"); }

    protected Vector3 ComputeLegDirection(Vector3 moveDirection, Vector3 bodyForward) { throw new System.NotImplementedException("SKELETON"); }

    protected void SyncedMovement() { throw new System.NotImplementedException("SKELETON"); }

    protected void ProcessHealth() { throw new System.NotImplementedException("SKELETON"); }

    protected void ProcessPlayArea() { throw new System.NotImplementedException("SKELETON"); }

    protected void TryRegisterAsMyTeammate() { throw new System.NotImplementedException("SKELETON"); }

    protected void TryShowTeamSpawn() { throw new System.NotImplementedException("SKELETON"); }

    protected void UpdateFootstepSurface(bool b) { throw new System.NotImplementedException("SKELETON"); }

    protected void UpdateRadius(float radius) { throw new System.NotImplementedException("SKELETON"); }

    protected void UpdateRunSpeed() { throw new System.NotImplementedException("SKELETON"); }

    protected float RunSpeed() { throw new System.NotImplementedException("SKELETON"); }

    protected float WalkSpeed() { throw new System.NotImplementedException("SKELETON"); }

    protected float SpeedMultiplier() { throw new System.NotImplementedException("SKELETON"); }

    // RPCs

    [PunRPC]
    protected void SetUpPlayer(string playerSetupInfoJson, bool isAlive) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void DoSpawn() { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void AssignTeam(int teamId) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void Die(Vector3 direction, float force) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected virtual void HitCheck(float damage, Vector3 hitPosition, Vector3 hitDirection, int shooterId, int shooterAiPhotonViewId, Weapon.Effect weaponEffect) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void HitCheck(Vector3 projectilePosition, int projectileViewId) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected virtual void MeleeHitCheck(float damage, Vector3 hitPosition, Vector3 hitDirection, int shooterId, int shooterAiPhotonViewId, int effectType, Weapon.Effect weaponEffect) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void GiveAmmo(int ammoType, int amount, Vector3 sourcePosition, int sourcePickupViewId) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void GiveHealthPickup(int healthPickupViewId) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void ApplyPickup(int pickupType) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void MountDino(int dinoViewId) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void PickupGunAnim() { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void PickupOtherAnim() { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void StartFireEffect() { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void StopFireEffect() { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void RegisterCrate(int crateViewId) { throw new System.NotImplementedException("SKELETON"); }

    [PunRPC]
    protected void RegisterDrops(int healthPickupViewId, int id2, int id3, int id4) { throw new System.NotImplementedException("SKELETON"); }
}
