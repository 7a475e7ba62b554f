// Stand-in for Photon PUN classic: LobbyType.
public enum LobbyType
{
    Default
}
