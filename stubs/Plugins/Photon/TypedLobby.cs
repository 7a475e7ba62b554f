// Stand-in for Photon PUN classic: TypedLobby (a named lobby; rooms are listed per lobby).
public class TypedLobby
{
    public string Name;
    public LobbyType Type;

    public TypedLobby(string name, LobbyType type)
    {
        Name = name;
        Type = type;
    }

    public bool IsDefault
    {
        get { return string.IsNullOrEmpty(Name); }
    }
}
