// Stand-in for Photon PUN classic: the [PunRPC] marker that PhotonView.RPC looks for.
using System;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
