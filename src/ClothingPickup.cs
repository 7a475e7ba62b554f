using UnityEngine;

/// <summary>
/// A piece of clothing (armour) lying in the world. Only the master client creates one; its
/// descriptor reaches every client through the SetUp RPC. Taking it hides it.
/// </summary>
public class ClothingPickup : WorldPickup
{
    private const string prefabPath = "Prefabs/ClothingPickup";

    public Clothing.ClothingComboDescriptor descriptor;

    #region Factory

    /// <summary>
    /// Rarity.COUNT and Clothing.Type.COUNT mean any. The item is drawn from the armour of that
    /// type up to that rarity. Null on other clients, and when the draw finds nothing (an empty
    /// list or a blacklisted item).
    /// </summary>
    public static ClothingPickup CreateRandom(Rarity rarity, Clothing.Type type)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return null;
        }
        if (rarity == Rarity.COUNT)
        {
            rarity = (Rarity)Random.Range(0, (int)Rarity.COUNT);
        }
        if (type == Clothing.Type.COUNT)
        {
            type = Clothing.RandomArmorType(false);
        }
        string id = PrefabFactory.Instance.RandomArmorPrefabId(rarity, type, false);
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }

        // The descriptor is read off a pooled copy of the item, which goes back to its pool.
        Clothing clothing = PrefabFactory.Instance.CreateClothingPrefab(id).GetComponent<Clothing>();
        clothing.Generate();
        clothing.Recycle();

        ClothingPickup pickup = PhotonNetwork.InstantiateSceneObject(prefabPath, Vector3.down * 10, Quaternion.identity, 0, new object[0]).GetComponent<ClothingPickup>();
        if (pickup != null)
        {
            pickup.descriptor = clothing.comboDescriptor;
            pickup.photonView.RPC("SetUp", PhotonTargets.All, JsonUtility.ToJson(clothing.comboDescriptor));
            pickup.isHidden = false;
        }
        return pickup;
    }

    #endregion

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (photonView.isMine && isSetUp)
        {
            photonView.RPC("SetUp", newPlayer, JsonUtility.ToJson(descriptor));
        }
    }

    #region RPCs

    [PunRPC]
    protected void SetUp(string descriptorJson)
    {
        descriptor = JsonUtility.FromJson<Clothing.ClothingComboDescriptor>(descriptorJson);
        Arena.Current().RegisterClothingPickup(this);
        isSetUp = true;
        DisableShadows();
        MaximizeBoundsForAR();
    }

    /// <summary>
    /// The master client gives the clothing to the picker (every client then dresses that player)
    /// and hides the pickup; a hidden pickup is only taken out of a crate.
    /// </summary>
    [PunRPC]
    public void PickUp(int pickerViewId)
    {
        if (!PhotonNetwork.isMasterClient || (isHidden && crateId == NOCRATE) || descriptor == null)
        {
            return;
        }
        PhotonView pickerView = PhotonView.Find(pickerViewId);
        NetworkedPlayer picker;
        if (pickerView != null && NetworkedPlayer.TryGetFromPhotonView(pickerView, out picker) && picker != null)
        {
            Util.LogFormat("{0} takes {1}", picker.name, descriptor.type);
            picker.photonView.RPC("GiveClothingPickup", PhotonTargets.All, photonView.viewID);
            isHidden = true;
            Uncrate();
        }
    }

    #endregion

    public override void RegisterWithPlayer(NetworkedPlayer player)
    {
        if (player != null && player == NetworkedPlayer.myPlayer)
        {
            player.RegisterClothingPickupForComparison(this);
        }
    }

    public override void DeregisterWithPlayer(NetworkedPlayer player)
    {
        if (player != null && player == NetworkedPlayer.myPlayer)
        {
            player.DeregisterClothingPickupForComparison(this);
        }
    }

    public override void RecoverSetup()
    {
        if (photonView.isMine && !isSetUp && descriptor != null)
        {
            photonView.RPC("SetUp", PhotonTargets.All, JsonUtility.ToJson(descriptor));
        }
    }

    protected override void SetUpVisual()
    {
        GameObject model = Clothing.CreateWorldModelFromDescriptor(descriptor);
        if (model != null)
        {
            model.transform.SetParent(transform, false);
            model.transform.localPosition = Vector3.zero;
        }
        hasVisual = true;
    }
}
