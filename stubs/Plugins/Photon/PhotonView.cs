// Stand-in for Photon PUN classic: PhotonView (view id registry, ownership, and RPCs delivered by name to [PunRPC] methods).
using System.Collections.Generic;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
    private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

    [SerializeField] private int id;
    public int ownerId;
    public object[] instantiationData;
    private bool awake;

    // Set by PhotonNetwork while it clones a prefab: the instantiation data its views take in Awake.
    internal static object[] dataForAwake;

    // The host sets it on scene views; PhotonNetwork.Instantiate sets it on instantiated ones.
    public int viewID
    {
        get { return id; }
        set
        {
            Unregister();
            id = value;
            if (awake)
            {
                Register();
            }
        }
    }

    public PhotonPlayer owner
    {
        get { return PhotonPlayer.Find(ownerId); }
    }

    public bool isMine
    {
        get { return ownerId == PhotonNetwork.player.ID || (owner == null && PhotonNetwork.isMasterClient); }
    }

    public static PhotonView Find(int viewID)
    {
        PhotonView view;
        return views.TryGetValue(viewID, out view) && view != null ? view : null;
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!CanSend(methodName))
        {
            return;
        }
        // Others and OthersBuffered reach no one, the local client being the only player;
        // AllBuffered runs once here and, unlike PUN, is not kept for players who join later.
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered)
        {
            return;
        }
        if (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient)
        {
            return;
        }
        PhotonDispatch.Rpc(this, methodName, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!CanSend(methodName))
        {
            return;
        }
        if (targetPlayer == null)
        {
            Debug.LogError("RPC \"" + methodName + "\" can't be sent to a null PhotonPlayer.");
            return;
        }
        // Any player but the local one gets nothing, where PUN would send it over the network.
        if (targetPlayer == PhotonNetwork.player)
        {
            PhotonDispatch.Rpc(this, methodName, parameters);
        }
    }

    private static bool CanSend(string methodName)
    {
        if (PhotonNetwork.offlineMode || PhotonNetwork.inRoom)
        {
            return true;
        }
        Debug.LogError("RPCs can only be sent in rooms. Call of \"" + methodName + "\" is dropped.");
        return false;
    }

    internal static bool IsTaken(int viewID)
    {
        return Find(viewID) != null;
    }

    internal static void ClearRegistry()
    {
        views.Clear();
    }

    internal void Unregister()
    {
        PhotonView registered;
        if (id != 0 && views.TryGetValue(id, out registered) && ReferenceEquals(registered, this))
        {
            views.Remove(id);
        }
    }

    private void Register()
    {
        if (id == 0)
        {
            return;
        }
        PhotonView other = Find(id);
        if (other != null && !ReferenceEquals(other, this))
        {
            Debug.LogError("PhotonView ID duplicate found: " + id + ". The view on " + name + " replaces the one on " + other.name + ".");
        }
        views[id] = this;
    }

    private void Awake()
    {
        awake = true;
        if (dataForAwake != null)
        {
            instantiationData = dataForAwake;
        }
        Register();
    }

    private void OnDestroy()
    {
        Unregister();
    }
}
