using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs an AR match: AR mode and the AR session last as long as its scene, each player brings an
/// ArClient, and the match (players, loot, countdown) starts once the table surface is placed.
/// </summary>
public class ArMatchManager : Singleton<ArMatchManager>
{
    // True while an AR match is played.
    public static bool inArMode;

    // The match itself (MatchManager); it stays off until placement is final.
    [SerializeField]
    private GameObject match;

    private readonly List<ArClient> clients = new List<ArClient>();
    private bool spawned;

    protected override void Awake()
    {
        base.Awake();
        inArMode = true;
    }

    private void Start()
    {
        // The camera view replaces the menus while the player scans and places the surface.
        MenusManager.Instance().CloseAllMenus();
        ConnectionOverlay.Instance().HideAll();
        ArSupportWrapper.Instance().StartSession(true);

        // Each player brings its own client, which Photon replicates to the others.
        PhotonNetwork.Instantiate("ArClient", Vector3.zero, Quaternion.identity, 0);
    }

    private void OnDestroy()
    {
        // Leaving the scene by any way ends AR mode: the session stops and the AR space is forgotten.
        inArMode = false;
        if (ArSupportWrapper.Instance() != null)
        {
            ArSupportWrapper.Instance().StartSession(false);
        }
        ArPlaySurface.matrix = Matrix4x4.identity;
        Shader.SetGlobalFloat("_GlobalArToggle", 0f);
        ArPlane.showPlanes = true;
    }

    public void RegisterClient(ArClient client)
    {
        if (!clients.Contains(client))
        {
            clients.Add(client);
        }
    }

    public void UnregisterClient(ArClient client)
    {
        clients.Remove(client);
    }

    /// <summary>
    /// Called on every client once placement is final (and again on each later change of the
    /// flag); only the first call starts the match.
    /// </summary>
    public void SpawnPlayers()
    {
        if (spawned)
        {
            return;
        }
        spawned = true;

        Util.LogFormat("Spawning players for {0} AR clients", clients.Count);
        match.SetActive(true);
        StartCoroutine(OutfitWhenStarted());
    }

    // Once everyone has spawned, the master gives each player uncommon armour, a melee weapon and health.
    private IEnumerator OutfitWhenStarted()
    {
        while (!MatchManager.InGame())
        {
            yield return null;
        }
        if (PhotonNetwork.isMasterClient)
        {
            foreach (NetworkedPlayer player in FindObjectsOfType<NetworkedPlayer>())
            {
                Arena.Current().OutfitPlayerForArMode(player);
            }
        }
    }
}
