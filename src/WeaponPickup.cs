using UnityEngine;

/// <summary>
/// A weapon lying in the world. Only the master client creates one; its descriptor reaches every
/// client through the SetUp RPC. Taking it hides it (it is kept for the taker's later drop).
/// </summary>
public class WeaponPickup : WorldPickup
{
    private const string prefabPath = "Prefabs/WeaponPickup";

    public Weapon.WeaponDescriptor gunDescriptor;
    // Its capacity in ammo goes with the first take only (every client's GiveWeaponPickup sets it).
    [HideInInspector]
    public bool ammoTaken;

    // Default pickups are kept hidden by the Arena for players who die unarmed.
    private bool isDefault;

    #region Factory

    /// <summary>
    /// A random weapon of that rarity; NONE means any type. Null on other clients, and when the
    /// roll lands on a blacklisted weapon.
    /// </summary>
    public static WeaponPickup CreateRandom(Rarity rarity, Weapon.Type type = Weapon.Type.NONE)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return null;
        }
        return Create(DescriptorOf(type == Weapon.Type.NONE ? PrefabFactory.Instance.CreateWeaponPrefab(rarity) : PrefabFactory.Instance.CreateWeaponPrefab(rarity, type)), false);
    }

    /// <summary>
    /// AR matches draw from the same table.
    /// </summary>
    public static WeaponPickup CreateRandomForArMode(Rarity rarity)
    {
        return CreateRandom(rarity);
    }

    public static WeaponPickup CreateDefault()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return null;
        }
        WeaponPickup pickup = Create(Weapon.defaultDescriptor, true);
        if (pickup != null)
        {
            pickup.isHidden = true;
        }
        return pickup;
    }

    public static WeaponPickup CreateLight()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return null;
        }
        return Create(DescriptorOf(PrefabFactory.Instance.CreateWeaponPrefab(PrefabFactory.Instance.RandomLightPrefabId())), false);
    }

    public static WeaponPickup CreateFromDescriptor(Weapon.WeaponDescriptor descriptor)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return null;
        }
        return Create(descriptor, false);
    }

    /// <summary>
    /// Reads the descriptor off a pooled weapon and hands the weapon back to its pool.
    /// </summary>
    private static Weapon.WeaponDescriptor DescriptorOf(GameObject weaponObject)
    {
        Weapon weapon = weaponObject.GetComponent<Weapon>();
        weapon.Generate();
        weapon.Recycle();
        return weapon.descriptor;
    }

    private static WeaponPickup Create(Weapon.WeaponDescriptor descriptor, bool isDefault)
    {
        if (descriptor == null || PrefabFactory.Instance.IsBlackListed(descriptor.baseId))
        {
            return null;
        }
        WeaponPickup pickup = PhotonNetwork.InstantiateSceneObject(prefabPath, Vector3.down * 10, Quaternion.identity, 0, new object[0]).GetComponent<WeaponPickup>();
        if (pickup != null)
        {
            pickup.gunDescriptor = descriptor;
            pickup.isDefault = isDefault;
            pickup.photonView.RPC("SetUp", PhotonTargets.All, JsonUtility.ToJson(descriptor), isDefault);
            pickup.isHidden = false;
        }
        return pickup;
    }

    #endregion

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (photonView.isMine && isSetUp)
        {
            photonView.RPC("SetUp", newPlayer, JsonUtility.ToJson(gunDescriptor), isDefault);
        }
    }

    public Weapon.Type GetGunType()
    {
        return gunDescriptor != null ? gunDescriptor.type : Weapon.Type.NONE;
    }

    #region RPCs

    [PunRPC]
    protected void SetUp(string descriptorJson, bool isDefault)
    {
        gunDescriptor = JsonUtility.FromJson<Weapon.WeaponDescriptor>(descriptorJson);
        this.isDefault = isDefault;
        if (isDefault)
        {
            Arena.Current().RegisterDefaultGunPickup(this);
        }
        else
        {
            Arena.Current().RegisterGunPickup(this);
        }
        isSetUp = true;
        DisableShadows();
        MaximizeBoundsForAR();
    }

    /// <summary>
    /// The master client gives the weapon to the picker (every client then arms that player) and
    /// hides the pickup; a hidden pickup is only taken out of a crate.
    /// </summary>
    [PunRPC]
    public void PickUp(int pickerViewId)
    {
        if (!PhotonNetwork.isMasterClient || (isHidden && crateId == NOCRATE) || gunDescriptor == null)
        {
            return;
        }
        PhotonView pickerView = PhotonView.Find(pickerViewId);
        NetworkedPlayer picker;
        if (pickerView != null && NetworkedPlayer.TryGetFromPhotonView(pickerView, out picker) && picker != null)
        {
            Util.LogFormat("{0} takes {1}", picker.name, gunDescriptor.baseId);
            picker.photonView.RPC("GiveWeaponPickup", PhotonTargets.All, photonView.viewID);
            isHidden = true;
            Uncrate();
        }
    }

    #endregion

    public override void RegisterWithPlayer(NetworkedPlayer player)
    {
        if (player != null && player == NetworkedPlayer.myPlayer)
        {
            player.RegisterWeaponPickupForComparison(this);
        }
    }

    public override void DeregisterWithPlayer(NetworkedPlayer player)
    {
        if (player != null && player == NetworkedPlayer.myPlayer)
        {
            player.DeregisterWeaponPickupForComparison(this);
        }
    }

    public override void RecoverSetup()
    {
        if (photonView.isMine && !isSetUp && gunDescriptor != null)
        {
            photonView.RPC("SetUp", PhotonTargets.All, JsonUtility.ToJson(gunDescriptor), isDefault);
        }
    }

    /// <summary>
    /// The weapon's own model, laid under the pickup.
    /// </summary>
    protected override void SetUpVisual()
    {
        if (gunDescriptor != null)
        {
            Weapon weapon = Weapon.CreateFromDescriptor(gunDescriptor);
            weapon.transform.SetParent(transform, false);
            weapon.transform.localPosition = Vector3.zero;
        }
        hasVisual = true;
    }
}
