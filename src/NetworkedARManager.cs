/*
 * Shares an ARKit world map from the Photon master client to the other players and keeps a debug
 * UI of network, tracking and mapping state. On request, the master fetches the current map,
 * serializes it, and starts a coroutine for each other player that offers the bytes as a
 * BytesWrapper of fixed-size chunks. The receiver pulls chunks by RPC one at a time, asking for
 * the next missing one after each arrives. Once all chunks are in, it rebuilds the bytes and
 * restarts the AR session with that map. Players who join later get the last map bytes in a single
 * RPC, and either side drops a transfer after five seconds without activity.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.XR.iOS;

public class NetworkedARManager : Photon.PunBehaviour
{
    #region Members
    [SerializeField] UnityARCameraManager m_ARCameraManager;
    [SerializeField] ARCalibrationGuide calibrationGuide;

    [Header("UI")]
    [SerializeField] TMP_Text networkRoleText;
    [SerializeField] TMP_Text networkStatusText;
    [SerializeField] TMP_Text networkCountText;
    [SerializeField] TMP_Text trackingStatusText;
    [SerializeField] TMP_Text trackingReasonText;
    [SerializeField] TMP_Text worldmapStatusText;
    [SerializeField] TMP_Text transmitStatus;
    [SerializeField] GameObject transmitButton;
    [SerializeField] GameObject placeButton;
    [SerializeField] UnityEngine.UI.Image transmitFill;

    /// <summary>
    /// These cached copies let Update rewrite the texts only when a value changes. _playerCount
    /// starts at -1, so the first frame in a room always writes the count.
    /// </summary>
    ConnectionState _connectionState = ConnectionState.InitializingApplication;
    int _playerCount = -1;
    ARWorldMappingStatus _worldMappingStatus = ARWorldMappingStatus.ARWorldMappingStatusExtending;

    serializableARWorldMap serializedWorldMap;

    /// <summary>
    /// Starts false to match the "client" text set in Awake, so on a master the first Update flips
    /// it.
    /// </summary>
    bool _isMaster = false;
    bool _transmitting = false;
    /// <summary>
    /// Latches true once the master sees the Mapped status with the calibration guide done. Nothing
    /// here resets it, so the transmit button stays shown from then on.
    /// </summary>
    bool _hasMapping = false;
    ARTrackingState _trackingState;
    ARTrackingStateReason _trackingStateReason;
    ARTrackingStateReason m_LastReason;

    /// <summary>
    /// Set by LoadSerialized; it decides which world map text a non-master client shows.
    /// </summary>
    bool _loadedWorldMapFromRemote = false;

    /// <summary>
    /// <id, BytesWrapper>
    /// </summary>
    Dictionary<int, BytesWrapper> transmittingBytesWrappers = new Dictionary<int, BytesWrapper>();
    /// <summary>
    /// <id, BytesWrapper>
    /// </summary>
    Dictionary<int, BytesWrapper> receivingBytesWrappers = new Dictionary<int, BytesWrapper>();

    /// <summary>
    /// Stored to support retransmission to new players in the room
    /// </summary>
    private byte[] lastWorldMapBytes = null;

    /// <summary>
    /// Prevents too many rapid map transmits in resource-starved scenes
    /// </summary>
    private float nextMapTransmissionTime = 0;

    #region debug
    /// <summary>
    /// Holds the last reassembled outgoing byte array from TransmitBytes.
    /// </summary>
    byte[] sentBytes_debug = null;
    byte[] receivedBytes_debug = null;
    #endregion
    #endregion

    #region Methods

    void Awake()
    {
        networkRoleText.text = "client";
        networkStatusText.text = " ";
        networkCountText.text = " ";
        trackingStatusText.text = " ";
        trackingReasonText.text = " ";
        worldmapStatusText.text = " ";
        transmitStatus.text = " ";
    }

    /// <summary>
    /// These subscriptions are removed in OnDestroy. Both frame handlers run on every AR frame
    /// update.
    /// </summary>
    void Start()
    {
        UnityARSessionNativeInterface.ARFrameUpdatedEvent += CheckWorldMapStatus;
        UnityARSessionNativeInterface.ARFrameUpdatedEvent += OnFrameUpdate;
        UnityARSessionNativeInterface.ARSessionTrackingChangedEvent += OnTrackingChanged;
    }

    void Update()
    {
        if (PhotonNetwork.connectionState != _connectionState)
        {
            networkStatusText.text = PhotonNetwork.connectionState.ToString();
            _connectionState = PhotonNetwork.connectionState;
        }

        if (PhotonNetwork.inRoom)
        {
            if (PhotonNetwork.playerList.Length != _playerCount)
            {
                // Example: 1 gives "1 player" and 3 gives "3 players".
                networkCountText.text = string.Format("{0} {1}", PhotonNetwork.playerList.Length, PhotonNetwork.playerList.Length == 1 ? "player" : "players");
                _playerCount = PhotonNetwork.playerList.Length;
            }
        }

        if (PhotonNetwork.isMasterClient != _isMaster)
        {
            networkRoleText.text = PhotonNetwork.isMasterClient ? "master" : "client";
            _isMaster = PhotonNetwork.isMasterClient;
        }

        UpdateTransmissionStatus();
    }

    /// <summary>
    /// The master shows its outgoing transfers and other clients show their incoming ones. Progress
    /// is the mean over active wrappers, and the byte count is their sum. Example: two 250000-byte
    /// transfers at 0.5 and 1.0 show "transmitting (500000)..." with fill 0.75. _transmitting makes
    /// the text and fill clear only once, on the first frame with no transfers left.
    /// </summary>
    private void UpdateTransmissionStatus()
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (transmittingBytesWrappers.Count > 0)
            {
                float progress = 0;
                int totalBytes = 0;
                foreach (var wrapper in transmittingBytesWrappers.Values)
                {
                    progress += wrapper.Progress();
                    totalBytes += wrapper.totalBytes;
                }

                transmitStatus.text = string.Format("transmitting ({0})...", totalBytes);
                progress /= transmittingBytesWrappers.Count;
                transmitFill.fillAmount = progress;

                _transmitting = true;
            }
            else
            {
                if (_transmitting)
                {
                    transmitStatus.text = string.Empty;
                    transmitFill.fillAmount = 0;
                    _transmitting = false;
                }
            }
        }
        else
        {
            if (receivingBytesWrappers.Count > 0)
            {
                float progress = 0;
                int totalBytes = 0;
                foreach (var wrapper in receivingBytesWrappers.Values)
                {
                    progress += wrapper.Progress();
                    totalBytes += wrapper.totalBytes;
                }

                transmitStatus.text = string.Format("receiving ({0})...", totalBytes);
                progress /= receivingBytesWrappers.Count;
                transmitFill.fillAmount = progress;

                _transmitting = true;
            }
            else
            {
                if (_transmitting)
                {
                    transmitStatus.text = string.Empty;
                    transmitFill.fillAmount = 0;
                    _transmitting = false;
                }
            }
        }
    }

    void OnDestroy()
    {
        UnityARSessionNativeInterface.ARFrameUpdatedEvent -= CheckWorldMapStatus;
        UnityARSessionNativeInterface.ARFrameUpdatedEvent -= OnFrameUpdate;
        UnityARSessionNativeInterface.ARSessionTrackingChangedEvent -= OnTrackingChanged;
    }

    void UpdateWorldMapDebugUI(ARWorldMappingStatus status)
    {
        if (PhotonNetwork.isMasterClient)
        {
            worldmapStatusText.text = status.ToString();

            // The transmit button is offered only after both the Mapped status and a finished
            // calibration guide. SetActive is called only when the shown state differs.
            if (!_hasMapping && status == ARWorldMappingStatus.ARWorldMappingStatusMapped && calibrationGuide.IsDone())
            {
                _hasMapping = true;
            }

            if (_hasMapping != transmitButton.activeSelf)
            {
                transmitButton.SetActive(_hasMapping);
            }
        }
        else
        {
            // Non-master clients never show the transmit button. They only report whether a remote
            // map has been loaded.
            if (transmitButton.activeSelf) { transmitButton.SetActive(false); }

            if (_loadedWorldMapFromRemote)
            {
                worldmapStatusText.text = "loadedFromRemote";
            }
            else
            {
                worldmapStatusText.text = "waitingForRemote";
            }
        }
    }

    void UpdateTrackingStateDebugUI(ARTrackingState state, ARTrackingStateReason reason)
    {
        // Applies to master and clients alike whenever tracking is available. Only clients also
        // get the tracking texts.
        placeButton.SetActive(state != ARTrackingState.ARTrackingStateNotAvailable);

        if (PhotonNetwork.isMasterClient)
        {
            return;
        }

        trackingStatusText.text = state.ToString();
        trackingReasonText.text = reason.ToString();
    }

    void OnTrackingChanged(UnityARCamera cam)
    {
        _trackingState = cam.trackingState;
        _trackingStateReason = cam.trackingReason;
        UpdateTrackingStateDebugUI(_trackingState, _trackingStateReason);

    }

    void CheckWorldMapStatus(UnityARCamera cam)
    {
        // Updates on every frame until _hasMapping is set, not only on status changes. This way a
        // calibration guide that finishes while the status stays Mapped is still noticed.
        if (cam.worldMappingStatus != _worldMappingStatus || !_hasMapping)
        {
            UpdateWorldMapDebugUI(cam.worldMappingStatus);
            _worldMappingStatus = cam.worldMappingStatus;
        }
    }

    void OnFrameUpdate(UnityARCamera arCamera)
    {
        if (arCamera.trackingReason != m_LastReason)
        {
            // Logs only when the tracking reason changes. Stack traces for plain log messages are
            // turned off application-wide first.
            Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
            Util.LogFormat("worldTransform: {0}", arCamera.worldTransform.column3);
            Util.LogFormat("trackingState: {0} {1}", arCamera.trackingState, arCamera.trackingReason);
            m_LastReason = arCamera.trackingReason;
        }
    }

    static UnityARSessionNativeInterface session => UnityARSessionNativeInterface.GetARSessionNativeInterface();

    /// <summary>
    /// Converts the serialized map to an ARWorldMap. If that gives a map, the session is rerun from
    /// the camera manager's configuration with the map attached, removing existing anchors and
    /// resetting tracking so the device relocalizes against it. A null result clears
    /// lastWorldMapBytes, leaving OnPhotonPlayerConnected nothing to resend. The transmit text is
    /// cleared in both cases.
    /// </summary>
    public void LoadSerialized(serializableARWorldMap serializedWorldMap)
    {
        Util.Log("Loading ARWorldMap from serialized data");

        ARWorldMap worldMap = serializedWorldMap;

        if (worldMap != null)
        {
            Util.LogFormat("Map loaded. Center: {0} Extent: {1}", worldMap.center, worldMap.extent);
            UnityARSessionNativeInterface.ARSessionShouldAttemptRelocalization = true;
            // config-specific restart here. Without this, quitting and restarting the app w/ saved ar world map never relocalizes.
            var cfg = m_ARCameraManager.sessionConfiguration;
            cfg.worldMap = worldMap;
            UnityARSessionRunOption runOption = 
                                UnityARSessionRunOption.ARSessionRunOptionRemoveExistingAnchors | 
                                UnityARSessionRunOption.ARSessionRunOptionResetTracking;

            Util.Log("Restarting session with worldMap");
            session.RunWithConfigAndOptions(cfg, runOption);
            _loadedWorldMapFromRemote = true;
            worldmapStatusText.text = "remote";
        }
        else
        {
            lastWorldMapBytes = null;
        }

        transmitStatus.text = string.Empty;
    }

    #region Photon
    public override void OnJoinedLobby()
    {
        base.OnJoinedLobby();

        RoomOptions options = new RoomOptions();
        options.IsOpen = true;
        options.IsVisible = true;
        options.MaxPlayers = 10;

        TypedLobby lobby = new TypedLobby("testLobby", LobbyType.Default);

        // Every client joins or creates the same fixed room in the same lobby, so all players, up
        // to 10, meet in one room.
        PhotonNetwork.JoinOrCreateRoom("theRoom", options, lobby);
    }

    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();

        Util.LogFormat("Joined room {0}", PhotonNetwork.room.Name);
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);

        // Only the master resends, and only when it holds map bytes. The whole map goes in one RPC
        // instead of through the chunked transfer.
        if (PhotonNetwork.isMasterClient && newPlayer != PhotonNetwork.player && lastWorldMapBytes != null && lastWorldMapBytes.Length > 0 && lastWorldMapBytes.Length <= int.MaxValue)
        {
            photonView.RPC("ReceiveSerializedARWorldMap", newPlayer, lastWorldMapBytes);
        }
    }

    public void TransmitSerializedARWorldMap()
    {
        Util.LogFormat("Performing async fetch of ARWorldMap...");

        // Throttle: a call within 5 seconds of the last accepted one logs and returns. The
        // deadline is set before the asynchronous fetch and set again 5 seconds past the callback
        // when a map arrives.
        if(Time.time < nextMapTransmissionTime)
        {
            return;
        }

        nextMapTransmissionTime = Time.time + 5;

        session.GetCurrentWorldMapAsync(worldMap =>
        {
            Util.LogFormat("Retrieved ARWorldMap");

            // The role is checked again inside the callback because it runs later than the
            // request.
            if (!PhotonNetwork.isMasterClient) { return; }

            if (worldMap != null)
            {
                // Kept so that players who join later can be sent the map in
                // OnPhotonPlayerConnected.
                lastWorldMapBytes = worldMap.SerializeToByteArray();

                // Each other player gets its own coroutine and wrapper with a separate id, so the
                // transfers run side by side.
                foreach (var player in PhotonNetwork.playerList.Where(elem => elem != PhotonNetwork.player))
                {
                    StartCoroutine(TransmitBytes(player, lastWorldMapBytes));
                }

                nextMapTransmissionTime = Time.time + 5;
            }
        });
    }

    IEnumerator TransmitBytes(PhotonPlayer target, byte[] bytes)
    {
        Util.LogFormat("Transmit {0} bytes", bytes.Length);
        // The random id, from 0 to int.MaxValue - 1, keys the wrapper in both sides' dictionaries.
        // Chunks hold 100000 bytes.
        BytesWrapper wrapper = new BytesWrapper(UnityEngine.Random.Range(0, int.MaxValue), bytes, 100000, target);
        yield return null;
        // Round-trip check: reassembling the chunks must give back the input exactly. Mismatches
        // are only logged and the transfer goes on.
        byte[] wrappedBytes = wrapper.GetBytes();
        if(bytes.Length != wrappedBytes.Length)
        {
            Util.LogErrorFormat("BYTES LENGTH MISMATCH: {0} != {1}", bytes.Length, wrappedBytes.Length);
        }
        for (int i = 0; i < bytes.Length; ++i)
        {
            if(bytes[i] != wrappedBytes[i])
            {
                Util.LogErrorFormat("BYTES ENTRY MISMATCH: bytes[{0}] != wrappedBytes[{0}]", i);
            }
        }
        sentBytes_debug = wrappedBytes;
        // Registered before the start RPC so that RequestBytesChunk can find the wrapper when the
        // receiver's first request arrives.
        transmittingBytesWrappers.Add(wrapper.id, wrapper);
        Util.LogFormat("Transmitting {0} bytes in {1} chunks of size {2}", wrapper.totalBytes, wrapper.chunkArray.Length, wrapper.chunkSize);

        // From here the receiver pulls chunks and this side only waits. Sender progress counts
        // chunks handed out by RequestBytesChunk, so it reaches 1 when the last chunk is sent, not
        // when it is confirmed.
        photonView.RPC("StartBytesTransmission", target, wrapper.id, wrapper.totalBytes, wrapper.chunkSize);
        while (wrapper.Progress() < 1 && !wrapper.TimedOut())
        {
            yield return null;
        }

        if(wrapper.Progress() != 1 && wrapper.TimedOut())
        {
            Util.LogErrorFormat("Bytes transmission '{0}' timed out", wrapper.id);
        }

        // Removed whether the transfer finished or timed out, which also drops it from
        // UpdateTransmissionStatus.
        transmittingBytesWrappers.Remove(wrapper.id);
    }

    [PunRPC]
    private void StartBytesTransmission(int transmissionId, int numBytes, int chunkSize)
    {
        // Rejects sizes of zero or less and any id already being received, so a repeated start
        // message cannot create a second transfer.
        if (numBytes <= 0 || chunkSize <= 0 || receivingBytesWrappers.ContainsKey(transmissionId))
        {
            Util.LogErrorFormat("Ignoring bytes transmission '{0}' with size {1} and chunk size {2}", transmissionId, numBytes, chunkSize);
            return;
        }

        BytesWrapper wrapper = new BytesWrapper(transmissionId, numBytes, chunkSize);
        // StartCoroutine runs ReceiveBytes up to its first yield at once. The wrapper is therefore
        // registered, and chunk 0 requested, before this RPC returns.
        StartCoroutine(ReceiveBytes(wrapper));
    }

    IEnumerator ReceiveBytes(BytesWrapper wrapper)
    {
        // Added before the first request so that SendBytesChunk can find the wrapper.
        receivingBytesWrappers.Add(wrapper.id, wrapper);
        Util.LogFormat("Requesting chunk {0}:{1}", string.Empty, 0);
        photonView.RPC("RequestBytesChunk", PhotonTargets.MasterClient, wrapper.id, 0);

        // The receiver's timeout restarts only when a chunk is applied. Five seconds without a
        // valid chunk ends the wait.
        while (wrapper.Progress() < 1 && !wrapper.TimedOut())
        {
            yield return null;
        }

        if (wrapper.Progress() != 1 && wrapper.TimedOut())
        {
            Util.LogErrorFormat("Bytes receive '{0}' timed out", wrapper.id);
        }

        receivingBytesWrappers.Remove(wrapper.id);
        // Only a complete transfer is loaded; a timed-out one is discarded.
        if (wrapper.Progress() == 1)
            HandleSerializedWorldMapping(wrapper.GetBytes());
    }

    [PunRPC]
    private void RequestBytesChunk(int transmissionId, int chunkId)
    {
        // Unknown ids and out-of-range chunk indices are ignored without a reply. The chunk goes
        // to the wrapper's target, not to whoever sent the request.
        if (transmittingBytesWrappers.TryGetValue(transmissionId, out BytesWrapper wrapper) && wrapper.GetChunk(chunkId, out byte[] bytes))
        {
            wrapper.MarkChunkSent(chunkId);
            Util.LogFormat("Sending chunk {0}:{1}", string.Empty, chunkId);
            photonView.RPC("SendBytesChunk", wrapper.target, transmissionId, chunkId, bytes);
        }
    }

    [PunRPC]
    private void SendBytesChunk(int transmissionId, int chunkId, byte[] chunk)
    {
        Util.LogFormat("Receiving chunk {0}:{1}", string.Empty, chunkId);
        if (receivingBytesWrappers.TryGetValue(transmissionId, out BytesWrapper wrapper))
        {
            // ApplyChunk ignores a chunk with a wrong index or length and leaves it missing. The
            // request below then asks again for the lowest missing chunk, which can be that same
            // one.
            wrapper.ApplyChunk(chunkId, chunk);
            Util.LogFormat("Applied chunk for progress {0}", wrapper.Progress());


            if (wrapper.Progress() != 1)
            {
                int nextEmpty = wrapper.GetNextEmptyChunkId();
                if (nextEmpty >= 0)
                {
                    Util.LogFormat("Requesting chunk {0}:{1}", string.Empty, nextEmpty);
                    photonView.RPC("RequestBytesChunk", PhotonTargets.MasterClient, wrapper.id, nextEmpty);
                }
            }
        }
    }

    IEnumerator WaitThenDo(System.Action action)
    {
        yield return Util.WaitForSeconds(2f, 0.1f);
        action();
    }

    [PunRPC]
    private void ReceiveSerializedARWorldMap(byte[] worldMapBytes)
    {
        HandleSerializedWorldMapping(worldMapBytes);
    }

    /// <summary>
    /// Null or empty input is ignored. The bytes are stored before loading, and LoadSerialized
    /// clears them again if the conversion gives no map.
    /// </summary>
    void HandleSerializedWorldMapping(byte[] byteArray)
    {
        if (byteArray != null && byteArray.Length > 0)
        {
            lastWorldMapBytes = byteArray;

            serializableARWorldMap serializedWorldMap = new serializableARWorldMap(byteArray);

            if (serializedWorldMap != null)
            {
                LoadSerialized(serializedWorldMap);
            }
        }
    }
    #endregion
    #endregion

    #region Nested
    /// <summary>
    /// Holds one transfer's state on either side. The sender splits its bytes into chunks, and the
    /// receiver starts with zeroed chunks of the same layout and fills them in. doneArray means
    /// "handed out" on the sender and "received" on the receiver. lastAction feeds the 5-second
    /// timeout, and target is set only on the sender.
    /// </summary>
    public class BytesWrapper
    {
        public int id;
        public int totalBytes;
        public int chunkSize;
        public byte[][] chunkArray;
        public bool[] doneArray;
        public float lastAction;
        public PhotonPlayer target;

        public BytesWrapper(int id, byte[] bytes, int chunkSize, PhotonPlayer target)
        {
            this.id = id;
            this.totalBytes = bytes.Length;
            this.chunkSize = chunkSize;
            this.target = target;

            // Every chunk is chunkSize long and the last one is padded with zeros. Example: 250000
            // bytes at 100000 per chunk gives CeilToInt(2.5) = 3 chunks, the third holding 50000
            // real bytes and then 50000 zeros. The padding lets the last chunk pass the length
            // check in ApplyChunk.
            int chunkCount = Mathf.CeilToInt((float)totalBytes / chunkSize);
            chunkArray = new byte[chunkCount][];

            for(int i = 0; i < chunkArray.Length; ++i)
            {
                chunkArray[i] = new byte[chunkSize];
                int start = i * chunkSize;
                int end = start + chunkSize;
                if(end > bytes.Length)
                {
                    end = bytes.Length;
                }
                for(int j = 0; j < end - start; ++j)
                {
                    chunkArray[i][j] = bytes[start + j];
                }
            }

            doneArray = new bool[chunkArray.Length];

            lastAction = Time.time;
        }

        /// <summary>
        /// Creates empty container for receiving chunks of bytes
        /// </summary>
        /// <param name="numBytes"></param>
        /// <param name="chunkSize"></param>
        public BytesWrapper(int id, int numBytes, int chunkSize)
        {
            this.id = id;
            this.totalBytes = numBytes;
            this.chunkSize = chunkSize;

            // Gives the same chunk count as the sender for the same totalBytes and chunkSize, so
            // chunk indices match on both sides.
            int chunkCount = Mathf.CeilToInt((float)totalBytes / chunkSize);
            chunkArray = new byte[chunkCount][];

            for (int i = 0; i < chunkArray.Length; ++i)
            {
                chunkArray[i] = new byte[chunkSize];
            }

            doneArray = new bool[chunkArray.Length];

            lastAction = Time.time;
        }

        public void ApplyChunk(int index, byte[] chunk)
        {
            // The incoming array replaces the slot instead of being copied in, and its length must
            // equal chunkSize.
            if(index >= 0 && index < chunkArray.Length && chunk.Length == chunkArray[index].Length)
            {
                chunkArray[index] = chunk;
                doneArray[index] = true;

                lastAction = Time.time;
            }
        }

        public bool GetChunk(int index, out byte[] chunk)
        {
            if(index >= 0 && index < chunkArray.Length)
            {
                // Returns the stored array itself. An out-of-range index gives an empty array and
                // false.
                chunk = chunkArray[index];
                lastAction = Time.time;
                return true;
            }
            else
            {
                chunk = new byte[0];
                return false;
            }
        }

        public void MarkChunkSent(int index)
        {
            if(index >= 0 && index < doneArray.Length)
            {
                doneArray[index] = true;
            }
        }

        public int GetNextEmptyChunkId()
        {
            // Returns the lowest index not yet done, or -1 when all are done.
            for (int i = 0; i < doneArray.Length; ++i)
            {
                if(!doneArray[i])
                {
                    return i;
                }
            }

            return -1;
        }

        public byte[] GetBytes()
        {
            byte[] bytes = new byte[totalBytes];

            for(int i = 0; i < chunkArray.Length; ++i)
            {
                for(int j = 0; j < chunkArray[i].Length; ++j)
                {
                    int index = i * chunkSize + j;
                    // Bytes past totalBytes, which are the last chunk's padding, are dropped.
                    // Example: with 3 chunks of 100000 and totalBytes 250000, indices 250000 to
                    // 299999 are skipped.
                    if(index < bytes.Length)
                    {
                        bytes[index] = chunkArray[i][j];
                    }
                }
            }

            return bytes;
        }

        public float Progress()
        {
            float progress = 0;
            // Each done chunk adds 1/n, so 4 chunks with 3 done give 0.75.
            float chunkUnits = 1.0f / doneArray.Length;
            bool done = true;
            foreach(var doneBool in doneArray)
            {
                done &= doneBool;
                if(doneBool)
                {
                    progress += chunkUnits;
                }
            }

            // A fully done array returns exactly 1. Callers can then compare with == 1 even when
            // summing fractions like 1/3 falls short.
            if (done) { return 1.0f; }

            return progress;
        }

        public bool TimedOut()
        {
            // True once more than 5 seconds have passed since the constructor or the last
            // ApplyChunk or GetChunk call.
            return Time.time > lastAction + 5;
        }
    }
    #endregion
}
