using UnityEngine;

/// <summary>
/// Something in the world a player can walk up to and take: a loot pickup or a rideable dinosaur.
/// </summary>
public interface IWorldPickup
{
    bool IsHidden();
    Vector3 GetPosition();
    PhotonView GetPhotonView();
    WorldDinosaur GetWorldDinosaur();
    WorldPickup GetWorldPickup();
    void RegisterWithPlayer(NetworkedPlayer player);
    void DeregisterWithPlayer(NetworkedPlayer player);
}
