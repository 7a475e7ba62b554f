/*
 * A riderless dinosaur in the arena that players can walk up to and mount, kept in step across
 * clients through Photon. The master client spawns it, places it with Drop and grants mounts
 * through the Mount RPC. Update on every client reads the synced rider id and health, hides the
 * body while a living rider has it as their current dino or when health is at or below zero, and
 * fades a highlight circle in or out. Static per-type counters, raised in OnEnable and lowered in
 * OnDisable, cap how many of each kind GetDinosaurTypeForSpawn can pick.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

public class WorldDinosaur : Photon.PunBehaviour, IWorldPickup {
	[SerializeField]
	public E_DINO_TYPE dinoType;

	[SerializeField]
	protected WorldPickupTrigger pickupTrigger;
	[SerializeField]
	public BaseDinosaur basePrefab;
	[SerializeField]
	private Transform visualRoot;
	[SerializeField]
	private Transform highlightCircle;
	[HideInInspector]
	public float currentHealth;

	private Vector3 highlightFullScale;
	private Vector3 highlightNoScale;
	private float noScaleRate;

	private bool showHighlight;

	private float lastMountTime;

	/// <summary>
	/// Counts of currently enabled instances per type, shared by all instances and compared against
	/// the limits below when choosing a spawn type.
	/// </summary>
	private static int numRaptors = 0;
	private static int numTris = 0;
	private static int numRexes = 0;
	private static int rexLimit = 4;
	private static int triLimit = 6;
	private static int raptorLimit = 8;
	private static List<E_DINO_TYPE> availableDinoTypes = new List<E_DINO_TYPE>();

	private NavMeshObstacle _navMeshObstacle;
	private NavMeshObstacle navMeshObstacle {
		get {
			if (_navMeshObstacle == null) {
				_navMeshObstacle = GetComponent<NavMeshObstacle>();
			} 
			return _navMeshObstacle;
		}
	} 

	/// <summary>
	/// Builds a weighted pool with one entry per free slot of each allowed type, so types with more
	/// room are likelier to be chosen. For example, with only small dinos allowed, raptorLimit 8
	/// and 5 raptors enabled, the pool holds 3 RAPTOR entries. A type at or over its limit adds
	/// nothing, and an empty pool yields NONE.
	/// </summary>
	public static E_DINO_TYPE GetDinosaurTypeForSpawn(bool allowSmall, bool allowMedium, bool allowLarge) {
		availableDinoTypes.Clear();
		if (allowSmall) {
			for (int i = 0; i < (raptorLimit - numRaptors); ++i) {
				availableDinoTypes.Add(E_DINO_TYPE.RAPTOR);
			}
		}

		if (allowMedium) {
			for (int i = 0; i < (triLimit - numTris); ++i) {
				availableDinoTypes.Add(E_DINO_TYPE.TRI);
			}
		}

		if (allowLarge) {
			for (int i = 0; i < (rexLimit - numRexes); ++i) {
				availableDinoTypes.Add(E_DINO_TYPE.REX);
			}
		}

		if(availableDinoTypes.Count == 0) {
			return E_DINO_TYPE.NONE;
		}

		// The integer Random.Range excludes its upper bound, so every pool index can be picked.
		return availableDinoTypes[Random.Range(0,availableDinoTypes.Count)];
	}

	/// <summary>
	/// Only the master client spawns, and other clients get null. Any type other than TRI or REX
	/// falls back to the raptor prefab.
	/// </summary>
	public static WorldDinosaur Create(E_DINO_TYPE ofType) {
		if (!PhotonNetwork.isMasterClient) { return null; }

	
		string path = "Prefabs/Dinos/Raptor_World";
		switch (ofType) {
		case E_DINO_TYPE.TRI:
			path = "Prefabs/Dinos/Tric_World";
			break;
		case E_DINO_TYPE.REX:
			path = "Prefabs/Dinos/Rex_World";
			break;
		}
		// The scene object appears 10 units below the origin.
		WorldDinosaur dinosaur = PhotonNetwork.InstantiateSceneObject(path, Vector3.down * 10.0f, Quaternion.identity, 0, new object[]{ }).GetComponent<WorldDinosaur>();

		if (dinosaur != null) {
			dinosaur.isHidden = false;
			dinosaur.currentHealth = dinosaur.basePrefab.startingHealth;
		}
		return dinosaur;
	}

	private Animator _animator;
	public Animator animator {
		get {
			if (_animator == null) {
				_animator = GetComponentInChildren<Animator>();
			}
			return _animator;
		}
	}

	public void MatchAnimations(BaseDinosaur withBase, bool dismount = false) {
		withBase.MatchAnimations (this.animator, dismount);
	}

	/// <summary>
	/// Records the circle's full scale and shrinks it to zero. The shrink rate is 1.5 times the
	/// full x scale, so a full x scale of 2 gives a lerp rate of 3 per second.
	/// </summary>
	void Start () {
		Arena.Current().RegisterWorldDinosaur(this);
		highlightNoScale = Vector3.zero;
		if (highlightCircle != null) {
			highlightFullScale = highlightCircle.transform.localScale;
			highlightCircle.localScale = highlightNoScale;
			noScaleRate = highlightFullScale.x * 1.5f;
		}
		showHighlight = false;

		Util.MaximizeBoundsForAR (this.gameObject);
	}

	/// <summary>
	/// Types outside the three cases, such as NONE, leave every counter unchanged.
	/// </summary>
	void OnEnable() {
		switch (dinoType) {
		case E_DINO_TYPE.RAPTOR:
			numRaptors++;
			break;
		case E_DINO_TYPE.TRI:
			numTris++;
			break;
		case E_DINO_TYPE.REX:
			numRexes++;
			break;
		}
	}

	void OnDisable() {
		switch (dinoType) {
		case E_DINO_TYPE.RAPTOR:
			numRaptors--;
			break;
		case E_DINO_TYPE.TRI:
			numTris--;
			break;
		case E_DINO_TYPE.REX:
			numRexes--;
			break;
		}
	}

	protected bool isHidden;
	protected bool wasHidden;

	private bool syncInitialized;
	protected Vector3 syncedPosition;
	protected Quaternion syncedRotation;
	/// <summary>
	/// A value of -1 means no rider. Update compares riderId with prevRiderId to detect a change.
	/// </summary>
	protected int prevRiderId = -1;
	protected int riderId = -1;
	protected NetworkedPlayer rider;
	protected NetworkedPlayer prevRider;
	private int verticalResets = 0;

	/// <summary>
	/// Values are written in the order position, rotation, rider id, health, and must be read back
	/// in that same order. The first received update snaps the transform straight to the synced
	/// pose.
	/// </summary>
	protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting) {

			syncedPosition = transform.position;
			syncedRotation = transform.rotation;

			stream.SendNext(syncedPosition);
			stream.SendNext(syncedRotation);
			stream.SendNext(riderId);
			stream.SendNext(currentHealth);
		} else {
			syncedPosition = (Vector3)stream.ReceiveNext();
			syncedRotation = (Quaternion)stream.ReceiveNext();
			riderId = (int)stream.ReceiveNext();
			currentHealth = (float)stream.ReceiveNext();

			if (!syncInitialized) {
				transform.position = syncedPosition;
				transform.rotation = syncedRotation;
				syncInitialized = true;
			}
		}
	}

	/// <summary>
	/// The previous rider is kept because Update also hides the dino while that player is alive and
	/// still has it as their current dino.
	/// </summary>
	protected void SetRider(NetworkedPlayer r) {
		prevRider = rider;
		rider = r;
	}

	protected virtual void Update () {
		if (currentHealth <= 0f) {
			isHidden = true;
		} else {
			// The rider is looked up only on a change. If the view or player can't be found, the
			// rider stays as it was.
			if (riderId != prevRiderId) {
				if (riderId < 0) {
					SetRider(null);
				} else { 
					PhotonView riderView = PhotonView.Find(riderId);
					if (riderView != null) {
						NetworkedPlayer np = null;
						NetworkedPlayer.TryGetFromPhotonView(riderView, out np);
						if (np != null) {
							SetRider(np);
						}
					}
				}
			}
			isHidden = (rider != null && rider.currentDino == this && rider.IsAlive()) || (prevRider != null && prevRider.currentDino == this && prevRider.IsAlive());
		}

		// Hide and Show run only when visibility flips. On reappearing, the dino jumps to the
		// synced pose.
		if (isHidden != wasHidden) {
			if (isHidden) {
				Hide();
			} else {
				Show();
				transform.position = syncedPosition;
				transform.rotation = syncedRotation;
			}
			wasHidden = isHidden;
		}

		if (highlightCircle != null) {
			if (!isHidden && showHighlight) {
				if (highlightCircle.localScale != highlightFullScale) {
					// The circle grows at a fixed lerp rate of 10 per second and shrinks at
					// noScaleRate.
					highlightCircle.localScale = Vector3.Lerp(highlightCircle.localScale, highlightFullScale, 10.0f * Time.deltaTime);
				}
			} else {
				if (highlightCircle.localScale != highlightNoScale) {
					highlightCircle.localScale = Vector3.Lerp(highlightCircle.localScale, highlightNoScale, noScaleRate * Time.deltaTime);
				}
			}
		}

		// Non-owners follow the synced pose every frame without interpolation.
		if (!photonView.isMine) {
			transform.position = syncedPosition;
			transform.rotation = syncedRotation;
		}

		// Stored last so the next frame can detect a rider id change.
		prevRiderId = riderId;
	}

	public bool IsHidden() { 
		return isHidden;
	}
	protected void Show() { 
		// Only solid colliders are toggled, so trigger colliders stay active.
		foreach (Collider col in GetComponentsInChildren<Collider>()) { 
			if (!col.isTrigger) {
				col.enabled = true;
			}
		}

		foreach (MeshRenderer rend in visualRoot.GetComponentsInChildren<MeshRenderer>()) { 
			rend.enabled = true;
		}

		// The pickup trigger returns to its local origin, and nav mesh carving resumes around the
		// body.
		pickupTrigger.Enable();
		navMeshObstacle.carving = true;
	}
	protected void Hide() { 
		foreach (Collider col in GetComponentsInChildren<Collider>()) { 
			if (!col.isTrigger) {
				col.enabled = false;
			}
		}
		foreach (MeshRenderer rend in visualRoot.GetComponentsInChildren<MeshRenderer>()) { 
			rend.enabled = false;
		}
			 
		pickupTrigger.Disable();
		navMeshObstacle.carving = false;
	}

	/// <summary>
	/// Master only. The height is flattened to zero and the rider cleared. The dino is hidden when
	/// health is at or below zero, and otherwise follows the isHidden argument.
	/// </summary>
	public void Drop(Vector3 position, Quaternion orientation, float health, bool isHidden = false) {

		if (!PhotonNetwork.isMasterClient) { return; }

		position.y = 0f;

		syncedPosition = position;
		syncedRotation = orientation;
		transform.position = syncedPosition;
		transform.rotation = syncedRotation;

		currentHealth = health;
		if (currentHealth <= 0f) {
			this.isHidden = true;
			riderId = -1;
		} else {
			this.isHidden = isHidden;
			riderId = -1;
		}
	}

	/// <summary>
	/// Only a player arriving while health is above zero gets a prompt, and the highlight shows
	/// only for the local player.
	/// </summary>
	public virtual void RegisterWithPlayer(NetworkedPlayer player) {
		if(player != null && currentHealth > 0f) {
			if (player == NetworkedPlayer.myPlayer) {
				this.showHighlight = true;
			}
			player.RegisterDinosaurForPrompt(this);
		}
	}
	public virtual void DeregisterWithPlayer(NetworkedPlayer player) {
		// Only the local player is deregistered here.
		if(player != null && player == NetworkedPlayer.myPlayer) {
			this.showHighlight = false;
			player.DeregisterDinosaurForPrompt(this);
		}
	}

	/// <summary>
	/// The master client refuses a mount when health is at or below zero, or within one second of
	/// the last successful mount. It also refuses while any living player still has this as their
	/// current dino. A stale rider id with no such player is cleared.
	/// </summary>
	[PunRPC]
	private void Mount(int mounterId) {
		if (!PhotonNetwork.isMasterClient) { return; }
		if (currentHealth <= 0f) { return; }
		if (Time.time < lastMountTime + 1f) { return; }

		if(riderId >= 0) { 
			foreach(NetworkedPlayer existingPlayer in MatchManager.Instance().NetworkedPlayers()) {
				if (existingPlayer != null && existingPlayer.IsAlive() && existingPlayer.currentDino == this) {
					return;
				}
			}
			riderId = -1;
		}

		PhotonView playerView = PhotonView.Find(mounterId);
		if (playerView != null) { 
			NetworkedPlayer np;
			if (NetworkedPlayer.TryGetFromPhotonView(playerView, out np)) {
				if(np != null) {
					// Every client is told to mount through the player's own view, then the rider
					// id and cooldown time are set.
					np.photonView.RPC("MountDino", PhotonTargets.All, new object[]{photonView.viewID});
					riderId = mounterId;
					lastMountTime = Time.time;
				}
			}
		}
	}

	/// <summary>
	/// The synced pose is updated too, so Update and serialization don't pull the dino back to the
	/// old pose.
	/// </summary>
	public void ForcePlacement(Vector3 position, Quaternion orientation) {
		// Takes the given position whole, height included.
		this.transform.position = syncedPosition = position;
		this.transform.rotation = syncedRotation = orientation;
	}

	public Vector3 GetPosition() { 
		return this.transform.position;
	}

	public PhotonView GetPhotonView() {
		return this.photonView;
	}

	public WorldDinosaur GetWorldDinosaur() {
		return this;
	}

	/// <summary>
	/// Dinosaurs are reached through GetWorldDinosaur, and this returns null.
	/// </summary>
	public WorldPickup GetWorldPickup() {
		return null;
	}
}
