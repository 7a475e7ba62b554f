/*
 * A networked pickup whose position, rotation, hidden flag and crate link are replicated through
 * Photon serialization. The owning client writes its current transform on each serialization tick.
 * Other clients store the received values, snap to them on the first packet, and then ease toward
 * them in Update. Update also sets up the visual once the match is in game, and it switches
 * colliders, renderers, laser pointers and the pickup trigger whenever the hidden flag changes.
 * Only the master client can Drop the pickup, and Uncrate asks the linked crate's view to remove
 * this pickup on all clients.
 */
using UnityEngine;

public class WorldPickup : Photon.PunBehaviour, IWorldPickup
{
    /// <summary>
    /// Sentinel meaning the pickup is not linked to any crate; Uncrate does nothing while crateId
    /// holds it.
    /// </summary>
    protected  const int     NOCRATE = -1;

    [SerializeField]
    protected  WorldPickupTrigger   pickupTrigger;
    [SerializeField]
    private    Transform            visualParent; 

    public bool                     isPooled;


    protected  bool                 isSetUp    = false;
    protected  bool                 isHidden   = false;
    /// <summary>
    /// The last hidden state that Update acted on. Comparing it with isHidden makes Hide or Show
    /// run once per change instead of every frame.
    /// </summary>
    protected  bool                 wasHidden  = false;   
    /// <summary>
    /// Set after the first received packet, so the transform snaps to the synced values only once;
    /// later packets are reached by interpolation in Update.
    /// </summary>
    private    bool                 syncInitialized = false;    
    
    protected  Vector3              syncedPosition;  
    protected  Quaternion           syncedRotation;  
   
    
    [HideInInspector]
    public bool                     isVisible  = false;
    protected  bool                 hasVisual  = false;

    /// <summary>
    /// Placement captured in Awake, before any network packet moves the object.
    /// </summary>
    protected  Vector3              scenePosition;
    protected  Quaternion           sceneOrientation;
    
    [HideInInspector]
    public int                      crateId    = NOCRATE;       
    private    int                  verticalResets = 0;

    private    bool                 disabledShadows;         

    #region PHOTON CALLBACKS

    protected void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info )
    {
        // The reader must take the values in the same order the writer sends them: position,
        // rotation, hidden flag, then crate id.
        if( stream.isWriting )
        {
            syncedPosition = transform.position;
            syncedRotation = transform.rotation; 
            stream.SendNext( syncedPosition );
            stream.SendNext( syncedRotation );
            stream.SendNext( isHidden );
            stream.SendNext(crateId);
        }
        else
        {
            syncedPosition = (Vector3)stream.ReceiveNext();
            syncedRotation = (Quaternion)stream.ReceiveNext();
            isHidden = (bool)stream.ReceiveNext();
            crateId = (int)stream.ReceiveNext();
 
            if( !syncInitialized )
            {
                transform.position = syncedPosition;
                transform.rotation = syncedRotation; 
                syncInitialized = true;
            }
        }
    }

    #endregion

    #region UNITY CALLS

    protected virtual void Awake()
    {
        scenePosition       = transform.position;
        sceneOrientation    = transform.rotation;
    }

    protected virtual void Update()
    {
        // SetUpVisual sets hasVisual, so this branch fires at most once, and only while the pickup
        // is visible, not hidden, and the match is in game.
        if (!hasVisual && !isHidden && isVisible && MatchManager.InGame())
        {
            SetUpVisual();
        }

        if (isHidden != wasHidden)
        {
            if (isHidden)
            {
                Hide();
            }
            else
            {
                // On reappearing, the pickup jumps straight to the synced transform instead of
                // gliding from where it was hidden.
                Show();
                transform.position = syncedPosition;
                transform.rotation = syncedRotation;
            }

            wasHidden = isHidden;
        }

        if( !photonView.isMine )
        {
            if (transform.position != syncedPosition)
                transform.position = Vector3.Lerp( transform.position, syncedPosition, 5.0f * Time.deltaTime );
            if (transform.rotation != syncedRotation)
                transform.rotation = Quaternion.Slerp( transform.rotation, syncedRotation, 5.0f * Time.deltaTime );
        }
    }

    #endregion

    #region IWorldPickup implementation

    public bool IsHidden()
    {
        return isHidden;
    }

    protected void Show()
    {
        // Falls back to this object's own transform when no visual parent is assigned; Hide and
        // DisableShadows do the same.
        if (visualParent == null)
        {
            visualParent = transform;
        }

        LaserPointer[] lasers = visualParent.GetComponentsInChildren<LaserPointer>();
        for (int i = 0; i < lasers.Length; ++i)
        {
            lasers[i].gameObject.SetActive(true);
        }

        Collider[] cols = visualParent.GetComponentsInChildren<Collider>();
        for( int i = 0; i < cols.Length; ++i )
        {
            // Only solid colliders are toggled. Trigger colliders are left as they are.
            if (!cols[i].isTrigger)
                cols[ i ].enabled = true;
        }

        MeshRenderer[] vis = visualParent.GetComponentsInChildren<MeshRenderer>();
        for( int i = 0; i < vis.Length; ++i )
        {
            vis[ i ].enabled = true;
        }

        // The disabledShadows guard means shadow casting is switched off only once, even though
        // Show can run many times.
        DisableShadows();

        pickupTrigger.Enable();
    }

    public void Hide()
    {
        if (visualParent == null)
        {
            visualParent = transform;
        }

        LaserPointer[] lasers = visualParent.GetComponentsInChildren<LaserPointer>();
        for (int i = 0; i < lasers.Length; ++i)
        {
            lasers[i].gameObject.SetActive(false);
        }

        Collider[] cols = visualParent.GetComponentsInChildren<Collider>();
        for( int i = 0; i < cols.Length; ++i )
        {
            if (!cols[i].isTrigger)
                cols[ i ].enabled = false;
        }

        MeshRenderer[] vis = visualParent.GetComponentsInChildren<MeshRenderer>();
        for( int i = 0; i < vis.Length; ++i )
        {
            vis[ i ].enabled = false;
        }

        pickupTrigger.Disable();
    }

    protected void DisableShadows()
    {
        if (visualParent == null)
        {
            visualParent = transform;
        }

        if (!disabledShadows)
        {
            MeshRenderer[] visuals = visualParent.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < visuals.Length; ++i)
            {
                visuals[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }

            disabledShadows = true;
        }
    }

    public virtual void Drop( Vector3 position, Quaternion orientation, bool isHidden = false )
    {
        if( !PhotonNetwork.isMasterClient )
            return;

        // Height is flattened to zero. For example, (3, 1.5, -2) becomes (3, 0, -2).
        position.y = 0.0f;

        syncedPosition = position;
        syncedRotation = orientation; 

        transform.position = syncedPosition;
        transform.rotation = syncedRotation;

        // Only the flag is set here. Update applies Hide or Show on its next run, and
        // serialization carries the flag to other clients.
        this.isHidden = isHidden;
    }
    
    public void RegisterCrateId(int id)
    {
        this.crateId = id;
    }
    
    protected void Uncrate()
    {
        if (crateId != NOCRATE)
        {
            PhotonView pv = PhotonView.Find(crateId);
            if (pv != null)
            {
                // Sends this pickup's view id to the crate on all clients. crateId is cleared
                // afterward even when the crate view is not found, so the removal is attempted
                // once.
                pv.photonView.RPC("RemovePickup", PhotonTargets.All, new object[] { photonView.viewID });
            }

            crateId = NOCRATE;
        }
    }
    
    public virtual void RegisterWithPlayer( NetworkedPlayer player ) {}
    public virtual void DeregisterWithPlayer( NetworkedPlayer player ) {}

    public bool IsSetUp()
    {
        return this.isSetUp;
    }

    public virtual void RecoverSetup() { }

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    public PhotonView GetPhotonView()
    {
        return photonView;
    }

    public WorldDinosaur GetWorldDinosaur()
    {
        // Returns null here; GetWorldPickup returns this instance instead.
        return null;
    }
    
    public WorldPickup GetWorldPickup()
    {
        return this;
    }
    
    #endregion
    private void OnDestroy()
    {
        Util.LogFormat("Destroying {0}", name);
    }

    protected void MaximizeBoundsForAR(){
        Util.MaximizeBoundsForAR(this.gameObject);
    }

    protected virtual void SetUpVisual()
    {
        // The base version only marks the visual as done. An override that does not set hasVisual
        // leaves Update calling it every frame.
        hasVisual = true;
    }
}
