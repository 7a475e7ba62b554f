/*
 * Runs one multiplayer match on Photon: it tracks the networked players, fills teams with humans
 * and AI bots, counts down to the start, spawns loot, keeps a replicated scoreboard, and ends or
 * abandons the match. Start builds the team tables and launches the coroutines. The master client
 * drives the countdown through RegisterStartMatch and StartMatch, adds AIs and loot, and assigns
 * teams. Other clients mirror its state through RPCs and OnPhotonSerializeView. Scoreboard rows
 * are keyed by a PhotonPlayer plus an AI view id, which is negative for humans. Several loops let
 * a client take the master role when the current master stalls or performs worse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Photon;
using ExitGames.Client.Photon;

public partial class MatchManager : Photon.PunBehaviour {
  /// <summary>
  /// Read in Start from the room's gameType property, falling back to
  /// GameController.SelectedGameType. SOLO and AR skip team assignment, and ReportHit and
  /// ReportTarget ignore SOLO.
  /// </summary>
  public GameType gameType;
  [SerializeField]
  protected GameObject inputManager;
  [SerializeField]
  protected GameObject gameplayCanvas;
  [SerializeField]
  protected Text playersText;
  [SerializeField]
  protected Text numPlayersText;
  [SerializeField]
  protected Text botsText;
  [SerializeField]
  protected Text numBotsText;
  [SerializeField]
  protected Text gameText;
  [SerializeField]
  private Transform joinLeavePanel;
  [SerializeField]
  private Text joinLeaveEntry;
  [SerializeField]
  private Color joinColor;
  [SerializeField]
  private Color leaveColor;

  /// <summary>
  /// The local human's own row, rewritten in UpdateMatchScoreboard whenever an update names the
  /// local player with a negative AI view id. The scoreboardEntries list below holds every live
  /// row, humans and AIs. SortScores replaces that list with a freshly sorted one.
  /// </summary>
  private ScoreboardEntry _myScore;

  // MP
  private List<ScoreboardEntry> scoreboardEntries = new List<ScoreboardEntry>();
  /// <summary>
  /// Players and AIs this client has seen die, filled on every client by ReportKill and
  /// ReportBoundsDeath. The master removes killed rows from scoreboardEntries, so this list is what
  /// lets it tell a killer who already died from one who never had a row.
  /// </summary>
  private List<ScoreboardEntry> deadPlayers = new List<ScoreboardEntry>();
	/// <summary>
	/// Filled through AddNetworkedPlayer and RemoveNetworkedPlayer. Entries can be destroyed
	/// objects, which is why most loops test each one for null first.
	/// </summary>
	protected List<NetworkedPlayer> networkedPlayers = new List<NetworkedPlayer>();
  /// <summary>
  /// Scoreboard size at the last status push. Starting at -1 makes the first in-game Update push a
  /// status even when the count matches.
  /// </summary>
  private int lastPlayerCount = -1;
  private int numRealPlayers;
  private int numFakePlayers;
  private int mapId;	
  /// <summary>
  /// Primary teams, sized in Start by game type with a capacity of 1, 2 or 4. Occupancy and party
  /// ids are meaningful only on the master and are rebuilt by RecoverTeams after a master switch.
  /// </summary>
  private TeamDefinition[] teams;
  /// <summary>
  /// Overflow teams, one per room slot, whose ids continue after the primary ones. They are used
  /// only when no primary team has room.
  /// </summary>
  private TeamDefinition[] extraTeams;
  /// <summary>
  /// One random normalized spawn point per team id, covering both primary and extra ids.
  /// </summary>
  private Vector2[] teamSpawns;
  public Arena arena;
  /// <summary>
  /// Set by the most recent Awake. Instance, InGame and PlayersLeft read it.
  /// </summary>
  private static MatchManager matchManager;

  /// <summary>
  /// Time.time when Start ran. On the master, DeclareArrival subtracts the elapsed time from the
  /// timer length to tell late joiners how much countdown is left.
  /// </summary>
  private float startTime;
  /// <summary>
  /// Set when a RegisterStartMatch RPC arrives. Resurrect, CalculateStartupFps and
  /// OnMasterClientSwitched check it to see whether a countdown is already running.
  /// </summary>
  private bool registeredStartMatch;
  private float nextExpectedUsersUpdate;
  /// <summary>
  /// Pending UpdateExpectedUsers runs. Update consumes one at most every 0.5 seconds.
  /// </summary>
  private int expectedUsersUpdateCounter;

  private float nextPlayerListRefresh;

  private float totalStartupTime;
  private int totalStartupFrames;
  /// <summary>
  /// Starts at 100, so the reported minimum never exceeds 100 fps, even if every frame was faster.
  /// </summary>
  private float worstStartupFps = 100.0f;
  private bool reportedStartupFps = false;

  private Job startMatchJob;
  private double photonStartTime;

  // Signaled by master client when the main sequence begins
  protected bool matchStarted;
  /// <summary>
  /// totalPlayers and totalTeams are sent by OnPhotonSerializeView together with matchStarted and
  /// lootDropped, so non-owners see the owner's values.
  /// </summary>
  protected int totalPlayers;
  protected int totalTeams;

  /// <summary>
  /// Number of loot drops the master has spawned. It indexes the arena's loot areas first and is
  /// replicated, so a new master can resume from it.
  /// </summary>
  protected int lootDropped;

  /// <summary>
  /// Master client seen on the previous MasterSwitchLoop pass. A change resets the local candidacy
  /// streak.
  /// </summary>
  private PhotonPlayer lastMaster;

  private bool android_applicationPaused;
  private bool android_applicationInFocus = true;

  // Set to true once the local player has left the match (EndMatch or LeaveEarly)
  protected bool hasLeftMatch = false;

	// Used in offline mode, where there is no real room
	private bool isOpen_offline = true;

  /// <summary>
  /// Static, so other code can read it without an instance. Awake sets it from whether this manager
  /// is a TutorialManager.
  /// </summary>
  public static bool isInTutorial = false;

  /// <summary>
  /// Returns the manager set by the last Awake. It can be null before any match scene has loaded.
  /// </summary>
  public static MatchManager Instance() {
    return matchManager;
  }

  /// <summary>
  /// Gives the normalized spawn anchor for a team. An id outside the table, such as a player with
  /// no team, gets a fresh random point on every call. teamSpawns is filled in Start, so this must
  /// not be called earlier.
  /// </summary>
  public Vector2 GetNormalizedSpawnBasis(int teamId) {
    if (teamId < 0 || teamId >= teamSpawns.Length) {
      return new Vector2(Random.value, Random.value);
    }
    return teamSpawns[teamId];
  }

  /// <summary>
  /// True only when a manager exists and its matchStarted flag is set, either locally by the master
  /// or through replication.
  /// </summary>
  public static bool InGame() {
    if (MatchManager.matchManager == null) {
      return false;
    }
    return (MatchManager.matchManager.matchStarted);
  }

  /// <summary>
  /// Registers this instance as the singleton, counts the game, prepares missions and unfreezes
  /// input. It runs before Start, so Instance is usable from other objects' Start methods.
  /// </summary>
  protected virtual void Awake() {
    GameController.gamesPlayed++;

    MissionsManager.Instance().SetupRun();
    if (this is TutorialManager) {
      isInTutorial = true;
    }
    else {
      isInTutorial = false;
    }

    MatchManager.matchManager = this;

    InputManager.Unfreeze();
  }

  /// <summary>
  /// Scans networkedPlayers linearly for the closest living player that isn't a teammate, comparing
  /// squared distances to avoid square roots. Returns null when toPlayer is null or no candidate
  /// exists.
  /// </summary>
  public NetworkedPlayer GetNearestEnemy(NetworkedPlayer toPlayer) {
    if (toPlayer == null) {
      return null;
    }

    NetworkedPlayer foundPlayer = null;
    float bestDistanceSqr = float.PositiveInfinity;
    float distSqr;
    foreach(NetworkedPlayer np in networkedPlayers) {
      if (np == toPlayer || np == null || np.IsTeammate(toPlayer) || !np.IsAlive()) {
        continue;
      }

      distSqr = Vector3.SqrMagnitude(np.transform.position - toPlayer.transform.position);
      if (foundPlayer == null || distSqr < bestDistanceSqr) {
        foundPlayer = np;
        bestDistanceSqr = distSqr;
      }
    }

    return foundPlayer;
  }

  public void WaitForTeamToDie(List<NetworkedPlayer> teammates) {
    StartCoroutine(teamDieLoop(teammates));
  }

  /// <summary>
  /// Polls once per second until the list is empty or none of the teammates is alive. It then hides
  /// the gameplay UI, fills the match-over menu with the surviving team count plus one and the team
  /// total, waits 3 seconds and ends the match.
  /// </summary>
  private IEnumerator teamDieLoop(List<NetworkedPlayer> teammates) {
    bool stillSpectating = false;
    while(true) {
      yield return Util.WaitForSeconds(1f);

      if (teammates.Count == 0) {
        break;
      }

      stillSpectating = false;
      for (int i = 0; i < teammates.Count; i++) {
        if (teammates[i] != null && teammates[i].IsAlive()) {
          stillSpectating = true;
          break;
        }
      }

      if (!stillSpectating) {
        break;
      }
    }
    UIManager.Instance().HideGameplayUI();
    MenuMatchOverMP.Instance().Populate(MatchManager.Instance().RemainingTeams() + 1, MatchManager.Instance().Totalteams());
    yield return Util.WaitForSeconds(3f);
    EndMatch();
  }

  /// <summary>
  /// Master only. It sets an AI's spawn either near the first human teammate's planned spawn or
  /// near its team's anchor, so AI squads start together with their humans.
  /// </summary>
  public void PlaceAINearHumanTeammate(NetworkedPlayer player) {
    if (!PhotonNetwork.isMasterClient || player == null) {
      return;
    }

    Vector2 normalizedPosition;
    Vector2 aroundOffset;
    Vector2 walkablePosition;
    foreach (NetworkedPlayer np in networkedPlayers) {
      if (np == null || np is AIPlayer || !np.IsTeammate(player)) {
        continue;
      }

      // The offset is a random unit direction scaled to 0.075 to 0.1 normalized units, then
      // snapped to walkable ground. The method returns after the first non-AI teammate it finds.
      normalizedPosition = Arena.Current().WorldPositionToNormalizedPosition(np.nextSpawnPosition);
      Util.LogFormat("Setting AI {0} initial position near player {1}", player.name, np.name);
      aroundOffset = new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)).normalized * Random.Range(0.075f, 0.1f);
      player.SetSpawnPosition(Arena.Current().NormalizedPositionToWalkablePosition(normalizedPosition + aroundOffset, out walkablePosition));
      return;
    }

    // No human teammate was found, so the AI is scattered a tighter 0.02 to 0.05 around the team
    // anchor.
    normalizedPosition = GetNormalizedSpawnBasis(player.teamId);
    aroundOffset = new Vector2(
        Random.Range(-1.0f, 1.0f),
        Random.Range(-1.0f, 1.0f)).normalized * Random.Range(0.02f, 0.05f);
    player.SetSpawnPosition(Arena.Current().NormalizedPositionToWalkablePosition(normalizedPosition + aroundOffset, out walkablePosition));
  }

  /// <summary>
  /// Master only. When a player's spawn changes, every AI teammate whose planned spawn lies more
  /// than 0.2 normalized units away is moved to a random point 0.075 to 0.1 around the new spawn.
  /// The distance is compared in normalized arena space, not in world units.
  /// </summary>
  public void InformAIsOfSpawnChange(NetworkedPlayer player) {
    if (!PhotonNetwork.isMasterClient || player == null) {
      return;
    }

    Vector2 normalizedPosition = Arena.Current().WorldPositionToNormalizedPosition(player.nextSpawnPosition);
    Vector2 walkablePosition;
    Vector2 aroundOffset;
    foreach (NetworkedPlayer np in networkedPlayers) {
      if (np == null || !(np is AIPlayer)) {
        continue;
      }

      if (np.IsTeammate(player) && Vector3.Distance(Arena.Current().WorldPositionToNormalizedPosition(np.nextSpawnPosition), Arena.Current().WorldPositionToNormalizedPosition(player.nextSpawnPosition)) > 0.2f) {
        aroundOffset = new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)).normalized * Random.Range(0.075f, 0.1f);
        StartCoroutine(WaitThenSetSpawnPosition(np, Arena.Current().NormalizedPositionToWalkablePosition(normalizedPosition + aroundOffset, out walkablePosition)));
      }
    }
  }

  private IEnumerator WaitThenSetSpawnPosition(NetworkedPlayer np, Vector3 position) {
    // A random 0.1 to 0.8 second delay staggers the AI moves. The null check covers an AI
    // destroyed during the wait.
    yield return Util.WaitForSeconds(Random.Range(0.1f, 0.8f), 0.2f);

    if (np != null) {
      np.SetSpawnPosition(position);
    }
  }

  /// <summary>
  /// Counts the entries of type AIPlayer. It is used by the team loop and the start sequence to cap
  /// bot numbers.
  /// </summary>
  public int NumAiPlayers() {
    int toReturn = 0;
    foreach(NetworkedPlayer np in networkedPlayers) {
      if (np is AIPlayer) {
        toReturn++;
      }
    }

    return toReturn;
  }

  /// <summary>
  /// Returns -1 when no manager exists, when the local player has left, or when there is no
  /// scoreboard. Otherwise it returns the scoreboard row count, which shrinks as the master removes
  /// killed entries.
  /// </summary>
  public static int PlayersLeft() {
    if (matchManager == null) {
      return -1;
    }
    if (matchManager.GameHasEnded()) {
      return -1;
    }

    if (matchManager.ScoresList() != null) {
      return matchManager.ScoresList().Count;
    }

    return -1;
  }

  /// <summary>
  /// The Contains check keeps each player listed once, even when registration runs more than once.
  /// </summary>
  public void AddNetworkedPlayer(NetworkedPlayer np) {
    if (!networkedPlayers.Contains(np)) {
      networkedPlayers.Add(np);
    }
  }

  public void RemoveNetworkedPlayer(NetworkedPlayer np) {
    if (networkedPlayers.Contains(np)) {
      networkedPlayers.Remove(np);
    }
  }

  public List<NetworkedPlayer> NetworkedPlayers() {
    return networkedPlayers;
  }

  /// <summary>
  /// Returns null when the AI has no team. Otherwise it returns a new list of every AI in
  /// networkedPlayers for which IsTeammate is true, filled in list order.
  /// </summary>
  public List<AIPlayer> AITeammates(AIPlayer aiPlayer) {
    if (aiPlayer == null || !aiPlayer.HasTeam()) {
      return null;
    }

    List<AIPlayer> toReturn = new List<AIPlayer>();
    foreach (NetworkedPlayer np in networkedPlayers) {
      if (np == null) {
        continue;
      }

      if (!(np is AIPlayer)) {
        continue;
      }

      if (!np.IsTeammate(aiPlayer)) {
        continue;
      }

      toReturn.Add((AIPlayer) np);
    }

    return toReturn;
  }

  private IEnumerator WaitThenDeclareArrival() {
    // Waiting one frame lets the scene finish starting. Then a non-master broadcasts its arrival
    // and flushes it at once, so the master can answer with the remaining countdown through
    // DeclareArrival.
    yield return null;

    if (!PhotonNetwork.isMasterClient) {
      photonView.RPC("DeclareArrival", PhotonTargets.All, PhotonNetwork.player);
      PhotonNetwork.SendOutgoingCommands();
    }
  }

  /// <summary>
  /// Runs every frame for team modes until teams are settled. The master places humans, keeping
  /// parties together, and then places AIs once the room is closed. Every client exits once the
  /// room is closed, enough AIs exist and every listed player has a team.
  /// </summary>
  private IEnumerator TeamAssignmentLoop() {
    if (isInTutorial) {
      yield break;
    }

    bool foundTeam = false;
    bool wasMasterClient = false;
    while (true) {
      // The master role can move between frames. On the first frame as master, team occupancy is
      // rebuilt from the players' current teams, because the old master's counters were never
      // sent.
      if (PhotonNetwork.isMasterClient) {
        if (!wasMasterClient) {
          RecoverTeams();
        }

        // Counts players already placed. This is compared below with the list size to decide when
        // assignment is finished.
        int playersWithTeams = 0;
        foreach (NetworkedPlayer np in networkedPlayers) {
          // AIs are only placed once the room is closed
          if (np == null || np.photonView == null || (np is AIPlayer && IsOpen())) {
            continue;
          }

          if (np.HasTeam()) {
            playersWithTeams++;
          }
          else if (!(np is AIPlayer)) {
            string partyId;
            int partySize;
            // Party members first look for a team already holding their party id, so later members
            // land with the first one.
            if (ParseCustomProperties(np.photonView.owner, out partyId, out partySize)) {
              // Join the team that already holds this party, if any
              bool foundParty = false;
              TeamDefinition partyTeam = default(TeamDefinition);
              for (int i = 0; i < teams.Length; i++) {
                if (teams[i].parties.Contains(partyId)) {
                  partyTeam = teams[i];
                  foundParty = true;
                  break;
                }
              }

              if (!foundParty) {
                for (int i = 0; i < extraTeams.Length; i++) {
                  if (extraTeams[i].parties.Contains(partyId)) {
                    partyTeam = extraTeams[i];
                    foundParty = true;
                    break;
                  }
                }
              }

              if (foundParty) {
                AssignTeam(np, partyTeam.id);
              }
              else {
                // Otherwise find a team with room for the whole party
                int offset = Random.Range(0, teams.Length);
                // The scan starts at a random team and wraps, spreading parties across teams. With
                // 4 teams and an offset of 2 it checks 2, 3, 0, 1. A team needs room for the whole
                // party, not just one seat.
                foundTeam = false;
                int teamIndex;
                for (int i = offset; i < teams.Length + offset; i++) {
                  teamIndex = i % teams.Length;
                  if (teams[teamIndex].capacity - teams[teamIndex].occupancy >= partySize) {
                    AssignTeam(np, teams[teamIndex].id);
                    // The whole party's seats are reserved when its first member is placed. Later
                    // members then join through the party lookup above without adding occupancy.
                    teams[teamIndex].occupancy += partySize;
                    if (!teams[teamIndex].parties.Contains(partyId)) {
                      teams[teamIndex].parties.Add(partyId);
                    }
                    foundTeam = true;
                    break;
                  }
                }

                if (!foundTeam) {
                  for (int i = 0; i < extraTeams.Length; i++) {
                    if (extraTeams[i].capacity - extraTeams[i].occupancy >= partySize) {
                      AssignTeam(np, extraTeams[i].id);
                      extraTeams[i].occupancy += partySize;
                      if (!extraTeams[i].parties.Contains(partyId)) {
                        extraTeams[i].parties.Add(partyId);
                      }
                      foundTeam = true;
                      break;
                    }
                  }
                }
              }
            }
            else {
              // No party: take any free slot
              int offset = Random.Range(0, teams.Length);
              // A player without a valid party takes the first team with one free seat, using the
              // same random wrap-around scan.
              foundTeam = false;
              int teamIndex;
              for (int i = offset; i < teams.Length + offset; i++) {
                teamIndex = i % teams.Length;
                if (teams[teamIndex].capacity - teams[teamIndex].occupancy >= 1) {
                  AssignTeam(np, teams[teamIndex].id);
                  teams[teamIndex].occupancy++;
                  foundTeam = true;
                  break;
                }
              }

              if (!foundTeam) {
                for (int i = 0; i < extraTeams.Length; i++) {
                  if (extraTeams[i].capacity - extraTeams[i].occupancy >= 1) {
                    AssignTeam(np, extraTeams[i].id);
                    extraTeams[i].occupancy++;
                    foundTeam = true;
                    break;
                  }
                }
              }
            }
          }
          else {
            // AIs fill the fullest team that still has room, one per frame
            int bestIndex = 0;
            bool foundFreeTeam = false;
            int offset = Random.Range(0, teams.Length);
            int teamIndex;
            for (int i = offset; i < teams.Length + offset; i++) {
              teamIndex = i % teams.Length;
              if (teams[teamIndex].occupancy < teams[teamIndex].capacity) {
                if (!foundFreeTeam) {
                  bestIndex = teamIndex;
                  foundFreeTeam = true;
                }
                else if (teams[teamIndex].occupancy > teams[bestIndex].occupancy) {
                  bestIndex = teamIndex;
                }
              }
            }

            if (!foundFreeTeam) {
              bestIndex = 0;
              for (int i = 0; i < extraTeams.Length; i++) {
                if (extraTeams[i].occupancy < extraTeams[i].capacity) {
                  if (!foundFreeTeam) {
                    bestIndex = i;
                    foundFreeTeam = true;
                  }
                  else if (extraTeams[i].occupancy > extraTeams[bestIndex].occupancy) {
                    bestIndex = i;
                  }
                }
              }
              AssignTeam(np, extraTeams[bestIndex].id);
              extraTeams[bestIndex].occupancy++;
            }
            else {
              AssignTeam(np, teams[bestIndex].id);
              teams[bestIndex].occupancy++;
            }
            // Ends this pass after one AI, so at most one AI is placed per frame. Players listed
            // after that AI wait for the next frame.
            break;
          }
        }

        // Assignment can only finish once the room is closed, because more humans may still join
        // while it is open.
        if (!IsOpen()) {
          // The expected bot count is the smaller of the map's AI limit and the free slots. With
          // 20 slots, 14 humans and a limit of 10, that gives 6.
          int expectedAis = Mathf.Min(ServerSideSettings.CurrentSettings().MaxAiPlayers(mapId), PhotonNetwork.room.MaxPlayers - PhotonNetwork.room.PlayerCount);
          if (NumAiPlayers() >= expectedAis && playersWithTeams >= networkedPlayers.Count) {
            int occupiedTeams = 0;
            foreach (TeamDefinition team in teams) {
              if (team.occupancy > 0) {
                occupiedTeams++;
              }
            }
            foreach (TeamDefinition team in extraTeams) {
              if (team.occupancy > 0) {
                occupiedTeams++;
              }
            }
            // Counts teams that hold anyone, across both tables, for use in the match-over
            // results.
            totalTeams = occupiedTeams;
            PrintTeams();
            yield break;
          }
        }

        wasMasterClient = true;
      }
      else {
        // Non-masters don't assign anything. They just wait for the same completion condition as
        // the master and then stop.
        if (!IsOpen()) {
          int expectedAis = Mathf.Min(ServerSideSettings.CurrentSettings().MaxAiPlayers(mapId), PhotonNetwork.room.MaxPlayers - PhotonNetwork.room.PlayerCount);
          int playersWithTeams = 0;
          foreach (NetworkedPlayer np in networkedPlayers) {
            if (np != null && np.HasTeam()) {
              playersWithTeams++;
            }
          }

          if (NumAiPlayers() >= expectedAis && playersWithTeams >= networkedPlayers.Count) {
            PrintTeams();
            yield break;
          }
        }

        wasMasterClient = false;
      }

      yield return null;
    }
  }

  private void PrintTeams() {
  }

  /// <summary>
  /// Tells all clients the player's team through an RPC on that player's view. It then sends a
  /// scoreboard update with zero kills and deaths. AI rows are attributed to the master client with
  /// the AI's view id; human rows go to the owner.
  /// </summary>
  private void AssignTeam(NetworkedPlayer toPlayer, int teamId) {
    if (toPlayer == null || toPlayer.photonView == null) {
      return;
    }

    toPlayer.photonView.RPC("AssignTeam", PhotonTargets.All, teamId);
    photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.UpdateScores,
      (toPlayer is AIPlayer) ? PhotonNetwork.masterClient : toPlayer.photonView.owner, toPlayer.AiPhotonViewId(), teamId, 0, 0);
  }

  // Rebuild team occupancy from the players' current teams (used after becoming master client)
  private void RecoverTeams() {
    // Resets both tables and recounts only human players who already have a team. A party is
    // counted once by its declared size, the first time one of its members is seen. A player
    // without party data counts as one seat. AI players are skipped.
    for (int i = 0; i < teams.Length; i++) {
      teams[i].occupancy = 0;
      teams[i].parties.Clear();
    }

    for (int i = 0; i < extraTeams.Length; i++) {
      extraTeams[i].occupancy = 0;
      extraTeams[i].parties.Clear();
    }

    string partyId;
    int partySize;
    foreach (NetworkedPlayer np in networkedPlayers) {
      if (np == null || np.photonView == null || !np.HasTeam() || np is AIPlayer) {
        continue;
      }

      for (int i = 0; i < teams.Length; i++) {
        if (teams[i].id == np.teamId) {
          if (ParseCustomProperties(np.photonView.owner, out partyId, out partySize)) {
            if (!teams[i].parties.Contains(partyId)) {
              teams[i].parties.Add(partyId);
              teams[i].occupancy += partySize;
            }
          }
          else {
            teams[i].occupancy++;
          }
          break;
        }
      }

      for (int i = 0; i < extraTeams.Length; i++) {
        if (extraTeams[i].id == np.teamId) {
          if (ParseCustomProperties(np.photonView.owner, out partyId, out partySize)) {
            if (!extraTeams[i].parties.Contains(partyId)) {
              extraTeams[i].parties.Add(partyId);
              extraTeams[i].occupancy += partySize;
            }
          }
          else {
            extraTeams[i].occupancy++;
          }
          break;
        }
      }
    }
  }
  
  /// <summary>
  /// Sets up the match from the room properties: the map, the game type, the team tables and the
  /// spawn anchors. It shows the join entries, starts the background coroutines, adds the local
  /// player to the scoreboard and, on the master, registers the countdown. The room must already
  /// exist with a "map" property.
  /// </summary>
  protected virtual void Start() {
    GameController.SetShadowDistance(false);
    GameController.ClearNameConstraints();

    Screen.sleepTimeout = SleepTimeout.NeverSleep;

    // The cast requires the room's "map" property to be present and an int. It also selects the
    // footstep level.
    this.mapId = (int) PhotonNetwork.room.CustomProperties["map"];
    FootstepZone.level = (Level) mapId;

    ExitGames.Client.Photon.Hashtable props = PhotonNetwork.room.CustomProperties;
    
    if (props != null && props.ContainsKey("gameType")) {
	    this.gameType = (GameType) props["gameType"];
    } else {    
	    this.gameType = GameController.SelectedGameType;
    }

    // A returning online, non-tutorial player gets HARD difficulty. The flag is set just after, so
    // the first match ever played keeps the default.
    if (!NetworkManagerTorrinex.IsInOfflineMode() && !isInTutorial && PlayerPrefs.HasKey("hasPlayedFirstGame")) {
      GameController.difficulty = Difficulty.HARD;
    }

    if (!isInTutorial) {
      PlayerPrefs.SetInt("hasPlayedFirstGame", 1);
    }

    string partyId;
    int partySize;
    foreach(PhotonPlayer pp in PhotonNetwork.playerList) {
      ParseCustomProperties(pp, out partyId, out partySize);
    }

    // Teams are whole slots divided by team size, rounded down by integer division. With 20 slots,
    // DUO gives 10 teams of 2 and SQUAD gives 5 teams of 4. With 18 slots, SQUAD gives 4 teams.
    int teamCapacity = 1;
    switch(gameType) {
      case GameType.AR:
      case GameType.SOLO:
        teams = new TeamDefinition[PhotonNetwork.room.MaxPlayers];
      break;

      case GameType.DUO:
        teams = new TeamDefinition[PhotonNetwork.room.MaxPlayers / 2];
        teamCapacity = 2;
      break;

      case GameType.SQUAD:
        teams = new TeamDefinition[PhotonNetwork.room.MaxPlayers / 4];
        teamCapacity = 4;
      break;

      default:
        Util.LogErrorFormat("NO GAMETYPE?");
        teams = new TeamDefinition[PhotonNetwork.room.MaxPlayers];
      break;
    }

    // One extra team per slot. For DUO with 20 slots their ids run from 10 to 29, and teamSpawns
    // gets 30 anchors.
    extraTeams = new TeamDefinition[PhotonNetwork.room.MaxPlayers];

    TeamDefinition aTeam;
    for (int i = 0; i < teams.Length; i++) {
      aTeam = new TeamDefinition();
      aTeam.id = i;
      aTeam.capacity = teamCapacity;
      aTeam.occupancy = 0;
      aTeam.parties = new List<string>();

      teams[i] = aTeam;
    }

    for (int i = 0; i < extraTeams.Length; i++) {
      aTeam = new TeamDefinition();
      aTeam.id = i + teams.Length;
      aTeam.capacity = teamCapacity;
      aTeam.occupancy = 0;
      aTeam.parties = new List<string>();

      extraTeams[i] = aTeam;
    }

    teamSpawns = new Vector2[teams.Length + extraTeams.Length];
    for (int i = 0; i < teamSpawns.Length; i++) { 
      teamSpawns[i] = new Vector2(Random.value, Random.value);
    }

    // Only team modes need the assignment loop. In SOLO and AR no team is assigned here.
    if (gameType != GameType.SOLO && gameType != GameType.AR) {
      StartCoroutine(TeamAssignmentLoop());
    }

    if (this.joinLeavePanel != null && joinLeaveEntry) {
      PhotonPlayer pp;
      Text newEntry;
      for (int i = 0; i < PhotonNetwork.playerList.Length; i++) {
        pp = PhotonNetwork.playerList[i];
        if (pp != null) {
          newEntry = Instantiate(joinLeaveEntry, joinLeavePanel);
          if (pp == PhotonNetwork.player) {
            newEntry.text = Localizer.String("gr_76", false, new string[]{string.Format("<color=#CCFFFF>{0}</color>", pp.NickName)});
          }
          else {
            newEntry.text = Localizer.String("gr_76", false, new string[]{pp.NickName});
          }
          newEntry.color = joinColor;
          // The lifetime shrinks from 4 seconds by the entry's fraction of the list. With 4
          // players the entries last 4, 3.75, 3.5 and 3.25 seconds, so they vanish top-first.
          newEntry.gameObject.SetActive(true);

          // Each one is removed after 3 to 4 seconds.
          Destroy(newEntry.gameObject, 4 - Mathf.InverseLerp(0, PhotonNetwork.playerList.Length, i));
        }
      }
    }

    // Non-masters ask the master for the remaining countdown on the next frame.
    StartCoroutine(WaitThenDeclareArrival());

    startTime = Time.time;

    MenuMatchOverMP.Instance().ClearDonePopulate();

    ConnectionOverlay.Instance().HideAll();

    MenuMatchOverMP.coinsCollected = 0;

    PhotonNetwork.player.name = PlayerPrefs.GetString("playerName");

    // Ping reports every 5 seconds feed MasterSwitchLoop on every client.
    StartCoroutine(ReportPingLoop(5f));

    StartCoroutine(MasterSwitchLoop());

    MenusManager.Instance().CloseAllMenus();

    // Adds the local human to every scoreboard with no team. The master then also starts the
    // countdown for all clients, minus its own ping in seconds.
    photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.UpdateScores, PhotonNetwork.player, -1, 0, 0, 0);
    if (PhotonNetwork.isMasterClient) {
      photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.UpdateScores, PhotonNetwork.player, -1, 0, 0, 0);
      photonView.RPC("RegisterStartMatch", PhotonTargets.All, StartTimerLength() - PhotonNetwork.GetPing() / 1000.0f, StartTimerLength());
    }

    // The arena must be initialized before StartMatch reads its loot areas.
    arena.Initialize();
    CaptureManager.Reset();

    // Flushes the queued RPCs now rather than waiting for the next send tick.
    PhotonNetwork.SendOutgoingCommands();

    UpdatePlayerCounts();

    if (this.gameText != null) {
      if (PhotonNetwork.room != null && !string.IsNullOrEmpty(PhotonNetwork.room.Name)) {
        // Shows the last five characters of the room name in upper case. A room named "abcdefgh"
        // shows "DEFGH"; a shorter name is shown whole.
        gameText.text = Localizer.String("gr_81", true, new string[]{PhotonNetwork.room.Name.Substring(Mathf.Max(0, PhotonNetwork.room.Name.Length - 5)).ToUpper()});
      }
      else {
        gameText.text = string.Empty;
      }
    }

    StartCoroutine(Resurrect());

    IncrementExpectedUsersUpdate();
  }

  // If no match start has been registered, try to become the master client and start it
  private IEnumerator Resurrect() {
    // Optional safety net for a room where no countdown ever arrived. After 5 seconds without
    // RegisterStartMatch, this client may claim the master role and start a countdown itself.
    if (!ServerSideSettings.CurrentSettings().resurrect) {
      yield break;
    }

    yield return Util.WaitForSeconds(5f);

    if (!registeredStartMatch && PhotonNetwork.player != null) {
      if (ServerSideSettings.CurrentSettings().safeResurrect) {
        foreach (PhotonPlayer pp in PhotonNetwork.playerList) {
          // In safe mode this client stands down if any non-master player has a higher ID, so only
          // the highest-ID non-master continues, together with the master.
          if (pp.ID > PhotonNetwork.player.ID && !pp.IsMasterClient) {
            yield break;
          }
        }
      } 

      // A client that is already master waits 2 seconds and gives up if it lost the role
      // meanwhile.
      if (PhotonNetwork.isMasterClient) {
        yield return Util.WaitForSeconds(2f);
        if (!PhotonNetwork.isMasterClient) {
          yield break;
        }
      }

      PhotonNetwork.SetMasterClient(PhotonNetwork.player);

      if (ServerSideSettings.CurrentSettings().closeOnResurrect) {
        CloseRoom();
      }

      // The recovered countdown uses half the normal timer length.
      photonView.RPC("RegisterStartMatch", PhotonTargets.All, StartTimerLength() / 2 - PhotonNetwork.GetPing() / 1000.0f, StartTimerLength() / 2);
    }
  }

  /// <summary>
  /// Runs every frame. Between countdown registration and match start it sums frame times, counts
  /// frames and tracks the slowest frame rate. Once the match has started it sends one analytics
  /// event.
  /// </summary>
  protected void CalculateStartupFps() {
    if (registeredStartMatch) {
      if (!matchStarted) {
        totalStartupTime += Time.deltaTime;
        totalStartupFrames++;
        if (Time.deltaTime > 0) {
          worstStartupFps = Mathf.Min(worstStartupFps, 1 / Time.deltaTime);
        }
      }
      else if (!reportedStartupFps) {
        float avgStartupFps = 0;
        if (totalStartupFrames > 0) {
          // Average fps is frames divided by time. For example, 120 frames over 4 seconds gives
          // 4/120 seconds per frame, which inverts to 30 fps.
          avgStartupFps = totalStartupTime / totalStartupFrames;
          if (avgStartupFps <= 0) {
            avgStartupFps = 0;
          }
          else {
            avgStartupFps = 1 / avgStartupFps;
          }
        }

        Dictionary<string, object> customData = new Dictionary<string, object>();
        customData.Add("avgFramerate", avgStartupFps);
        customData.Add("minFramerate", worstStartupFps);
        customData.Add("isMasterClient", PhotonNetwork.isMasterClient);
        customData.Add("gamesThisSession", GameController.gamesPlayed);
        AnalyticsManager.CustomEvent("StartupFramerate", customData);
        reportedStartupFps = true;
      }
    }
  }

  /// <summary>
  /// Refreshes the player list every 5 seconds. It pushes a network status when the scoreboard size
  /// changes in-game, and works through the pending expected-user updates.
  /// </summary>
  protected virtual void Update() {
    CalculateStartupFps();

    if (Time.time >= nextPlayerListRefresh) {
      UIManager.Instance().RefreshPlayerList(scoreboardEntries);
      nextPlayerListRefresh = Time.time + 5;
    }
    
    // Active NetworkedPlayer may have been created after player count was added...
    if (MatchManager.InGame() && scoreboardEntries.Count != lastPlayerCount) {
      // The status push is tied to scoreboard size, so it follows joins, leaves and kills once the
      // match has started.
      NetworkManagerTorrinex.Instance().UpdateStatus();
      lastPlayerCount = scoreboardEntries.Count;
    }

    if (expectedUsersUpdateCounter > 0 && Time.time > nextExpectedUsersUpdate) {
      UpdateExpectedUsers();
      expectedUsersUpdateCounter--;
      nextExpectedUsersUpdate = Time.time + 0.5f;
    }
  }

  protected void IncrementExpectedUsersUpdate() {
    expectedUsersUpdateCounter++;
  }

  /// <summary>
  /// Updates the lobby counters. The bot count is the smaller of the free slots and the map's AI
  /// limit: 20 slots with 6 humans and a limit of 10 shows 10; with 15 humans it shows 5. Each
  /// label picks its other text when its count is exactly 1.
  /// </summary>
  protected void UpdatePlayerCounts() {
    if (PhotonNetwork.room == null) {
      return;
    }

    if (numPlayersText != null && playersText != null) {
      numPlayersText.text = PhotonNetwork.room.PlayerCount.ToString();
      this.playersText.text = PhotonNetwork.room.PlayerCount == 1 ? Localizer.String("gr_138") : Localizer.String("gr_71");
    }

    if (numBotsText != null && botsText != null) {
      int bots = Mathf.Min(PhotonNetwork.room.MaxPlayers - PhotonNetwork.room.PlayerCount, ServerSideSettings.CurrentSettings().MaxAiPlayers(mapId));
      numBotsText.text = bots.ToString();
      botsText.text = bots == 1 ? Localizer.String("gr_169") : Localizer.String("gr_72");
    }
  }

  [PunRPC]
  protected void RegisterStartMatch(float timeToStart, float totalTime) {
    registeredStartMatch = true;

    timeToStart -= PhotonNetwork.GetPing()/1000.0f;
    if (timeToStart >= 0f) {
      this.startMatchJob = new Job(StartMatch(timeToStart, totalTime));
    }
    else {
      this.startMatchJob = new Job(StartMatch(0f, totalTime));
    }
  }

  /// <summary>
  /// The match start sequence. Until 4 seconds before the end of the countdown, the master adds AIs
  /// and loot gradually. Then the room closes and adding continues until the countdown ends. After
  /// that, the master fills the remaining AIs and loot at once, removes surplus bots and tells
  /// every player to spawn. The recovery steps after that run on every client, whether or not the
  /// match had already started when the sequence began.
  /// </summary>
  protected virtual IEnumerator StartMatch(float waitTime, float totalTime) { 
    // Limit extra drops to 300 to ensure that we don't get disconnected
    int numExtraDrops = ServerSideSettings.CurrentSettings().extra_numDrops;
    // The extra drop count is capped at 300 per the comment above, and totalDrops is the number of
    // loot areas plus that capped count.
    if (numExtraDrops > 300) {
      numExtraDrops = 300;
    }

    LootArea[] lootAreas =  Arena.Current().lootAreas;
    int totalDrops = lootAreas.Length + numExtraDrops;

    bool wasMasterClient = PhotonNetwork.isMasterClient;
    if (!matchStarted) {
      // The local startTime here is the countdown's virtual start, not the field set in Start. The
      // countdown shown is totalTime minus the elapsed time, which equals endTime minus now.
      float endTime = Time.time + waitTime;
      float startTime = endTime - totalTime;
      float closeTime = endTime - 4.0f;
      float nextAiAddTime = Time.time + Random.Range(1.0f, 5.0f);
      // Spreads drops evenly over the wait. For example, a 60 second wait with 20 loot areas and
      // 40 extra drops gives one drop per second.
      float lootAddInterval = waitTime / (lootAreas.Length + ServerSideSettings.CurrentSettings().extra_numDrops);
      float nextLootAddTime = Time.time + lootAddInterval;

      DebugWindow.PrintMessage(string.Format("startTime={0}, closeTime={1}, endTime={2}", startTime, closeTime, endTime), Color.Lerp(Color.yellow, Color.red, 0.5f));

      int maxPlayersForAi = ServerSideSettings.CurrentSettings().MaxAiPlayers(mapId);
      totalPlayers = 1;
      int aiPlayers = 0;
      wasMasterClient = PhotonNetwork.isMasterClient;

      // Watch for when to close the room
      while(Time.time <= closeTime) {
        // Phase one runs until 4 seconds before the end. Each frame it updates the countdown and
        // exits if the room is gone.
        UIManager.Instance().UpdateCountdownTimer(totalTime - (Time.time - startTime), totalTime);
        yield return null; // Wait for next frame
        if (PhotonNetwork.room == null) { yield break; }

        // With closeFullRooms, a full room closes early, so the assignment loop can place AIs and
        // no one else can join.
        if (ServerSideSettings.CurrentSettings().closeFullRooms && IsOpen() && PhotonNetwork.room.PlayerCount == PhotonNetwork.room.MaxPlayers) {
          CloseRoom();
          yield return Util.WaitForSeconds(0.5f);
        }

        if (PhotonNetwork.isMasterClient) {
          if (PhotonNetwork.room == null) { yield break; }
          // Adds at most one AI per interval, and only while the room has free slots and the map's
          // AI limit isn't reached. The next interval is random between 0.1 and 5 seconds.
          if (Time.time >= nextAiAddTime) {
            aiPlayers = NumAiPlayers();
            totalPlayers = aiPlayers + PhotonNetwork.room.PlayerCount;
            if (totalPlayers < PhotonNetwork.room.MaxPlayers && aiPlayers < maxPlayersForAi) {
              CreateAIs(1);
              totalPlayers++;
            }

            nextAiAddTime = Time.time + Random.Range(0.1f, 5.0f);
          }

          // If we were not master client, we may need to catch up
          if (!wasMasterClient) {
            // A client that just became master takes the larger of the replicated count and the
            // pickups actually in the scene, so it doesn't spawn the same drops again.
            lootDropped = Mathf.Max(lootDropped, FindObjectsOfType<WorldPickup>().Length);
          }

          if (Time.time >= nextLootAddTime)  {
            // Area loot is spawned in loot-area order, indexed by the running count. Once every
            // area is used, generic extra loot follows until totalDrops.
            if (lootDropped < lootAreas.Length) {
              Arena.Current().SpawnAreaLoot(lootDropped);
              lootDropped += 1;
            }
            else if (lootDropped < totalDrops) {
              Arena.Current().SpawnExtraLoot();
              lootDropped += 1;
            }

            nextLootAddTime = Time.time + lootAddInterval;
          }

          wasMasterClient = true;
        }
        else {
          wasMasterClient = false;
        }
      }

      // Close the room
      DebugWindow.PrintMessage("Time to close the room...", Color.cyan);
      // Closing here lets TeamAssignmentLoop start placing AIs, because it skips them while the
      // room is open.
      CloseRoom();

      // Wait for the rest of the time to pass
      while(Time.time <= endTime) {
        // Phase two runs until the countdown ends. AIs are now added every 0.1 to 0.5 seconds.
        if (PhotonNetwork.room == null) { yield break; }

        UIManager.Instance().UpdateCountdownTimer(totalTime - (Time.time - startTime), totalTime);
        yield return null; // Wait for next frame

        if (PhotonNetwork.isMasterClient) {
          if (Time.time >= nextAiAddTime) {
            aiPlayers = NumAiPlayers();

            if (PhotonNetwork.room == null) { yield break; }

            totalPlayers = aiPlayers + PhotonNetwork.room.PlayerCount;
            if (totalPlayers < PhotonNetwork.room.MaxPlayers && aiPlayers < maxPlayersForAi) {
              CreateAIs(1);
              totalPlayers++;
            }

            nextAiAddTime = Time.time + Random.Range(0.1f, 0.5f);
          }

          // If we were not master client, we may need to catch up
          if (!wasMasterClient) {
            lootDropped = Mathf.Max(lootDropped, FindObjectsOfType<WorldPickup>().Length);
          }

          if (Time.time >= nextLootAddTime)  {
            if (lootDropped < lootAreas.Length) {
              Arena.Current().SpawnAreaLoot(lootDropped);
              lootDropped += 1;
            }
            else if (lootDropped < totalDrops) {
              Arena.Current().SpawnExtraLoot();
              lootDropped += 1;
            }

            nextLootAddTime = Time.time + lootAddInterval;
          }

          wasMasterClient = true;
        }
        else {
          wasMasterClient = false;
        }
      }

      if (PhotonNetwork.room == null) { yield break; }

      // After the countdown, the master tops up AIs one per frame until the slots or the AI limit
      // run out. It recounts after each AI in case creation is delayed.
      if (PhotonNetwork.isMasterClient) {
        aiPlayers = NumAiPlayers();

        if (PhotonNetwork.room == null) { yield break; }

        totalPlayers = aiPlayers + PhotonNetwork.room.PlayerCount;
        while (totalPlayers < PhotonNetwork.room.MaxPlayers && aiPlayers < maxPlayersForAi) {
          if (PhotonNetwork.room == null) { yield break; }

          CreateAIs(1);
          yield return null;

          aiPlayers = NumAiPlayers();

          if (PhotonNetwork.room == null) { yield break; }

          totalPlayers = aiPlayers + PhotonNetwork.room.PlayerCount;
        }
      }

      // The master flushes the remaining loot one drop per frame. After a master switch it first
      // catches up the count from the pickups in the scene.
      if (PhotonNetwork.isMasterClient) {
        // at this point, count the loot
        if (!wasMasterClient) {
          lootDropped = Mathf.Max(lootDropped, FindObjectsOfType<WorldPickup>().Length);
        }

        // Wait until remaining loot is spawned
        while (lootDropped < totalDrops) {
          yield return null;
          if (PhotonNetwork.room == null) { yield break; }

          if (lootDropped < lootAreas.Length) {
            Arena.Current().SpawnAreaLoot(lootDropped);
            lootDropped += 1;
          }
          else if (lootDropped < totalDrops) {
            Arena.Current().SpawnExtraLoot();
            lootDropped += 1;
          }
        }
      }

      if (PhotonNetwork.room == null) { yield break; }
      // On non-masters the total counts AIPlayer objects actually in the scene, for the match-over
      // screen.
      totalPlayers = PhotonNetwork.room.PlayerCount + FindObjectsOfType<AIPlayer>().Length; 

      UIManager.Instance().UpdateCountdownTimer(0f, waitTime);
      yield return null;

      CloseRoom();

      // Finalizing start match sequence
      if (!matchStarted && PhotonNetwork.room != null && PhotonNetwork.isMasterClient) {
        // If humans and AIs together exceed the room, the master removes the excess bots, one per
        // frame, through a Remove RPC.
        totalPlayers = PhotonNetwork.room.PlayerCount + NumAiPlayers();
        if (totalPlayers > PhotonNetwork.room.MaxPlayers) {
          int aiPlayersToRemove = totalPlayers - PhotonNetwork.room.MaxPlayers;
          AIPlayer aiPlayerToRemove = FindObjectOfType<AIPlayer>();
          while(aiPlayerToRemove != null && aiPlayersToRemove > 0) {

            if (PhotonNetwork.room == null) { yield break; }

            aiPlayerToRemove.photonView.RPC("Remove", PhotonTargets.All);
            aiPlayersToRemove--;
            yield return null;

            // Each AI is looked up again after a frame, so the next pick reflects the removal that
            // was just sent.
            aiPlayerToRemove = FindObjectOfType<AIPlayer>();
          }
        }

        DebugWindow.PrintMessage("Time to spawn the players...", Color.cyan);

        if (PhotonNetwork.room == null) { yield break; }

        // Spawning is triggered by an RPC to each player's owner. AIs go to the master client,
        // which runs them.
        NetworkedPlayer[] players = FindObjectsOfType<NetworkedPlayer>();
        foreach (NetworkedPlayer np in players) {
          if (np != null && np.photonView != null) {
            np.photonView.RPC("DoSpawn", (np is AIPlayer) ? PhotonNetwork.masterClient : np.photonView.owner);
          }
        }

        if (PhotonNetwork.room == null) { yield break; }

        totalPlayers = PhotonNetwork.room.PlayerCount + FindObjectsOfType<AIPlayer>().Length;
        // Setting matchStarted on the master reaches the other clients through
        // OnPhotonSerializeView.
        matchStarted = true;
      }
    }

    // Recovery 
    CloseRoom();
    // Recovery runs on every client: 3 seconds after the sequence, the local player and the loot
    // are checked for a stalled start.
    yield return Util.WaitForSeconds(3f);

    // With forceSpawns, a client whose own player still hasn't spawned may claim the master role
    // and spawn everyone.
    if (ServerSideSettings.CurrentSettings().forceSpawns) {
      if (NetworkedPlayer.myPlayer != null && !NetworkedPlayer.myPlayer.hasSpawned) {
        DebugWindow.PrintMessage("CONSIDER RECOVERY...", Color.red);

        if (PhotonNetwork.player != null) {
          bool recover = true;
          if (ServerSideSettings.CurrentSettings().safeForceSpawns) {
            foreach(PhotonPlayer pp in PhotonNetwork.playerList) {
              // In safe mode any non-master player with a lower ID blocks recovery, so only the
              // lowest-ID non-master proceeds, together with the master.
              if (pp.ID < PhotonNetwork.player.ID && !pp.IsMasterClient) {
                recover = false;
                break;
              }
            }
          }

          if (recover) {
            DebugWindow.PrintMessage("TRY RECOVERY...", Color.red);
            bool skip = false;

            // Become master client
            if (PhotonNetwork.isMasterClient) {
              // A master waits 2 seconds and gives up if it lost the role meanwhile.
              yield return Util.WaitForSeconds(2f);
              if (!PhotonNetwork.isMasterClient) {
                skip = true;
              }
            }

            if (!skip) {
              // If still master client, become authority
              PhotonNetwork.SetMasterClient(PhotonNetwork.player);

              // Wait then spawn without authority
              yield return Util.WaitForSeconds(2f);
              // After claiming the master role and waiting 2 seconds, it sends the spawn RPCs to
              // every player found in the scene and marks the match started.
              NetworkedPlayer[] players = FindObjectsOfType<NetworkedPlayer>();
              foreach (NetworkedPlayer np in players) {
                if (np != null && np.photonView != null) {
                  
                  np.photonView.RPC("DoSpawn", (np is AIPlayer) ? PhotonNetwork.masterClient : np.photonView.owner);
                }
              }
              matchStarted = true;
            }
          }
        }
      }
    }

    // The loot count is remembered before master recovery, so the later check can tell whether any
    // drops were added since.
    int oldLootCount = lootDropped;
    // With masterLootRecovery, the master re-runs setup on every pickup (when lootSetupRecovery is
    // on) and finishes any remaining drops one per frame.
    if (ServerSideSettings.CurrentSettings().masterLootRecovery && PhotonNetwork.isMasterClient) {
      // At this point, try to set up loot if things are going slowly.
      if (ServerSideSettings.CurrentSettings().lootSetupRecovery) {
        WorldPickup[] allLootPickups = FindObjectsOfType<WorldPickup>();
        foreach (WorldPickup wp in allLootPickups) {
          wp.RecoverSetup();
        }
      }

      // Wait until remaining loot is spawned
      while (lootDropped < totalDrops) {
        yield return null;
        if (PhotonNetwork.room == null) { yield break; }

        if (lootDropped < lootAreas.Length) {
          Arena.Current().SpawnAreaLoot(lootDropped);
          lootDropped += 1;
        }
        else if (lootDropped < totalDrops) {
          Arena.Current().SpawnExtraLoot();
          lootDropped += 1;
        }
      }
    }

    yield return Util.WaitForSeconds(3f);

    DebugWindow.PrintMessage(string.Format("loot={0}, totalDrops={1}...", lootDropped, totalDrops), Color.yellow);
    // With otherLootRecovery, any client checks for pickups that aren't set up, or for no loot
    // progress while drops are still missing. It may then claim the master role to finish the
    // loot.
    if (ServerSideSettings.CurrentSettings().otherLootRecovery) {
      // Also check recovery status for non-master
      bool needsLootSetup = false;
      if (ServerSideSettings.CurrentSettings().lootSetupRecovery) {
        WorldPickup[] allLootPickups = FindObjectsOfType<WorldPickup>();
        foreach (WorldPickup wp in allLootPickups) {
          if (!wp.IsSetUp()) {
            needsLootSetup = true;
            break;
          }
        }
      }

      // No progress means lootDropped equals the count taken before master recovery while still
      // short of totalDrops.
      if (needsLootSetup || (lootDropped == oldLootCount && lootDropped < totalDrops)) {
        if (PhotonNetwork.player != null) {
          bool recover = true;
          if (ServerSideSettings.CurrentSettings().safeLootRecovery) {
            foreach (PhotonPlayer pp in PhotonNetwork.playerList) {
              // In safe mode only the highest-ID non-master, or the master itself, proceeds.
              if (pp.ID > PhotonNetwork.player.ID && !pp.IsMasterClient) {
                recover = false;
                break;
              }
            }
          }

          if (recover) {
            DebugWindow.PrintMessage("TRY LOOT RECOVERY...", Color.red);
            bool skip = false;

            // Become master client
            if (PhotonNetwork.isMasterClient) {
              yield return Util.WaitForSeconds(2f);
              if (!PhotonNetwork.isMasterClient) {
                skip = true;
              }
            }

            if (!skip) {
              // If still master client, become authority
              PhotonNetwork.SetMasterClient(PhotonNetwork.player);

              yield return Util.WaitForSeconds(2f);

              if (needsLootSetup) {
                WorldPickup[] allLootPickups = FindObjectsOfType<WorldPickup>();
                foreach (WorldPickup wp in allLootPickups) {
                  wp.RecoverSetup();
                }
              }

              while (lootDropped < totalDrops) {
                yield return null;
                if (PhotonNetwork.room == null) { yield break; }

                if (lootDropped < lootAreas.Length) {
                  Arena.Current().SpawnAreaLoot(lootDropped);
                  lootDropped += 1;
                }
                else if (lootDropped < totalDrops) {
                  Arena.Current().SpawnExtraLoot();
                  lootDropped += 1;
                }
              }
            }
          }
        }
      }
    }
  }

	/// <summary>
	/// Sets the flag directly, without the start sequence or any spawn RPCs.
	/// </summary>
	public void ForceMatchStarted() {
		matchStarted = true;
	}

  /// <summary>
  /// Online, this closes the real Photon room. The offline flag is set in every case, so IsOpen
  /// also reports closed in offline mode.
  /// </summary>
  public void CloseRoom() {
    if (!PhotonNetwork.offlineMode && PhotonNetwork.room != null) {
      PhotonNetwork.room.IsOpen = false;
    }

    isOpen_offline = false;
  }

  /// <summary>
  /// Reads the real room state when online with a room. Otherwise it returns the offline flag,
  /// which starts open and only CloseRoom clears.
  /// </summary>
  public bool IsOpen() {
    if (!PhotonNetwork.offlineMode && PhotonNetwork.room != null) {
      return PhotonNetwork.room.IsOpen;
    }

    return isOpen_offline;
  }

  public bool MatchStarted() {
    return this.matchStarted;
  }

  public int TotalPlayers() {
    return this.totalPlayers;
  }

  public int Totalteams() {
    return this.totalTeams;
  }

  public int RemainingPlayers() {
    return scoreboardEntries.Count;
  }

  /// <summary>
  /// Counts distinct team ids among living players that have a team. Players without a team don't
  /// count.
  /// </summary>
  public int RemainingTeams() {
    List<int> teamIds = new List<int>();
    foreach (NetworkedPlayer np in networkedPlayers) {
      if (np != null && np.HasTeam() && np.IsAlive() && !teamIds.Contains(np.teamId)) {
        teamIds.Add(np.teamId);
      }
    }

    return teamIds.Count;
  }

  /// <summary>
  /// Length of the start countdown in seconds, from the offline or online server setting.
  /// </summary>
  public static float StartTimerLength() {
    if (NetworkManagerTorrinex.IsInOfflineMode()) {
      return ServerSideSettings.CurrentSettings().offlineMatchmakingLength;
    }

    return ServerSideSettings.CurrentSettings().onlineMatchmakingLength;
  }

  // Loop to make sure we are still in a room with authority
  private IEnumerator MasterSwitchLoop() {
    // After the first countdown length, every 3 seconds a non-master compares its reported ping
    // and performance with the best other ping on the scoreboard. Three qualifying passes in a row
    // make it claim the master role. The loop ends once the local player has left the match.
    int loopsAsBestCandidate = 0;

    yield return Util.WaitForSeconds(StartTimerLength());

    while(true) {
      yield return Util.WaitForSeconds(3f);

      if (hasLeftMatch) {
        yield break;
      }

      // A master change restarts the streak, so a freshly chosen master gets time before being
      // challenged.
      if (PhotonNetwork.masterClient != lastMaster) {
        loopsAsBestCandidate = 0;
      }
      lastMaster = PhotonNetwork.masterClient;

      if (PhotonNetwork.isMasterClient) {
        continue;
      }

      int myPing = 0;
      int myPerformanceRating = 0;
      int bestOtherPing = 1000;
      int bestOtherPerformanceRating = 0;
      foreach (ScoreboardEntry se in scoreboardEntries) {
        // The local human row supplies this client's own values. Any other row with a positive
        // ping competes, and the lowest ping wins, carrying its rating along.
        if (se.player == PhotonNetwork.player && se.aiPhotonViewId < 0) {
          myPing = se.ping;
          myPerformanceRating = se.performanceRating;
        }
        else if (se.ping > 0 && se.ping < bestOtherPing) {
          bestOtherPing = se.ping;
          bestOtherPerformanceRating = se.performanceRating;
        }
      }

      // Candidacy needs known values on both sides. A client qualifies when it is 50 ms faster
      // with at least 40% of the other's rating, or 20 ms faster with at least 60%. For example, a
      // ping of 80 against 140 qualifies if its rating is at least 0.4 of the other's.
      if (myPing != 0 && myPerformanceRating != 0 && bestOtherPing != 1000) {
        if ( (myPing <= bestOtherPing - 50 && myPerformanceRating >= bestOtherPerformanceRating * 0.4f) ||
             (myPing <= bestOtherPing - 20 && myPerformanceRating >= bestOtherPerformanceRating * 0.6f)) {
          loopsAsBestCandidate++;
        }
        else {
          loopsAsBestCandidate = 0;
        }

        if (loopsAsBestCandidate >= 3) { 
          if (!PhotonNetwork.isMasterClient) {
            PhotonNetwork.SetMasterClient(PhotonNetwork.player);
          }
          loopsAsBestCandidate = 0;
        }
      }
    }
  }

  /// <summary>
  /// Every period seconds, broadcasts the local ping and performance rating, and shows or hides the
  /// ping warning. It stops when the client is out of a room or offline.
  /// </summary>
  private IEnumerator ReportPingLoop(float period) {
    while(true) {
      yield return Util.WaitForSeconds(period);
      if (!PhotonNetwork.inRoom || NetworkManagerTorrinex.IsInOfflineMode()) {
        yield break;
      }

      int ping = PhotonNetwork.GetPing();
      photonView.RPC("ReportPing", PhotonTargets.All, PhotonNetwork.player, -1, ping, (int) GameController.performanceRating);
      UIManager.Instance().ShowHidePingWarning(ping);
    }
  }

  /// <summary>
  /// Returns the current list reference. SortScores swaps in a new list, so a caller that holds on
  /// to it sees a snapshot that no longer updates.
  /// </summary>
  public List<ScoreboardEntry> ScoresList() {
    return scoreboardEntries;
  }

  /// <summary>
  /// Master only. It finds the row for this player and AI id and broadcasts the same row with one
  /// more death. An unknown row is ignored.
  /// </summary>
  [PunRPC]
  protected void ReportDeath(PhotonPlayer player, int aiPhotonViewId) {
    if (!PhotonNetwork.isMasterClient) {
      return;
    }

    // Add a death to the player's score
    ScoreboardEntry playerScoreEntry = new ScoreboardEntry();
    bool foundEntry = false;
    foreach (ScoreboardEntry se in scoreboardEntries) {
      if (se.player == player && se.aiPhotonViewId == aiPhotonViewId) {
        playerScoreEntry = se;
        foundEntry = true;
        break;
      }
    }

    if (foundEntry) {
      photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.UpdateScores, 
        player, aiPhotonViewId, playerScoreEntry.team, playerScoreEntry.kills, playerScoreEntry.deaths + 1);
      PhotonNetwork.SendOutgoingCommands();
    }
  }

  /// <summary>
  /// On every client this credits the local human's missions and records the victim in deadPlayers.
  /// Only the master then edits the scoreboard and sends the kill feed. Victims and killers are
  /// identified by player plus AI view id.
  /// </summary>
  [PunRPC]
  protected void ReportKill(PhotonPlayer killer, int killerAiPhotonViewId, PhotonPlayer killee, int killeeAiPhotonViewId, int killType) {
    // If I made this kill, let my missions manager know...
    if (killer == PhotonNetwork.player && killerAiPhotonViewId < 0) {
      MissionsManager.Instance().KilledPlayer(killee, killeeAiPhotonViewId);
    }

    // A self-caused death needs the same player and the same AI id, and it never earns a kill.
    bool selfCaused = (killer == killee && killerAiPhotonViewId == killeeAiPhotonViewId);

    string killerName = string.Empty;
    string killeeName = string.Empty;

    bool foundKillee = false;
    // AI victims are matched by view id alone. Humans are matched by player, but only among human
    // rows.
    foreach (ScoreboardEntry se in deadPlayers) {
      if (killeeAiPhotonViewId >= 0 && se.aiPhotonViewId == killeeAiPhotonViewId) {
        foundKillee = true;
        break;
      }
      else if (killeeAiPhotonViewId < 0 && se.aiPhotonViewId < 0 && killee == se.player) {
        foundKillee = true;
        break;
      }
    }

    if (!foundKillee) {
      ScoreboardEntry seNew = new ScoreboardEntry();
      seNew.player = killee;
      seNew.aiPhotonViewId = killeeAiPhotonViewId;
      deadPlayers.Add(seNew);
    }

    // Everything after this only runs on the master, which owns the scoreboard.
    if (!PhotonNetwork.isMasterClient) {
      return;
    }

    // What we do in this function:
    // 1) Find the killer's and killee's entries
    // 2) Remove the killee from the scoreboard
    // 3) Update the killer's score and report the kill to clients

    // 1) Find the killer's and killee's entries
    ScoreboardEntry killerScoreEntry = new ScoreboardEntry();
    bool foundKillerEntry = false;
    foreach (ScoreboardEntry se in scoreboardEntries) {
      if (se.player == killer && se.aiPhotonViewId == killerAiPhotonViewId) {
        killerScoreEntry = se;
        foundKillerEntry = true;
        killerName = killerScoreEntry.name;
        break;
      }
    }

    ScoreboardEntry killeeScoreEntry = new ScoreboardEntry();
    bool foundKilleeEntry = false;
    foreach (ScoreboardEntry se in scoreboardEntries) {
      if (se.player == killee && se.aiPhotonViewId == killeeAiPhotonViewId) {
        killeeScoreEntry = se;
        foundKilleeEntry = true;
        killeeName = killeeScoreEntry.name;
        break;
      }
    }

    // 2) Remove the killee from the scoreboard
    if (foundKilleeEntry) {
      photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.Remove, 
        killee, killeeAiPhotonViewId, 0, 0, 1);
    }

    // 3) Update the killer's score and report the kill to clients
    if (foundKillerEntry) {
      // A killer who still has a row gets their kill count plus one, keeping their team and
      // deaths.
      if (!selfCaused) {
        photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.UpdateScores, 
          killer, killerAiPhotonViewId, killerScoreEntry.team, killerScoreEntry.kills + 1, killerScoreEntry.deaths);
      }
    }
    else if (killer != null) {
      // A killer with no row who hasn't died is re-added with one kill and team 0. A killer
      // already in deadPlayers gets nothing.
      bool foundKillerInDead = false;
      foreach (ScoreboardEntry se in deadPlayers) {
        if (killerAiPhotonViewId >= 0 && se.aiPhotonViewId == killerAiPhotonViewId) {
          foundKillerInDead = true;
          break;
        }
        else if (killerAiPhotonViewId < 0 && se.aiPhotonViewId < 0 && killer == se.player) {
          foundKillerInDead = true;
          break;
        }
      }

      if (!foundKillerInDead && !selfCaused) {
        photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.UpdateScores, 
          killer, killerAiPhotonViewId, 0, 1, 0);
      }
    }


    // The kill feed needs both names from the scoreboard, so a kill by a player who had no row is
    // not announced.
    if (killer != null && !string.IsNullOrEmpty(killerName) && !string.IsNullOrEmpty(killeeName)) {
      UIManager.Instance().photonView.RPC("ReportKill", PhotonTargets.All, killerName, killeeName);
    }

    PhotonNetwork.SendOutgoingCommands();
  }

  /// <summary>
  /// Like ReportKill for an out-of-bounds death: every client records the victim in deadPlayers,
  /// and the master announces it by name. The scoreboard itself is left unchanged.
  /// </summary>
  [PunRPC]
  protected void ReportBoundsDeath(PhotonPlayer player, int aiPhotonViewId) {
    string playerName = string.Empty;

    bool foundKillee = false;
    foreach (ScoreboardEntry se in deadPlayers) {
      if (aiPhotonViewId >= 0 && se.aiPhotonViewId == aiPhotonViewId) {
        foundKillee = true;
        break;
      }
      else if (aiPhotonViewId < 0 && se.aiPhotonViewId < 0 && player == se.player) {
        foundKillee = true;
        break;
      }
    }

    if (!foundKillee) {
      ScoreboardEntry seNew = new ScoreboardEntry();
      seNew.player = player;
      seNew.aiPhotonViewId = aiPhotonViewId;
      deadPlayers.Add(seNew);
    }

    if (!PhotonNetwork.isMasterClient) {
      return;
    }

    // Find the player's name and report the death to clients
    ScoreboardEntry playerScoreEntry = new ScoreboardEntry();
    bool foundPlayerEntry = false;
    foreach (ScoreboardEntry se in scoreboardEntries) {
      if (se.player == player && se.aiPhotonViewId == aiPhotonViewId) {
        playerScoreEntry = se;
        foundPlayerEntry = true;
        playerName = playerScoreEntry.name;
        break;
      }
    }

    if (player != null && !string.IsNullOrEmpty(playerName)) {
      UIManager.Instance().photonView.RPC("ReportBoundsDeath", PhotonTargets.All, playerName);
    }

    PhotonNetwork.SendOutgoingCommands();
  }

  /// <summary>
  /// A client that becomes master takes ownership of every AI row and rebroadcasts all rows, so
  /// every client matches AI rows to the new master. It also starts the countdown if none was ever
  /// registered. Every client then re-sorts and refreshes its list.
  /// </summary>
  protected virtual void OnMasterClientSwitched(PhotonPlayer newMaster) {
    if (PhotonNetwork.player == newMaster) {
      for (int i = 0; i < scoreboardEntries.Count; i++) {
        if (scoreboardEntries[i].aiPhotonViewId >= 0) {
          ScoreboardEntry se = scoreboardEntries[i];
          se.player = PhotonNetwork.player;
          scoreboardEntries[i] = se;
        }
        ScoreboardEntry se2 = scoreboardEntries[i];
        photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.UpdateScores,
          se2.player, se2.aiPhotonViewId, se2.team, se2.kills, se2.deaths);
      }

      // Covers a master that left before any countdown was registered.
      if (!registeredStartMatch) {
        photonView.RPC("RegisterStartMatch", PhotonTargets.All, StartTimerLength() - PhotonNetwork.GetPing() / 1000.0f, StartTimerLength());
      }
    }
    SortScores();

    UIManager.Instance().RefreshPlayerList(scoreboardEntries);
    nextPlayerListRefresh = Time.time + 5;
  }

  [PunRPC]
  protected void DeclareArrival(PhotonPlayer newPlayer) {
    // The master answers a newcomer with the time left on its own countdown. With a 60 second
    // timer, 20 seconds elapsed and 100 ms ping it sends 39.9, and the newcomer then subtracts its
    // own ping.
    if (PhotonNetwork.isMasterClient) {
      photonView.RPC("RegisterStartMatch", newPlayer, StartTimerLength() - (Time.time - startTime) - PhotonNetwork.GetPing() / 1000.0f,
        StartTimerLength());
      PhotonNetwork.SendOutgoingCommands();
    }
  }

  // Remove players who have already arrived from the room's expected users
  private void UpdateExpectedUsers() {
    // Master only. It drops the user ids of players already in the room from the room's
    // expected-users list, so only players still missing stay reserved.
    if (!PhotonNetwork.isMasterClient || PhotonNetwork.room.ExpectedUsers == null) {
      return;
    }

    List<string> newExpectedUsers = new List<string>(PhotonNetwork.room.ExpectedUsers);
    foreach (PhotonPlayer pp in PhotonNetwork.playerList) {
      if (newExpectedUsers.Contains(pp.UserId)) {
        newExpectedUsers.Remove(pp.UserId);
      }
    }

    PhotonNetwork.room.SetExpectedUsers(newExpectedUsers.ToArray());
  }

  /// <summary>
  /// Reads the player's party id and size from its custom properties. It returns true only when a
  /// non-empty partyId and a partySize are both present, and the values must be a string and an int
  /// for the casts. On false, the id is empty and the size is 0.
  /// </summary>
  private bool ParseCustomProperties(PhotonPlayer player, out string partyId, out int partySize) {
    partyId = string.Empty;
    partySize = 0;

    ExitGames.Client.Photon.Hashtable props = player.CustomProperties;

    object p;
    if (props != null) {
      if (props.TryGetValue("partyId", out p)) {
        partyId = (string)p;
        if (string.IsNullOrEmpty(partyId)) {
          return false;
        }
      }
      else {
        return false;
      }

      if (props.TryGetValue("partySize", out p)) {
        partySize = (int)p;
      }
      else {
        return false;
      }
    }
    else {
      return false;
    }

    return true;
  }

  /// <summary>
  /// Adds one join entry to the join/leave panel, with the name highlighted in a different color
  /// for the local player, and destroys it after 4 seconds.
  /// </summary>
  public void ShowPlayerJoin(string playerName, bool isMe = false) {
    if (this.joinLeavePanel != null && joinLeaveEntry) {
      Text newEntry = Instantiate(joinLeaveEntry, joinLeavePanel);
      if (isMe) {
        newEntry.text = Localizer.String("gr_76", false, new string[]{string.Format("<color=#CCFFFF>{0}</color>", playerName)});
      }
      else {
        newEntry.text = Localizer.String("gr_76", false, new string[]{playerName});
      }
      newEntry.color = joinColor;
      newEntry.gameObject.SetActive(true);

      Destroy(newEntry.gameObject, 4);
    }
  }

  /// <summary>
  /// Every client sends the newcomer the rows it owns, which on the master includes the AI rows.
  /// The master then adds the newcomer to every scoreboard with no team. Expected users are
  /// scheduled for an update.
  /// </summary>
  public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
    string partyId;
    int partySize;
    ParseCustomProperties(newPlayer, out partyId, out partySize);

    IncrementExpectedUsersUpdate();

    ShowPlayerJoin(newPlayer.NickName, newPlayer == PhotonNetwork.player);

    // A row counts as owned when its player is the local client, so each human row reaches the
    // newcomer from its own owner.
    foreach (ScoreboardEntry se in scoreboardEntries) {
      if (se.player == PhotonNetwork.player) {
        Util.LogFormat("*** informing {0} of {1}", newPlayer.NickName, se.name);
        photonView.RPC("UpdateMatchScoreboard", newPlayer, (int) ScoreboardOp.UpdateScores,
          se.player, se.aiPhotonViewId, se.team, se.kills, se.deaths);
      }
    }

    if (PhotonNetwork.isMasterClient) {
      Util.LogFormat("*** adding {0}", newPlayer.NickName);
      photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.UpdateScores,
        newPlayer, -1, 0, 0, 0);
    }

    PhotonNetwork.SendOutgoingCommands();

    UpdatePlayerCounts();
  }

  /// <summary>
  /// Each client first removes the leaver's human row locally, without waiting for the master. The
  /// AI id -1 matches only the human row, never an AI row.
  /// </summary>
  public override void OnPhotonPlayerDisconnected(PhotonPlayer player) {
    UpdateMatchScoreboard((int) ScoreboardOp.Remove, player, -1, 0, 0, 0);

    // We don't need to do any challenging master client stuff... just remove the offending scoreboard entries
    if (!PhotonNetwork.isMasterClient) {
      return;
    }

    photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.Remove,
      player, -1, 0, 0, 0);

    PhotonNetwork.SendOutgoingCommands();

    UpdatePlayerCounts();
  }

  /// <summary>
  /// Master only. It removes an AI's row, matched by its view id.
  /// </summary>
  public virtual void OnAILeft(AIPlayer aiPlayer) {
    if (PhotonNetwork.isMasterClient) {
      photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int) ScoreboardOp.Remove,
        PhotonNetwork.player, aiPlayer.AiPhotonViewId(), 0, 0, 0);
    }
  }

  /// <summary>
  /// Creates the given number of bots. The start flag is passed through to AIPlayer.Create.
  /// </summary>
  protected virtual void CreateAIs(int numAIs, bool start=false) {
    for (int i = 0; i < numAIs; i++) {
      AIPlayer.Create(start);
    }
  }
  
  public void PrintScoreboard() {
  }

  /// <summary>
  /// Pausing the app fills the match-over menu and ends the match, except in AR mode.
  /// </summary>
  protected virtual void OnApplicationPause(bool pause) {
    if (ArMatchManager.inArMode) { return; }
    if (pause) {
      MenuMatchOverMP.Instance().Populate(RemainingPlayers(), TotalPlayers());
      EndMatch();
    }
  }

  /// <summary>
  /// Losing focus ends the match the same way as pausing, again except in AR mode.
  /// </summary>
  protected virtual void OnApplicationFocus(bool focus) {
    if (ArMatchManager.inArMode) { return; }

    if (!focus) {
      MenuMatchOverMP.Instance().Populate(RemainingPlayers(), TotalPlayers());
      EndMatch();
    }
  }

  [PunRPC]
  protected void ResetMatchScoreboard() {
    for (int i = 0; i < scoreboardEntries.Count; i++) {
      ScoreboardEntry se = scoreboardEntries[i];
      se.team = -1;
      se.kills = 0;
      se.deaths = 0;
      scoreboardEntries[i] = se;
    }
  }

  [PunRPC]
  protected void ReportPing(PhotonPlayer player, int playerAiPhotonViewId, int ping, int performanceRating) {
    if (player == null) {
      return;
    }
    for (int i = 0; i < scoreboardEntries.Count; i++) {
      if (scoreboardEntries[i].player == player && scoreboardEntries[i].aiPhotonViewId == playerAiPhotonViewId) {
        ScoreboardEntry se = scoreboardEntries[i];
        se.ping = ping;
        se.performanceRating = performanceRating;
        scoreboardEntries[i] = se;
        return;
      }
    }
  }

  [PunRPC]
  protected void UpdatePerformanceRating(PhotonPlayer player, int performanceRating) {
    for (int i = 0; i < scoreboardEntries.Count; i++) {
      if (scoreboardEntries[i].player == player && scoreboardEntries[i].aiPhotonViewId < 0) {
        ScoreboardEntry se = scoreboardEntries[i];
        se.performanceRating = performanceRating;
        scoreboardEntries[i] = se;
        return;
      }
    }
  }

  [PunRPC]
  protected void UpdateMatchScoreboard(int scoreboardOp, PhotonPlayer player, int playerAiPhotonViewId, int team, int kills, int deaths) {
    if (player == null) {
      // A null player can happen after the owner leaves. Only removals are honored then, and they
      // delete every row with a null player and that AI id.
      if (scoreboardOp == (int)ScoreboardOp.Remove) {
        List<ScoreboardEntry> toRemoveNull = new List<ScoreboardEntry>();
        foreach (ScoreboardEntry se in scoreboardEntries) {
          if (se.player == null && se.aiPhotonViewId == playerAiPhotonViewId) {
            toRemoveNull.Add(se);
          }
        }
        foreach (ScoreboardEntry se in toRemoveNull) {
          scoreboardEntries.Remove(se);
        }
      }
      return;
    }

    switch((ScoreboardOp) scoreboardOp) {
      case ScoreboardOp.UpdateScores: {
        for (int i = 0; i < scoreboardEntries.Count; i++) {
          if (scoreboardEntries[i].player == player && scoreboardEntries[i].aiPhotonViewId == playerAiPhotonViewId
            || (scoreboardEntries[i].aiPhotonViewId >= 0 && scoreboardEntries[i].aiPhotonViewId == playerAiPhotonViewId)
            ) {
            ScoreboardEntry seToUpdate = scoreboardEntries[i];
            seToUpdate.player = player;
            seToUpdate.team = team;
            seToUpdate.kills = kills;
            seToUpdate.deaths = deaths;
            scoreboardEntries[i] = seToUpdate;
            SortScores();

            if (player == PhotonNetwork.player && playerAiPhotonViewId < 0) {
              _myScore.player = player;
              _myScore.aiPhotonViewId = playerAiPhotonViewId;
              _myScore.team = team;
              _myScore.kills = kills;
              _myScore.deaths = deaths;
              _myScore.name = player.NickName;
              _myScore.ping = seToUpdate.ping;
              _myScore.performanceRating = seToUpdate.performanceRating;
            }

            UIManager.Instance().RefreshPlayerList(scoreboardEntries);
            nextPlayerListRefresh = Time.time + 5;

            return;
          }
        }

        // A new row needs a name: a human's nickname, or the AI's fake name found through its
        // view. If the AI's view doesn't exist locally yet, the row is not added, and a later
        // update has to add it.
        ScoreboardEntry se = new ScoreboardEntry();
        se.player = player;
        se.aiPhotonViewId = playerAiPhotonViewId;
        se.team = team;
        se.kills = kills;
        se.deaths = deaths;
        se.ping = 0;
        if (playerAiPhotonViewId < 0) {
          se.name = player.NickName;
        }
        else {
          PhotonView pv = PhotonView.Find(playerAiPhotonViewId);
          if (pv != null) {
            AIPlayer ai = pv.GetComponent<AIPlayer>();
            if (ai != null) {
              se.name = ai.fakeName;
            }
          }
        }

        // The local human's copy below is refreshed whether or not the row was added.
        if (!string.IsNullOrEmpty(se.name)) {
          scoreboardEntries.Add(se);
          SortScores();
          UIManager.Instance().RefreshPlayerList(scoreboardEntries);
          nextPlayerListRefresh = Time.time + 5;   
        }

        if (player == PhotonNetwork.player && playerAiPhotonViewId < 0) {
          _myScore.player = player;
          _myScore.aiPhotonViewId = playerAiPhotonViewId;
          _myScore.team = team;
          _myScore.kills = kills;
          _myScore.deaths = deaths;
          _myScore.name = player.NickName;
        }
      }
      break;

      case ScoreboardOp.Remove:
        for (int i = 0; i < scoreboardEntries.Count; i++) {
          if (scoreboardEntries[i].player == player && scoreboardEntries[i].aiPhotonViewId == playerAiPhotonViewId
            || (scoreboardEntries[i].aiPhotonViewId >= 0 && scoreboardEntries[i].aiPhotonViewId == playerAiPhotonViewId)
            ) {
            scoreboardEntries.RemoveAt(i);
            SortScores();
            UIManager.Instance().RefreshPlayerList(scoreboardEntries);
            nextPlayerListRefresh = Time.time + 5;
            return;
          }
        }
      break;
    }
  }

  /// <summary>
  /// Recounts human and AI rows, then replaces the list with a sorted copy. An empty list is left
  /// as it is.
  /// </summary>
  private void SortScores() {
    numRealPlayers = 0;
    numFakePlayers = 0;

    if (scoreboardEntries.Count > 0) {
      List<ScoreboardEntry> toSort = new List<ScoreboardEntry>();

      foreach (ScoreboardEntry se in scoreboardEntries) { 
        if (se.aiPhotonViewId < 0) {
          numRealPlayers++;
        }
        else {
          numFakePlayers++;
        }
        toSort.Add(se);
      }

      // Rows are ordered by kills descending, then deaths ascending, then AI id ascending, which
      // puts humans (-1) before bots. A row without a player comes before one with a player. Two
      // human rows that still tie fall back to comparing player names.
      toSort.Sort(
        (ScoreboardEntry e1, ScoreboardEntry e2) => {
          if (e1.kills > e2.kills) { return -1; }
          else if (e1.kills < e2.kills) { return 1; }

          if (e1.deaths < e2.deaths) { return -1; }
          else if (e1.deaths > e2.deaths) { return 1; }

          if (e1.aiPhotonViewId < e2.aiPhotonViewId) { return -1; }
          else if (e1.aiPhotonViewId > e2.aiPhotonViewId) { return 1; }

          if (e1.player == null && e2.player != null) { return -1; }
          else if (e1.player != null && e2.player == null) { return 1; }
          else if (e1.player == null && e2.player == null) { return 0; }

          // Fall back to name comparison
          else { return e1.player.name.CompareTo(e2.player.name); }
        }
      );

      scoreboardEntries = toSort;
    }
  }
    
  public override void OnLeftRoom() {
  }

  public bool GameHasEnded() {
    return hasLeftMatch;
  }

  /// <summary>
  /// Runs once: the hasLeftMatch flag makes later calls return at once. It freezes the players,
  /// leaves the room, hides input and UI, stops AI jobs, disables every script on the players,
  /// opens the match-over menu and purges the object pool.
  /// </summary>
  public virtual void EndMatch() {
    if (hasLeftMatch) { return; }
    Util.LogFormat("ENDMATCH");

    Freeze();

    PhotonNetwork.LeaveRoom(true);
    hasLeftMatch = true;

    inputManager.SetActive(false);
    gameplayCanvas.SetActive(false);

    if (UIManager.Instance() != null) {
      UIManager.Instance().HideGameplayUI();
    }

    // Disabling every MonoBehaviour under each player stops its network and control updates after
    // the room is left.
    foreach(NetworkedPlayer np in networkedPlayers) {
      AIController[] aiControllers = np.GetComponentsInChildren<AIController>();
      foreach (AIController ac in aiControllers) {
        ac.KillAllJobs(); 
      }
      UnityEngine.MonoBehaviour[] controlScripts = np.GetComponentsInChildren<UnityEngine.MonoBehaviour>();
      foreach (UnityEngine.MonoBehaviour mb in controlScripts) {
        mb.enabled = false;
      }
    }

    MenusManager.Instance().OpenMenu(MenuType.MP_MATCH_OVER);
    ObjectPoolManager.Instance.Purge();
  }

  /// <summary>
  /// Stops animators, fire effects and body scripts on every listed player, so the scene holds
  /// still for the match-over screen.
  /// </summary>
  public void Freeze() {
    foreach(NetworkedPlayer np in networkedPlayers) {
      if (np != null) {
        Animator[] anims = np.GetComponentsInChildren<Animator>();
        foreach(Animator anim in anims) {
          anim.enabled = false;
        }

        FireEffect[] fires = np.GetComponentsInChildren<FireEffect>();
        foreach(FireEffect fire in fires) {
          fire.enabled = false;
        }
    
        Body b = np.GetBody();
        if (b != null) {
          UnityEngine.MonoBehaviour[] scripts = b.GetComponentsInChildren<UnityEngine.MonoBehaviour>();
          foreach(UnityEngine.MonoBehaviour bScript in scripts) {
            if (bScript != null) {
              bScript.enabled = false;
            }
          }
          // Moving the body under this manager takes it out of its player's hierarchy, so
          // destroying the player objects in CleanUp doesn't destroy the body.
          b.transform.SetParent(this.transform);
        }
      }
    }
  }

  /// <summary>
  /// Destroys every NetworkedPlayer in the scene, whether listed or not.
  /// </summary>
  public void CleanUp() {
    NetworkedPlayer[] allPlayers = FindObjectsOfType<NetworkedPlayer>();
    foreach(NetworkedPlayer np in allPlayers) {
      Destroy(np.gameObject);
    }
  }

  public bool MyScore(out ScoreboardEntry myScore) {
    myScore = _myScore;
    return true;
  }

  /// <summary>
  /// The owner of this view writes and the others read. The four values must stay in the same order
  /// and types on both sides.
  /// </summary>
  protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
    if (stream.isWriting) {
      stream.SendNext(matchStarted);
      stream.SendNext(totalPlayers);
      stream.SendNext(totalTeams);
      stream.SendNext(lootDropped);
    }
    else {
      matchStarted = (bool) stream.ReceiveNext();
      totalPlayers = (int) stream.ReceiveNext();
      totalTeams = (int) stream.ReceiveNext();
      lootDropped = (int) stream.ReceiveNext();
    }
  }

  /// <summary>
  /// Stops this manager's coroutines, freezes and leaves the room, destroys the player objects,
  /// then loads the empty scene. The start menu is opened one frame later from a coroutine on the
  /// menus manager, because this behaviour's coroutines have just been stopped.
  /// </summary>
  public void LeaveEarly() {
    Util.LogFormat("LeaveEarly");

    StopAllCoroutines();
    Freeze();
    PhotonNetwork.LeaveRoom(true);
    hasLeftMatch = true;

    // clean up
    MatchManager mm = MatchManager.Instance();
    if (mm != null) {
      mm.CleanUp();
    }
    else {
      NetworkedPlayer[] allPlayers = FindObjectsOfType<NetworkedPlayer>();
      foreach(NetworkedPlayer np in allPlayers) {
        if (np != null) {
          Destroy(np.gameObject);
        }
      }
    }

    MenusManager.Instance().StartCoroutine(WaitThenOpenMenu(MenuType.START));

    Application.LoadLevel("Empty");
  }

  private IEnumerator WaitThenOpenMenu(MenuType menuType) {
    Util.LogFormat("WaitThenOpenMenu start");

    yield return null;
    MenusManager.Instance().OpenMenu(menuType);

    Util.LogFormat("WaitThenOpenMenu end");
  }

  /// <summary>
  /// Master only, not in SOLO. When both views resolve to players, each living AI teammate of the
  /// victim is told about the attacker, and each living AI teammate of the attacker is told about
  /// the victim.
  /// </summary>
  [PunRPC]
  protected void ReportHit(int hitPlayerId, int hittingPlayerId) {
    if (!PhotonNetwork.isMasterClient) {
      return;
    }

    if (gameType == GameType.SOLO) {
      return;
    }

    PhotonView hitView = PhotonView.Find(hitPlayerId);
    if (hitView == null) {
      return;
    }

    PhotonView hittingView = PhotonView.Find(hittingPlayerId);
    if (hittingView == null) {
      return;
    }

    NetworkedPlayer hitPlayer;
    NetworkedPlayer hittingPlayer;
    if (NetworkedPlayer.TryGetFromPhotonView(hitView, out hitPlayer) && NetworkedPlayer.TryGetFromPhotonView(hittingView, out hittingPlayer)) {
      foreach (NetworkedPlayer np in networkedPlayers) {
        if (np != hitPlayer && np.IsAlive() && np.IsTeammate(hitPlayer) && np is AIPlayer) {
          np.InformOfAttackedTeammate(hittingPlayer);
        }

        if (np != hittingPlayer && np.IsAlive() && np.IsTeammate(hittingPlayer) && np is AIPlayer) {
          np.InformOfAttackingTeammate(hitPlayer);
        }
      }
    }
  }

  [PunRPC]
  protected void ReportTarget(int targetingPlayerId, int targetedPlayerId) {
    if (!PhotonNetwork.isMasterClient) {
      return;
    }

    if (gameType == GameType.SOLO) {
      return;
    }

    PhotonView targetingView = PhotonView.Find(targetingPlayerId);
    if (targetingView == null) {
      return;
    }

    PhotonView targetedView = PhotonView.Find(targetedPlayerId);
    if (targetedView == null) {
      return;
    }

    NetworkedPlayer targetingPlayer;
    NetworkedPlayer targetedPlayer;
    if (NetworkedPlayer.TryGetFromPhotonView(targetingView, out targetingPlayer) && NetworkedPlayer.TryGetFromPhotonView(targetedView, out targetedPlayer)) {
      foreach (NetworkedPlayer np in networkedPlayers) {
        if (np != targetingPlayer && np.IsAlive() && np.IsTeammate(targetingPlayer) && np is AIPlayer) {
          np.InformOfAttackingTeammate(targetedPlayer);
        }
      }
    }
  }
}
