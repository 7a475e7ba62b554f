using UnityEngine;

/// <summary>
/// Ammunition of one weapon type lying in the world; players take it by touching it
/// (AmmoPickupTrigger → NetworkedPlayer.TryGetAmmo → PickUp). Only the master client creates one.
/// </summary>
public class AmmoPickup : WorldPickup
{
    private const string prefabPath = "Prefabs/AmmoPickup";

    [HideInInspector]
    public Weapon.Type ammoType;
    // Rounds in the pile, as many as a crate hands out of that type.
    [HideInInspector]
    public int amount;

    /// <summary>
    /// Null on other clients. A hidden pile waits out of sight until Drop or Crate places it.
    /// </summary>
    public static AmmoPickup Create(Weapon.Type ammoType, bool hidden)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return null;
        }
        AmmoPickup pickup = PhotonNetwork.InstantiateSceneObject(prefabPath, Vector3.down * 10, Quaternion.identity, 0, new object[0]).GetComponent<AmmoPickup>();
        if (pickup != null)
        {
            pickup.photonView.RPC("SetUp", PhotonTargets.All, (int)ammoType);
            pickup.isHidden = hidden;
        }
        return pickup;
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (photonView.isMine && isSetUp)
        {
            photonView.RPC("SetUp", newPlayer, (int)ammoType);
        }
    }

    /// <summary>
    /// Puts this (hidden) pile into crate crateId at the crate's position; the crate drops it when
    /// the crate itself is dropped.
    /// </summary>
    public void Crate(int crateId, Vector3 position)
    {
        PhotonView crate = PhotonView.Find(crateId);
        if (crate != null)
        {
            crate.RPC("AddPickup", PhotonTargets.All, photonView.viewID);
            Drop(position, Quaternion.identity, true);
        }
    }

    #region RPCs

    [PunRPC]
    protected void SetUp(int ammoType)
    {
        this.ammoType = (Weapon.Type)ammoType;
        switch (this.ammoType)
        {
            case Weapon.Type.LIGHT:
                amount = CratePickup.lightAmmoDrop;
                break;
            case Weapon.Type.MEDIUM:
                amount = CratePickup.mediumAmmoDrop;
                break;
            default:
                amount = CratePickup.heavyAmmoDrop;
                break;
        }
        Arena.Current().RegisterAmmoPickup(this);
        isSetUp = true;
        DisableShadows();
        MaximizeBoundsForAR();
    }

    /// <summary>
    /// The master client hands the rounds to the picker once and hides the pile.
    /// </summary>
    [PunRPC]
    public void PickUp(int pickerViewId)
    {
        if (!PhotonNetwork.isMasterClient || isHidden)
        {
            return;
        }
        PhotonView pickerView = PhotonView.Find(pickerViewId);
        NetworkedPlayer picker;
        if (pickerView != null && NetworkedPlayer.TryGetFromPhotonView(pickerView, out picker) && picker != null)
        {
            picker.photonView.RPC("GiveAmmo", PhotonTargets.All, (int)ammoType, amount, transform.position, photonView.viewID);
            isHidden = true;
            Uncrate();
        }
    }

    #endregion

    public override void RecoverSetup()
    {
        if (photonView.isMine && !isSetUp)
        {
            photonView.RPC("SetUp", PhotonTargets.All, (int)ammoType);
        }
    }
}
