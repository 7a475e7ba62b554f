/*
 * Builds random gamer-style names from a main word, plus either a descriptor or a number, then
 * applies a case style, an optional separator swap and optional book-end decoration. Words are
 * drawn without repeats from pools that refill only when Reset runs; once a pool is empty, picks
 * fall back to the full list and may repeat. The first RandomName call runs Initialize, which
 * reseeds Unity's random generator and fills the pools. The chosen main word and descriptor are
 * also handed back through out parameters.
 */
using System.Collections.Generic;
using UnityEngine;

public static class NameGenerator {
    /// <summary>
    /// Each row is a front and back decoration pair, read as columns 0 and 1.
    /// </summary>
    private static string[,] bookEnds = {{"-", "-"}, { "-=", "=-" }, { "<", ">" }, { "x", "x" }, { "xXx", "xXx" }};
    /// <summary>
    /// Used in place of spaces; the empty entry joins words with nothing.
    /// </summary>
    private static string[] separators = {" ", "-", "_", ".", string.Empty};

    private static string[] mainWords = {
        "gamer", "fish", "assassin", "boi", "dude", "waffle", "slicer",
        "pixel", "pxl", "bro", "pudding", "test", "dread", "sword", "pro",
        "willy", "dragon", "ninja", "crazy", "grenade", "h4ck3r", "killah",
        "get good", "n00b", "fatty", "soldier", "raptor", "t-rex", "beast", "beast mode",
        "pepe", "skil", "rat", "crzy", "dud", "kelpy", "doffod", "rigly", "sputnik",
        "crash", "phone", "flosser", "eggplant", "friday", "jojo", "kilzin",
        "rapty", "jambty", "vishuss", "ridley", "batman", "ravenshold",
        "lambtron", "heat", "duffy", "swolf", "commander", "herbie",
        "mutant", "defender", "klik", "soul", "joe", "jim", "james", "ben",
        "benny", "will", "logan", "rex", "ryan", "matt", "whip", "ronny", "fuego",
        "icy mike", "kimbo", "shogun", "murda", "lint", "fuzzy", "cash",
        "$$money$$", "matix", "blind", "skrip", "shark", "castello",
        "castiel", "pablo", "index"
    };
        
    private static string[] descriptors = {
        "insane", "flaming", "ya boy", "@", "the best", "crazed", "funny",
        "killer", "123", "kid", "pro", "usa", "wicked", "furry", "beastly",
        "lul", "pogchamp", "c00l", "flossy", "last standing", "raven", "toaster",
        "ripter", "rekt", "get rekt", "unrekt", "gud", "godly", "bestest", 
        "hardened", "cracked", "55", "404", "100", "sunday", "kid",
        "C9", "LG", "TSM", "www.", "rubber", "666", "Q_Q", "T_T", "minty",
        "rascal", ";-)", ":D", "<3", "</3", "killa", "0wner", "0wnage", "lel", 
        "omegalul", "slick", "beat", "d3", "bony", "stuck", "dusty", "fast", 
        "pete's", "your boy's", "ur gurl", "owning", "flyin", "multi", "insane",
        "200 IQ", "triggered", "tilted", "karmic", "willful", "disgraced", "chewy"
    };

    /// <summary>
    /// Words not used since the last Reset; RandomName removes each word it takes.
    /// </summary>
    private static List<string> availableMainWords = new List<string>();
    private static List<string> availableDescriptors = new List<string>();

    private static bool _init = false;
    /// <summary>
    /// Runs once: reseeds Unity's shared random generator from the tick count and fills the pools.
    /// </summary>
    private static void Initialize() {
        if (!_init){
            UnityEngine.Random.InitState(System.Environment.TickCount);
            Reset();
            _init = true;
        }
    }

    /// <summary>
    /// Refills both pools with copies of the full lists, making every word available again.
    /// </summary>
    public static void Reset() {
        availableMainWords = new List<string>(mainWords);
        availableDescriptors = new List<string>(descriptors);
        Util.LogFormat("Reset pools");
    }

    /// <summary>
    /// descriptor comes back empty when none was added.
    /// </summary>
    public static string RandomName(out string mainWord, out string descriptor) {
        Initialize();
        string name = string.Empty;
        float noDescriptorWeight = 4.0f; // weight of a name without descriptor
        float numberWeight = 1.0f; // weight of adding a number
        float noNumberWeight = 1.0f; // weight of no number
        bool addDescriptor = Util.WeightedChoice<bool>(new float[]{noDescriptorWeight, 1.0f}, new bool[]{false, true}); // add a descriptor
        bool addNumber = false;
        // A number is considered only when there is no descriptor, so a name never carries both.
        if (!addDescriptor){
            addNumber = Util.WeightedChoice<bool>(new float[]{numberWeight, noNumberWeight}, new bool[]{true, false}); // add a number
        }

        // An empty pool falls back to the full list, which allows repeats until Reset.
        if(availableMainWords.Count == 0){
            mainWord = mainWords[UnityEngine.Random.Range(0, mainWords.Length)];
        }else{
            mainWord = availableMainWords[Random.Range(0, availableMainWords.Count)];
            availableMainWords.Remove(mainWord);
        }
        descriptor = string.Empty;
        name += mainWord;
        if (addDescriptor){
            if(availableDescriptors.Count == 0){
                descriptor = descriptors[UnityEngine.Random.Range(0, descriptors.Length)];
            }else{
                descriptor = availableDescriptors[Random.Range(0, availableDescriptors.Count)];
                availableDescriptors.Remove(descriptor);
            }
            // The descriptor goes after or before the main word with equal odds, e.g. "ninja
            // wicked" or "wicked ninja".
            switch (Random.Range(0, 2)){
                case 0: name = string.Format("{0} {1}", name, descriptor);
                    break;
                default: name = string.Format("{1} {0}", name, descriptor);
                    break;
            }
        }

        if (addNumber){
            // All three candidates are drawn first; the weighted pick then chooses a 1-digit
            // (0-9), 2-digit (10-99) or 3-digit (100-999) number.
            name = string.Format("{0} {1}", name,
                Util.WeightedChoice<int>(new float[]{ 2f, 10f, 4f }, new int[]{ 
                            Random.Range(0, 10), 
                            Random.Range(10, 100), 
                            Random.Range(100, 1000)
                    }));
        }

        // Case style: 0 lower, 1 upper, 2 alternating, otherwise title case.
        switch (Util.WeightedChoice<int>(new float[]{ 10f, 6f, 4f, 15f }, new int[]{ 0, 1, 2, 3 })){
            case 0: name = LowerCase(name);
                break;
            case 1: name = UpperCase(name);
                break;
            case 2: name = MixedCase(name);
                break;
            default: name = TitleCase(name);
                break;
        }
        bool sep = Util.WeightedChoice<bool>(new float[]{ 1f, 2f }, new bool[]{ true, false });
        // Every space is replaced, including those inside words such as "beast mode"; e.g. "Ninja
        // 42" with "_" becomes "Ninja_42".
        if(sep){
            name = Separate(name, separators[Random.Range(0, separators.Length)]);
        }

        bool book = false;
        // Book ends apply only to names without a descriptor. For a bare main word, the coin flip
        // below replaces this weighted pick.
        if (!addDescriptor){
            book = Util.WeightedChoice<bool>(new float[]{ 1f, 6f }, new bool[]{ true, false });
        }
        if (!addDescriptor && !addNumber){ // single word names get book ends half of the time
            book = Random.Range(0, 2) == 0;
        }
        if(book){
            // E.g. the row {"x", "x"} turns "ninja" into "xninjax".
            int rand = Random.Range(0, bookEnds.GetLength(0));
            name = BookEnd(name, bookEnds[rand, 0], bookEnds[rand, 1]);
        }        

        return name;
    }

    // case types

    private static string LowerCase(string str) {
        return str.ToLower();
    }

    private static string UpperCase(string str) {
        return str.ToUpper();
    }

    /// <summary>
    /// Uppercases the first character of each space-separated token and rejoins them with single
    /// spaces, e.g. "beast mode 42" becomes "Beast Mode 42".
    /// </summary>
    private static string TitleCase(string str) {
        string ret = string.Empty;
        string[] tokens = str.Split(' ');
        for(int i = 0; i < tokens.Length; i++){
            char[] cp = tokens[i].ToCharArray();
            cp[0] = char.ToUpper(cp[0]);
            if (i == 0){
                ret = new string(cp);
            } else {
                ret = string.Format("{0} {1}", ret, new string(cp));
            }
        }
        return ret;
    }

    /// <summary>
    /// Uppercases every other character, starting at index 0 or 1 at random; spaces take up
    /// positions too. E.g. "ninja" with start 0 becomes "NiNjA".
    /// </summary>
    private static string MixedCase(string str) {
        char[] cp = str.ToCharArray();
        int rand = Random.Range(0, 2);
        for(int i = 0; i < cp.Length; i++){
            if(i % 2 == rand){
                cp[i] = char.ToUpper(cp[i]);
            }
        }
        return new string(cp);
    }

    // separators

    private static string Separate(string str, string sep) {
        return str.Replace(" ", sep);
    }

    // book ends

    private static string BookEnd(string str, string front, string back){
        return string.Format("{0}{1}{2}", front, str, back);
    }
}
