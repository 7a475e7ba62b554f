// Stand-in for Photon PUN classic: PhotonPlayer (the local client is the only player there is).
using System;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    public readonly bool IsLocal;

    internal PhotonPlayer(bool isLocal, int id)
    {
        IsLocal = isLocal;
        ID = id;
        NickName = string.Empty;
        CustomProperties = new Hashtable();
    }

    public int ID { get; internal set; }

    public string NickName { get; set; }

    [Obsolete("Use NickName.")]
    public string name
    {
        get { return NickName; }
        set { NickName = value; }
    }

    public string UserId { get; internal set; }

    public Hashtable CustomProperties { get; internal set; }

    public bool IsMasterClient
    {
        get { return PhotonNetwork.masterClient == this; }
    }

    /// <summary>
    /// Ignores expectedValues and webForward, so the merge is never conditional; in PUN,
    /// expectedValues lets the server apply it only on matching values.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        CustomProperties.Merge(propertiesToSet);
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.Notify("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet });
        }
    }

    public static PhotonPlayer Find(int ID)
    {
        PhotonPlayer local = PhotonNetwork.player;
        return ID > 0 && local.ID == ID ? local : null;
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'", ID, NickName);
    }
}
