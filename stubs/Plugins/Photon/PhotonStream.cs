// Stand-in for Photon PUN classic: PhotonStream (OnPhotonSerializeView's stream; this stand-in never serializes on its own).
using System.Collections.Generic;

public class PhotonStream
{
    private readonly List<object> data = new List<object>();
    private int next;

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        if (incomingData != null)
        {
            data.AddRange(incomingData);
        }
    }

    public bool isWriting { get; private set; }

    public void SendNext(object obj)
    {
        data.Add(obj);
    }

    public object ReceiveNext()
    {
        return next < data.Count ? data[next++] : null;
    }
}
