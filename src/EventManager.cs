using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventManager : MonoBehaviour
{
    //=========================================================================
    /**
     * Internal to this class
     **/

    // Events start on this day.
    private DateTime startReferenceUTC    = new DateTime(2018, 07, 19, 05, 00, 00, DateTimeKind.Utc);
    // How many hours each "eventId" lasts, shifts all values above, careful
    private const int hoursPerEvent = 6;
    // The server will reward coins, make sure you refresh player data on discard
    private const int weekendBonusCoins = 25;
    // Where to fetch this shit from
    private const string eventsUrl = "https://events.example/DinosRoyale/events/event";
    // Possible options for random selection, each level is dependent of gameType  as they contain unique cutscenes
    private Level[] possibleMaps = new Level[] { Level.MAP1 };
    // Randomly selected  from this list of options
    private GameType[] possibleGameTypes = new GameType[] { GameType.SOLO, GameType.DUO, GameType.SQUAD };

    [SerializeField]
    private Texture2D defaultEventImage;
    // Event maps will ALWAYS be able to load this
    [SerializeField]
    private Texture2D[] map1EventImages;

    [HideInInspector]
    public EventInfo currentEventInfo;

    // Singleton
    private static EventManager _instance;

    //=========================================================================


    public delegate void EventInfoDelegate(EventInfo info);

    public static EventManager Instance
    {
        get
        {
            return _instance;
        }
    }

    
    //=========================================================================

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _instance = this;
    }

    public void FetchCurrentEventInfo(EventInfoDelegate callback)
    {
        StartCoroutine(fetchCurrentEventInfo(callback));
    }

    IEnumerator fetchCurrentEventInfo(EventInfoDelegate callback)
    {
        DateTime fetchStartTime = DateTime.UtcNow;

        // figure out what eventId we're on
        TimeSpan remainingTime = EventTimeRemaining(out int eventId);
        
        // fetch event info from the server
        using (WWW www = new WWW(eventsUrl + eventId + ".json?rand=" + Guid.NewGuid().GetHashCode()))
        {
            yield return www;

            // The remaining time was computed before the download, so the time spent waiting is
            // taken off to keep the end time unchanged.
            TimeSpan ttl = DateTime.UtcNow - fetchStartTime;
            Util.LogFormat("Fetch took {0} seconds", ttl.TotalSeconds);

            // adjust event lifetime to be relative to our server calc time
            remainingTime -= ttl;

            EventInfo info = null;

            string currentJson = www.text;

            // An empty response leaves info null, and then the event is generated locally below.
            if (currentJson.Length != 0)
            {
                info = EventInfo.FromJson(currentJson);
            }

            // If we don't have an info at this point it's because local eventId
            // data is not yet set on the server yet.

            if (info != null)
            {
                info.SetCustom();
                info.eventId = eventId;

                // A failed custom image download sets the image to null, which makes the bundled
                // images below the fallback.
                StartCoroutine(ResolveCustomImage(info, delegate ()
                {
                    // Leave it as null if there's nothing
                    if (info.GetImage() == null)
                    {
                        GetEventImage(info);
                    }
                    info.timeRemaining = remainingTime;
                    currentEventInfo = info;
                    callback(info);
                }));
            }
            else
            {
                info = GenerateEvent(eventId);
                info.timeRemaining = remainingTime;
                currentEventInfo = info;
                callback(info);
            }
        }
    }

    EventInfo GenerateEvent(int forEventId)
    {
        // figure out day of week
        DateTime forDate = startReferenceUTC + new TimeSpan((hoursPerEvent * forEventId) + 3, 0, 0);
        // The date is taken three hours into the slot, its midpoint, so slot 0 is judged by 08:00
        // UTC on the start day when deciding weekend.
        DayOfWeek thisDay = forDate.DayOfWeek;

        // weekend events have extra bonus
        bool weekend = (thisDay == DayOfWeek.Saturday || thisDay == DayOfWeek.Sunday);

        Level pickMap;
        GameType pickGameType;

        // populate lists
        List<Level> possMaps = new List<Level>();
        List<GameType> possGametypes = new List<GameType>();   // Never select solo with shuffle

        // Index 0 is kept out of the shuffle and reinserted at the front below, so it keeps a
        // fixed position. With one map the list is empty until that insert, so Map1 is always
        // picked.
        for (int i = 1; i < possibleMaps.Length; i++)
        {
            possMaps.Add(possibleMaps[i]);
        }
        for (int i = 1; i < possibleGameTypes.Length; i++)
        {
            possGametypes.Add(possibleGameTypes[i]);
        }

        // super hacky 'seeded random', don't wanna screw up the universal random init calls
        UnityEngine.Random.State universalState = UnityEngine.Random.state;
        UnityEngine.Random.InitState(forEventId / possibleMaps.Length);
        // The seed only changes every Length ids, so consecutive ids in one block share one
        // shuffle and the modulo walks through it. For game types, ids 3, 4 and 5 share seed 1 and
        // pick positions 0, 1 and 2, so every id divisible by three gets SOLO.
        Util.Shuffle(possMaps);
        possMaps.Insert(0, possibleMaps[0]);    // place a stable map at front of queue
        pickMap = possMaps[forEventId % possMaps.Count];

        UnityEngine.Random.InitState(forEventId / possibleGameTypes.Length);
        Util.Shuffle(possGametypes);
        possGametypes.Insert(0, possibleGameTypes[0]);    // place a stable gametype at front of queue
        pickGameType = possGametypes[forEventId % possGametypes.Count];

        // This draw follows the seeded shuffle, so the same eventId always turns SQUAD into the
        // same SOLO or DUO.
        if(pickGameType == GameType.SQUAD)
        {
            pickGameType = UnityEngine.Random.Range(0, 2) == 0 ? GameType.SOLO : GameType.DUO;
        }
        UnityEngine.Random.state = universalState;

        EventInfo info = new EventInfo
        {
            eventId = forEventId,
            gameType = pickGameType,
            map = pickMap
        };

        if (weekend)
        {
            // With the default of 50 this makes 75 on weekends.
            info.maxCoins += weekendBonusCoins;
        }

        GetEventImage(info);

        return info;
    }

    void GetEventImage(EventInfo forInfo)
    {
        Texture2D[] imgArr = null;
        switch (forInfo.map)
        {
            case Level.MAP1:
                imgArr = map1EventImages;
                break;
        }

        if (imgArr != null)
        {
            // The gameType value is used as an array index. Out of range falls back to the first
            // image, and a missing or empty array falls back to the default image.
            if ((int)forInfo.gameType < imgArr.Length)
            {
                forInfo.SetImage(imgArr[(int)forInfo.gameType]);
                return;
            }
            else if (imgArr.Length > 0)
            {
                forInfo.SetImage(imgArr[0]);
                return;
            }
        }

        forInfo.SetImage(defaultEventImage);
    }

    Texture2D customImage;
    IEnumerator ResolveCustomImage(EventInfo forInfo, Action done)
    {
        // The random query value gives each request a distinct URL, so a cached copy is not
        // reused.
        using (WWW www = new WWW(forInfo.customImageUrl + "?rand=" + System.Guid.NewGuid().GetHashCode()))
        {
            yield return www;

            if (www.texture != null)
            {
                customImage = www.texture;
                customImage.mipMapBias = -0.5f;
                forInfo.SetImage(customImage);
                if (done != null)
                    done();
            }
            else
            {
                forInfo.SetImage(null);
                if(done != null)
                    done();
            }
        }
    }



    TimeSpan EventTimeRemaining(out int eventId)
    {
        // Need UTC 
        DateTime now = UnbiasedTime.Instance.Now().ToUniversalTime();

        // Calculate how far into event cycle we are
        TimeSpan eventTimeSpan = now - startReferenceUTC;
        // Slot index is whole six-hour blocks since the reference, so 14 hours after it gives
        // floor(14 / 6) = 2, and the return value below is 3 * 6 - 14 = 4 hours left.
        eventId = Mathf.FloorToInt((float)eventTimeSpan.TotalHours / hoursPerEvent);

        // Just in case we're somewhere before the event start time
        if (eventId < 0)
            eventId = -eventId;

        // return the end, subtract the event start reference
        // event N ends at (N+1)*hPerEvent after reference
        return new TimeSpan((eventId + 1) * hoursPerEvent, 0, 0) - eventTimeSpan;
    }

    /// <summary>
    /// Register and set after current event ends local notification
    /// </summary>
    public void DoNotifications()
    {
        Notifications.RegisterForNotifications();
        // Earlier reminders are cleared first so repeated calls do not pile up.
        Notifications.CancelAllNotifications();
        Notifications.SetUpReturnNotifications();

        // Minutes are rounded up so the reminder is not scheduled before the event has ended.
        Notifications.SetLocalNotification(Localizer.String("gr_463"), Mathf.CeilToInt((float)EventTimeRemaining(out int _).TotalMinutes), true);
    }

    public class EventInfo
    {
        public int eventId;
        /// <summary>
        /// Iff defined, overrides the texture created by this.map and this.gametype
        /// </summary>
        public string customImageUrl;
        private Texture2D image;
        public Level map;
        public GameType gameType;
        public TimeSpan timeRemaining;
        private bool isCustomEvent;

        // Calculated and server-sent values, server values always override locals
        // 50 by default but could be overridden by reward_overrides.json on the server
        // Locally, set to 50 plus 25 for the weekends. 
        public int maxCoins = 50; 
        public EventInfo()
        {

        }

        public bool IsCustomEvent()
        {
            return this.isCustomEvent;
        }
        public void SetCustom()
        {
            this.isCustomEvent = true;
        }
        public static EventInfo FromJson(string json)
        {
            // Only public fields come from the JSON, so image and isCustomEvent keep their
            // defaults.
            return JsonUtility.FromJson<EventInfo>(json);
        }

        public string ToJson()
        {
            return JsonUtility.ToJson(this, true);
        }

        public Texture2D GetImage()
        {
            return image;
        }

        public void SetImage(Texture2D img)
        {
            image = img;
        }
    }
}
