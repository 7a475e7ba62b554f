/// <summary>
/// JSON payload of the SetUpPlayer RPC.
/// </summary>
[System.Serializable]
public class PlayerSetupInfo
{
    public string headId;
    public string name;
}
