/*
 * Turns string ids into spawned objects and picks random item ids from designer-filled lists, as a
 * singleton that persists across scene loads. The create methods scan an entry array for the first
 * matching id and, if none matches, fall back to entry 0; in play mode they spawn through the
 * object pool and in the editor through Instantiate, at (0, -10, 0). The random pickers draw from
 * organizedEntries, whose armor lists are indexed by clothing type and then rarity, and several of
 * them filter against the server-side item blacklist. The material helpers cache the materials
 * they derive, so repeated calls share one instance. Awake must run before anything reads
 * Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabFactory : MonoBehaviour
{
    [System.Serializable]
    public class PrefabEntry
    {
        public string id;
        public GameObject gameObject;
        public string descriptor;
        /// <summary>
        /// Set only through SetSortString, and CompareTo reads it on both entries, so both need one
        /// set before they are compared.
        /// </summary>
        string sortString;

        public void SetSortString(string s)
        {
            sortString = s;
        }

        /// <summary>
        /// Uses string.CompareTo, which is culture-sensitive; a negative result means this entry
        /// sorts before other.
        /// </summary>
        public int CompareTo(PrefabEntry other)
        {
            return sortString.CompareTo(other.sortString);
        }
    }

    [System.Serializable]
    public class OrganizedEntries
    {
        [System.Serializable]
        public class ClothingList
        {
            public RarityList[] rarityList;
        }

        [System.Serializable]
        public class RarityList
        {
            public string[] ids;

            [HideInInspector]
            public List<string> _ids;
        }

        public ClothingList[] armorList;
        public ClothingList[] baseArmorList;
        public string[] meleeIds;
        public string[] lightIds;
        public string[] mediumIds;
        public string[] heavyIds;
        public string[] weaponIds_common;
        public string[] weaponIds_uncommon;
        public string[] weaponIds_rare;
        /// <summary>
        /// Ids that ClothingCanAppearInLootBox rejects.
        /// </summary>
        public string[] lootBoxBlacklist;
    }

    [SerializeField] AmmoPickupUI pickupUI;

    [SerializeField] Body maleBody;
    [SerializeField] Body femaleBody;

    [SerializeField] public PrefabEntry[] headEntries;

    [SerializeField] public PrefabEntry[] clothingEntries;

    [SerializeField] public PrefabEntry[] weaponEntries;

    [SerializeField] GameObject ragdollPrefab;

    [SerializeField] OrganizedEntries organizedEntries;
    [SerializeField] Weapon defaultWeapon;

    /// <summary>
    /// Keyed by "color:materialName", as built in SkinMaterial.
    /// </summary>
    Dictionary<string, Material> skinMaterials = new Dictionary<string, Material>();
    /// <summary>
    /// Keyed by the source material's name alone.
    /// </summary>
    Dictionary<string, Material> itemMaterials = new Dictionary<string, Material>();
    Dictionary<string, Material> offsetMaterials = new Dictionary<string, Material>();
    Dictionary<string, Material> arMaterials = new Dictionary<string, Material>();

    /// <summary>
    /// Stays null until Awake has run on the scene's factory.
    /// </summary>
    public static PrefabFactory Instance { get { return _instance; } }
    static PrefabFactory _instance;

    private void Awake()
    {
        // Keeps the factory and its material caches alive across scene loads.
        DontDestroyOnLoad(this.gameObject);

        // defaultWeapon must be assigned in the inspector; if it is null this throws before
        // _instance is set, and Instance stays null.
        Weapon.defaultDescriptor = defaultWeapon.GetDescriptor();
        _instance = this;
    }

    /// <summary>
    /// Concatenates rarity lists 0, 1 and 2 of armorList for the type, keeping duplicates. The type
    /// needs at least three rarity lists. baseArmorList is not read.
    /// </summary>
    public List<string> AllClothingIds(Clothing.Type forType)
    {
        List<string> ids = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            ids.AddRange(organizedEntries.armorList[(int)forType].rarityList[i].ids);
        }

        return ids;
    }
    /// <summary>
    /// Requires every head prefab to carry a Head component, and logs each entry whose id differs
    /// from that component's Id().
    /// </summary>
    void SanityCheck()
    {
        foreach (PrefabEntry e in headEntries)
        {
            if (!string.Equals(e.id, e.gameObject.GetComponent<Head>().Id()))
            {
                Util.LogErrorFormat("PrefabFactory head entry for {0} is incorrect!", e.id);
            }
        }
    }

    [SerializeField] Color itemGlowColorA;
    [SerializeField] Color itemGlowColorB;

    // for clothing and head prefabs
    public Material SkinMaterial(Color forColor, Material andMaterial)
    {
        // Colors that format to the same text share one entry, so two nearly equal colors can map
        // to the same cached material.
        string key = string.Format("{0}:{1}", forColor, andMaterial.name);
        if (!skinMaterials.ContainsKey(key))
        {
            // Copies the material so the source asset keeps its own color.
            Material m = new Material(andMaterial);
            m.color = forColor;
            m.name = string.Format("SkinMaterial {0}", key);
            skinMaterials.Add(key, m);
            return m;
        }

        return skinMaterials[key];
    }

    // for hats, armour, visors, everything really
    public Material ItemMaterial(Material forMaterial)
    {
        // The cache is keyed by name only, so a second, different material with an already cached
        // name gets the first one's glowing copy.
        if (!itemMaterials.ContainsKey(forMaterial.name))
        {
            Material m = new Material(forMaterial);
            m.SetInt("_ItemGlow", 1);
            m.SetColor("_ItemGlowColorA", itemGlowColorA);
            // The glow colors are read only when the copy is first made, so a later change to
            // itemGlowColorA or itemGlowColorB does not reach cached copies.
            m.SetColor("_ItemGlowColorB", itemGlowColorB);
            m.name = forMaterial.name;
            itemMaterials.Add(forMaterial.name, m);
            return m;
        }

        return itemMaterials[forMaterial.name];
    }

    public void PrintSkinMaterials()
    {
        // The enumerator sits in a using block so that it is disposed when the loop ends.
        using (var it = skinMaterials.GetEnumerator())
        {
            while (it.MoveNext())
            {
                Util.LogFormat("\tSkinMaterial {0}/{1}", it.Current.Key, it.Current.Value.name);
            }
        }
    }

    public GameObject CreateBodyPrefab(bool male)
    {
        return Instantiate(male ? maleBody.gameObject : femaleBody.gameObject);
    }

    public GameObject CreateHeadPrefab(string id)
    {
        // Linear scan; the first entry with an equal id wins.
        for (int i = 0; i < headEntries.Length; i++)
        {
            if (string.Equals(headEntries[i].id, id))
            {
                return Instantiate(headEntries[i].gameObject);
            }
        }

        // An unknown id falls back to the first head entry, so headEntries must not be empty.
        return Instantiate(headEntries[0].gameObject);
    }

    public GameObject CreateClothingPrefab(string id)
    {
        for (int i = 0; i < clothingEntries.Length; i++)
        {
            if (string.Equals(clothingEntries[i].id, id))
            {
                // Play mode reuses pooled instances; outside play mode a plain Instantiate is
                // used.
                if (Application.isPlaying)
                {
                    return ObjectPoolManager.CreatePooled(clothingEntries[i].gameObject, Vector3.down * 10.0f, Quaternion.identity);
                }
                else
                {
                    return Instantiate(clothingEntries[i].gameObject, Vector3.down * 10.0f, Quaternion.identity);
                }
            }
        }

        // Logs the missing id before falling back to clothing entry 0.
        Util.LogFormat("FOUND NO ID {0}", id);
        if (Application.isPlaying)
        {
            return ObjectPoolManager.CreatePooled(clothingEntries[0].gameObject, Vector3.down * 10.0f, Quaternion.identity);
        }
        else
        {
            return Instantiate(clothingEntries[0].gameObject, Vector3.down * 10.0f, Quaternion.identity);
        }
    }

    public string GetClothingDescriptor(string id)
    {
        for (int i = 0; i < clothingEntries.Length; i++)
        {
            if (string.Equals(clothingEntries[i].id, id))
            {
                return clothingEntries[i].descriptor;
            }
        }

        // An empty string means no clothing entry has this id.
        return string.Empty;
    }

    /// <summary>
    /// Returns false only for an exact, case-sensitive match in lootBoxBlacklist; an empty
    /// blacklist lets every id through.
    /// </summary>
    bool ClothingCanAppearInLootBox(string id)
    {
        foreach (string s in organizedEntries.lootBoxBlacklist)
        {
            if (string.Equals(id, s))
            {
                return false;
            }
        }

        return true;
    }

    public string RandomLightPrefabId()
    {
        // The integer Random.Range excludes its upper bound, so the index runs from 0 to Length -
        // 1; lightIds must not be empty.
        return organizedEntries.lightIds[Random.Range(0, organizedEntries.lightIds.Length)];
    }

    public GameObject CreateWeaponPrefab(Rarity rarity)
    {
        string[] ids;
        // Any rarity other than UNCOMMON or RARE draws from the common list.
        switch (rarity)
        {
            case Rarity.UNCOMMON:
                ids = organizedEntries.weaponIds_uncommon;
                break;
            case Rarity.RARE:
                ids = organizedEntries.weaponIds_rare;
                break;
            default:
                ids = organizedEntries.weaponIds_common;
                break;
        }

        string id = ids[Random.Range(0, ids.Length)];

        return CreateWeaponPrefab(id);
    }

    /// <summary>
    /// Picks uniformly among the ids that are in both the rarity list and the type list.
    /// </summary>
    public GameObject CreateWeaponPrefab(Rarity rarity, Weapon.Type type)
    {
        List<string> typeList;
        List<string> weaponList;
        
        switch (rarity)
        {
            case Rarity.UNCOMMON:
                weaponList = new List<string>(organizedEntries.weaponIds_uncommon);
                break;
            case Rarity.RARE:
                weaponList = new List<string>(organizedEntries.weaponIds_rare);
                break;
            default:
                weaponList = new List<string>(organizedEntries.weaponIds_common);
                break;
        }

        switch (type)
        {
            case Weapon.Type.MELEE:
                typeList = new List<string>(organizedEntries.meleeIds);
                break;
            case Weapon.Type.LIGHT:
                typeList = new List<string>(organizedEntries.lightIds);
                break;
            case Weapon.Type.MEDIUM:
                typeList = new List<string>(organizedEntries.mediumIds);
                break;
            default:
                typeList = new List<string>(organizedEntries.heavyIds);
                break;
        }

        // Keeps only the rarity ids that also appear in the type list. For example, a rare list
        // {a, b, c} with a light list {b, d} leaves {b}. The chosen rarity and type must share at
        // least one id, because the next line indexes the filtered list.
        weaponList.RemoveAll(id => !typeList.Contains(id));

        string finalId = weaponList[Random.Range(0, weaponList.Count)];

        return CreateWeaponPrefab(finalId);
    }

    /// <summary>
    /// Makes its own random pick, so calling it alongside CreateWeaponPrefab(rarity) gives the
    /// descriptor of an unrelated weapon.
    /// </summary>
    public string GetWeaponDescriptor(Rarity rarity)
    {
        string[] ids;
        switch (rarity)
        {
            case Rarity.UNCOMMON:
                ids = organizedEntries.weaponIds_uncommon;
                break;
            case Rarity.RARE:
                ids = organizedEntries.weaponIds_rare;
                break;
            default:
                ids = organizedEntries.weaponIds_common;
                break;
        }

        string id = ids[Random.Range(0, ids.Length)];

        // An empty string means the drawn id has no weapon entry.
        for (int i = 0; i < weaponEntries.Length; i++)
        {
            if (string.Equals(id, weaponEntries[i].id))
            {
                return weaponEntries[i].descriptor;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Uses the same rarity-and-type intersection as the matching CreateWeaponPrefab overload, with
    /// its own independent draw.
    /// </summary>
    public string GetWeaponDescriptor(Rarity rarity, Weapon.Type type)
    {
        List<string> typeList;
        List<string> weaponList;

        switch (rarity)
        {
            case Rarity.UNCOMMON:
                weaponList = new List<string>(organizedEntries.weaponIds_uncommon);
                break;
            case Rarity.RARE:
                weaponList = new List<string>(organizedEntries.weaponIds_rare);
                break;
            default:
                weaponList = new List<string>(organizedEntries.weaponIds_common);
                break;
        }

        switch (type)
        {
            case Weapon.Type.MELEE:
                typeList = new List<string>(organizedEntries.meleeIds);
                break;
            case Weapon.Type.LIGHT:
                typeList = new List<string>(organizedEntries.lightIds);
                break;
            case Weapon.Type.MEDIUM:
                typeList = new List<string>(organizedEntries.mediumIds);
                break;
            default:
                typeList = new List<string>(organizedEntries.heavyIds);
                break;
        }

        weaponList.RemoveAll(id => !typeList.Contains(id));

        string finalId = weaponList[Random.Range(0, weaponList.Count)];

        for (int i = 0; i < weaponEntries.Length; i++)
        {
            if (string.Equals(finalId, weaponEntries[i].id))
            {
                return weaponEntries[i].descriptor;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Falls back to weapon entry 0 for an unknown id; unlike CreateClothingPrefab, it logs
    /// nothing.
    /// </summary>
    public GameObject CreateWeaponPrefab(string id)
    {
        for (int i = 0; i < weaponEntries.Length; i++)
        {
            if (string.Equals(weaponEntries[i].id, id))
            {
                if (Application.isPlaying)
                {
                    return ObjectPoolManager.CreatePooled(weaponEntries[i].gameObject, Vector3.down * 10.0f, Quaternion.identity);
                }
                else
                {
                    return Instantiate(weaponEntries[i].gameObject, Vector3.down * 10.0f, Quaternion.identity);
                }
            }
        }

        if (Application.isPlaying)
        {
            return ObjectPoolManager.CreatePooled(weaponEntries[0].gameObject, Vector3.down * 10.0f, Quaternion.identity);
        }
        else
        {
            return Instantiate(weaponEntries[0].gameObject, Vector3.down * 10.0f, Quaternion.identity);
        }
    }

    public string RandomBonusGunId()
    {
        return "unarmed";
    }

	/// <summary>
	/// Makes a single draw; if that head is blacklisted it returns an empty string instead of
	/// drawing again.
	/// </summary>
	public string RandomHeadPrefabId()
    {
        string id = headEntries[Random.Range(0, headEntries.Length)].id;
        if (IsBlackListed(id))
        {
            return string.Empty;
        }

        return id;
    }

    /// <summary>
    /// With strict, only the exact rarity's list is used. Otherwise every list from 0 up to
    /// (int)rarity is pooled; for example, (int)rarity == 2 pools lists 0, 1 and 2. baseItemsOnly
    /// switches the source from armorList to baseArmorList.
    /// </summary>
    public string RandomArmorPrefabId(Rarity rarity, Clothing.Type type, bool baseItemsOnly, bool strict = false)
    {
        List<string> allIds = new List<string>();

        if (strict)
        {
            if (baseItemsOnly)
            {
                allIds.AddRange(organizedEntries.baseArmorList[(int)type].rarityList[(int)rarity].ids);
            }
            else
            {
                allIds.AddRange(organizedEntries.armorList[(int)type].rarityList[(int)rarity].ids);
            }
        }
        else
        {
            for (int i = 0; i <= (int)rarity; i++)
            {
                if (baseItemsOnly)
                {
                    allIds.AddRange(organizedEntries.baseArmorList[(int)type].rarityList[i].ids);
                }
                else
                {
                    allIds.AddRange(organizedEntries.armorList[(int)type].rarityList[i].ids);
                }
            }
        }

        // An empty pool, or a draw that lands on a blacklisted id, returns an empty string with no
        // retry.
        if (allIds.Count > 0)
        {
            string id = allIds[Random.Range(0, allIds.Count)];
            if (!IsBlackListed(id))
            {
                return id;
            }
        }

        return string.Empty;
    }

    public GameObject CreateRagdoll()
    {
        return Instantiate(ragdollPrefab);
    }

    /// <summary>
    /// Only head entries whose prefab has a BodyPart component are candidates, so any id picked
    /// here comes back with true. Collected heads weigh 1 and uncollected ones 100: with one of
    /// each, the total is 101 and the uncollected head wins 100 times in 101.
    /// </summary>
    public bool RandomHeadOrClothingId(out string id)
    {
        List<HeadOrClothingChoice> choiceList = new List<HeadOrClothingChoice>();

        foreach (PrefabEntry e in headEntries)
        {
            if (e.gameObject.GetComponent<BodyPart>() != null)
            {
                HeadOrClothingChoice h = new HeadOrClothingChoice();
                h.isHead = true;
                h.id = e.id;

                // An item counts as collected when PlayerPrefs holds the int 1 under its id.
                if (PlayerPrefs.HasKey(h.id) && PlayerPrefs.GetInt(h.id) == 1)
                {
                    // the player has already collected it
                    h.weight = 1.0f;
                }
                else
                {
                    // the player hasn't collected it yet
                    h.weight = 100.0f;
                }

                choiceList.Add(h);
            }
        }

        float total = 0.0f;
        foreach (HeadOrClothingChoice h in choiceList)
        {
            total += h.weight;
        }

        // The float Random.Range includes both ends, and the walk below returns the first choice
        // whose running total reaches rand. With no candidates the total is 0 and the method falls
        // through to an empty id.
        float rand = Random.Range(0.0f, total);
        total = 0.0f;

        foreach (HeadOrClothingChoice h in choiceList)
        {
            total += h.weight;
            if (rand <= total)
            {
                id = h.id;
                return h.isHead;
            }
        }
        
        id = string.Empty;
        return false;
    }

    public bool IsPrizeAvailable()
    {
        return false;
    }

    /// <summary>
    /// The first clothing entry with a matching id decides the result: true only if its prefab has
    /// a Clothing component with unlockType IN_GAME.
    /// </summary>
    bool IsAvailableInLootBox(string id)
    {
        for (int i = 0; i < clothingEntries.Length; i++)
        {
            if (string.Equals(clothingEntries[i].id, id))
            {
                Clothing c = clothingEntries[i].gameObject.GetComponent<Clothing>();
                if (c != null && c.unlockType == Clothing.UnlockType.IN_GAME)
                {
                    return true;
                }

                return false;
            }
        }

        return false;
    }

    public Rarity CorrectedRarity(Rarity targetRarity)
    {
        return targetRarity;
    }


    [System.Serializable]
    public class ClothingRarityTable
    {
        [System.Serializable]
        public class Entry
        {
            public Clothing.Type type;

            public float minArmorStat;
            public float maxArmorStat;

            public float minSpeedStat;
            public float maxSpeedStat;

            public float minVisibilityStat;
            public float maxVisibilityStat;

            public float minCapacityStat;
            public float maxCapacityStat;

            public float minHealthStat;
            public float maxHealthStat;

            public float minGrenadeStat;
            public float maxGrenadeStat;
        }

        public Entry[] entries;

        /// <summary>
        /// Both cutoffs are fractions of an entry's min-to-max stat range.
        /// </summary>
        const float rareCutoff = 0.7f;
        const float uncommonCutoff = 0.4f;

        public Rarity GetRarity(Clothing.ClothingComboDescriptor forDescriptor)
        {
            foreach (Entry e in entries)
            {
                if (e.type == forDescriptor.type)
                {
                    // InverseLerp clamps to 0..1. For example, with min 10 and max 30, an armor
                    // stat of 25 gives 0.75.
                    float armorPercent = Mathf.InverseLerp(e.minArmorStat, e.maxArmorStat, forDescriptor.armorStat);
                    float speedPercent = Mathf.InverseLerp(e.minSpeedStat, e.maxSpeedStat, forDescriptor.speedStat);

                    switch (e.type)
                    {
                        case Clothing.Type.BODY_ARMOR:
                        case Clothing.Type.LEG_ARMOR:
                            {
                                // && binds tighter than ||, so the result is RARE when one stat is
                                // above 0.7 and the other above 0.4. Armor 0.75 with speed 0.5 is
                                // RARE, 0.5 with 0.5 is UNCOMMON, and 0.75 with 0.3 is COMMON.
                                if (armorPercent > rareCutoff && speedPercent > uncommonCutoff
                                    || armorPercent > uncommonCutoff && speedPercent > rareCutoff)
                                {
                                    return Rarity.RARE;
                                }
                                else if (armorPercent > uncommonCutoff && speedPercent > uncommonCutoff)
                                {
                                    return Rarity.UNCOMMON;
                                }
                                else
                                {
                                    return Rarity.COMMON;
                                }
                            }
                        // Other types leave the switch and the loop keeps searching; when no body
                        // or leg armor entry decides, the descriptor's own rarity is returned.
                        default:
                            break;
                    }
                }
            }

            return forDescriptor.rarity;
        }
    }

    
    /// <summary>
    /// Returns an empty string with probability absentProb; an absentProb of 0 never does.
    /// Otherwise ids that are not blacklisted are weighted 100 for common, 25 for uncommon and 8
    /// for rare. With one id of each, the total is 133 and the common id wins 100 times in 133.
    /// </summary>
    string RandomStarterClothingId(string[] commonIds, string[] uncommonIds, string[] rareIds, float absentProb)
    {
        if (Random.Range(0.0f, 1.0f) < absentProb)
        {
            return string.Empty;
        }

        List<HeadOrClothingChoice> choiceList = new List<HeadOrClothingChoice>();

        foreach (string s in commonIds)
        {
            if (!IsBlackListed(s))
            {
                HeadOrClothingChoice h = new HeadOrClothingChoice();
                h.id = s;
                h.weight = 100.0f;
                choiceList.Add(h);
            }
        }

        foreach (string s in uncommonIds)
        {
            if (!IsBlackListed(s))
            {
                HeadOrClothingChoice h = new HeadOrClothingChoice();
                h.id = s;
                h.weight = 25.0f;
                choiceList.Add(h);
            }
        }

        foreach (string s in rareIds)
        {
            if (!IsBlackListed(s))
            {
                HeadOrClothingChoice h = new HeadOrClothingChoice();
                h.id = s;
                h.weight = 8.0f;
                choiceList.Add(h);
            }
        }

        float total = 0.0f;
        foreach (HeadOrClothingChoice h in choiceList)
        {
            total += h.weight;
        }

        float rand = Random.Range(0.0f, total);
        total = 0.0f;

        foreach (HeadOrClothingChoice h in choiceList)
        {
            total += h.weight;
            if (rand <= total)
            {
                return h.id;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// One weighted candidate for the cumulative-weight draws above.
    /// </summary>
    public class HeadOrClothingChoice
    {
        public bool isHead;
        public string id;
        public float weight;
    }

    public AmmoPickupUI CreatePickupUI(AmmoPickupUI.IndicatorType ofType, int amount, Vector3 position)
    {
        // Spawns the UI from the pool at the given position and turns it about the Y axis by 135
        // degrees minus the camera's signed heading, taken from its forward vector flattened onto
        // the ground. GameCamera.Instance() must be available.
        AmmoPickupUI ui = ObjectPoolManager.CreatePooled(pickupUI.gameObject, position, Quaternion.Euler(Vector3.up * (135.0f - Util.AngleSigned(new Vector3(GameCamera.Instance().transform.forward.x, 0.0f, GameCamera.Instance().transform.forward.z), Vector3.forward, Vector3.up)))).GetComponent<AmmoPickupUI>();
        ui.Indicate(ofType, amount);

        return ui;
    }

    /// <summary>
    /// Reads the current server settings on every call, and matching is exact and case-sensitive.
    /// </summary>
    public bool IsBlackListed(string id)
    {
        foreach (string badId in ServerSideSettings.CurrentSettings().itemBlacklist)
        {
            if (badId.Equals(id))
            {
                return true;
            }
        }
        return false;
    }
}
