/*
 * Defines a clothing item prefab. The item knows its part meshes for each limb and head slot, how
 * to attach them to a character rig, and how to return them to the pool. Awake snapshots each
 * part's local scale, position and rotation. Rig and its helpers move the parts that match the
 * gender onto the given bone transforms. Recycle pulls the parts back, restores the snapshots and
 * the layer, then hands the object to ObjectPoolManager, so Awake must have run before Recycle.
 * Static helpers store unlock state in PlayerPrefs as 1 under the item id, map stat values to
 * gameplay values, and build a combined world model from a combo descriptor.
 */
using UnityEngine;

public class Clothing : MonoBehaviour
{
    public enum UnlockType
    {
        LOOTBOX, FACEBOOK_LIKE, TWITTER_FOLLOW, YOUTUBE_SUBSCRIBE, SHARE_SOCIAL, RATE_US, NONE, IN_GAME
    }

    /// <summary>
    /// An id counts as unlocked only when its PlayerPrefs integer is exactly 1. A missing key reads
    /// as the default 0, so an id that was never stored is locked.
    /// </summary>
    public static bool IsIdUnlocked(string id)
    {
        if (PlayerPrefs.GetInt(id, 0) == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Writes 1, the only value IsIdUnlocked treats as unlocked.
    /// </summary>
    public static void UnlockId(string id)
    {
        PlayerPrefs.SetInt(id, 1);
    }

    /// <summary>
    /// Deleting the key, rather than writing 0, makes the id read as the default 0 again. An id
    /// with no key is left as it is.
    /// </summary>
    public static void LockId(string id)
    {
        if (PlayerPrefs.HasKey(id))
        {
            PlayerPrefs.DeleteKey(id);
        }
    }

    [SerializeField] public Sprite   thumbnailImg;
    [SerializeField] public UnlockType   unlockType;
    [SerializeField] public bool isBaseItem;
    [SerializeField] public GameObject worldModel;
    [SerializeField] public bool  doNotUse;
    [SerializeField] public Rarity rarity;
    [SerializeField] public bool isStarterItem;

    /// <summary>
    /// Key for the PlayerPrefs unlock state. Generate copies it into descriptor parts, and
    /// CreateWorldModelFromDescriptor passes those ids to PrefabFactory to create the prefab again.
    /// </summary>
    [SerializeField] protected string       id;
    [SerializeField] public Clothing.Type       type;
    [SerializeField] public string          sortString;

    /// <summary>
    /// Part meshes for each attachment point. One array may hold both male and female variants,
    /// which rigging tells apart by ClothingPart.male. The snapshot arrays filled in Awake use the
    /// same indices as these arrays, so these must not be resized after Awake.
    /// </summary>
    [SerializeField] private ClothingPart[] bodyParts;
    [SerializeField] private ClothingPart[] rightArmParts;
    [SerializeField] private ClothingPart[] leftArmParts;
    [SerializeField] private ClothingPart[] rightLegParts;
    [SerializeField] private ClothingPart[] leftLegParts;
    [SerializeField] private ClothingPart[] headParts_A;
    [SerializeField] private ClothingPart[] headParts_B;

    /// <summary>
    /// Inspector stats in [-10, 10]. Generate copies them into the descriptors, and ActualArmor and
    /// ActualSpeed turn them into gameplay values.
    /// </summary>
    [Range(-10f, 10f)]
    [SerializeField] private float baseArmorStat;
    [Range(-10f, 10f)]
    [SerializeField] private float baseSpeedStat;

    /// <summary>
    /// Local transform snapshots taken in Awake, one entry per part at the same index. Recycle
    /// restores them after rigging has moved the parts.
    /// </summary>
    private Vector3[]       bodyPartsScale;
    private Vector3[]       rightArmPartsScale;
    private Vector3[]       leftArmPartsScale;
    private Vector3[]       rightLegPartsScale;
    private Vector3[]       leftLegPartsScale;
    private Vector3[]       headPartsScale_A; 
    private Vector3[]       headPartsScale_B;

    private Vector3[]       bodyPartsPosition;
    private Vector3[]       rightArmPartsPosition;
    private Vector3[]       leftArmPartsPosition;
    private Vector3[]       rightLegPartsPosition;
    private Vector3[]       leftLegPartsPosition;
    private Vector3[]       headPartsPosition_A;
    private Vector3[]       headPartsPosition_B;

    private Quaternion[]    bodyPartsRotation;
    private Quaternion[]    rightArmPartsRotation;
    private Quaternion[]    leftArmPartsRotation;
    private Quaternion[]    rightLegPartsRotation;
    private Quaternion[]    leftLegPartsRotation;
    private Quaternion[]    headPartsRotation_A;
    private Quaternion[]    headPartsRotation_B;

    private float           armor;
    private float           speed;
    private float           visibility;
    private float           capacity;

    /// <summary>
    /// Built by Generate, which replaces any instance held before.
    /// </summary>
    [HideInInspector]
    public ClothingComboDescriptor comboDescriptor;

    public bool IsUnlocked()
    {
        return IsIdUnlocked(id);
    }

    /// <summary>
    /// Same effect as UnlockId called with this item's own id.
    /// </summary>
    public void Unlock()
    {
        PlayerPrefs.SetInt(id, 1);
    }

    /// <summary>
    /// Maps level 0..5 linearly onto 0..3, clamped by InverseLerp. Level 2 gives 0.4 * 3 = 1.2,
    /// level 5 or higher gives 3, and negative levels give 0.
    /// </summary>
    public static float ArmorBonus(int level)
    {
        return Mathf.Lerp(0f, 3f, Mathf.InverseLerp(0f, 5f, level));
    }

    /// <summary>
    /// Same curve as ArmorBonus: level 5 or above gives 3.
    /// </summary>
    public static float SpeedBonus(int level)
    {
        return Mathf.Lerp(0f, 3f, Mathf.InverseLerp(0f, 5f, level));
    }

    /// <summary>
    /// Same curve as ArmorBonus: level 2 gives 1.2.
    /// </summary>
    public static float CapacityBonus(int level)
    {
        return Mathf.Lerp(0f, 3f, Mathf.InverseLerp(0f, 5f, level));
    }

    /// <summary>
    /// Layer captured in Awake and applied again to the whole hierarchy in Recycle.
    /// </summary>
    private int     defaultLayer;   
    
    // Total armor is 0.6
    private const float     minArmor = 0f;
    private const float     maxArmor = 0.6f;
    // Total speed is 1
    private const float     minSpeed = 0.75f;
    private const float     maxSpeed = 1.25f;
    // Total vis is 1
    private const float     minVisibility = 0.75f;
    private const float     maxVisibility = 1.25f;

    /// <summary>
    /// Local Y shift that RigHeadParts applies when verticalOffset is set. It is negative, so it
    /// moves head parts down in the head transform's local space.
    /// </summary>
    private const float     headVerticalOffset = -0.04f;

    /// <summary>
    /// Unclamped, so values outside [-10, 10] extrapolate. -10 gives 0, 0 gives 0.3, 10 gives 0.6,
    /// and 20 would give 0.9.
    /// </summary>
    public static float ActualArmor(float armorStat)
    {
        return Mathf.LerpUnclamped(minArmor, maxArmor, (armorStat + 10f) / 20f);
    }

    /// <summary>
    /// Clamped through InverseLerp. -10 gives 0.75, 0 gives 1.0 and 10 gives 1.25, and anything
    /// beyond 10 stays at 1.25.
    /// </summary>
    public static float ActualSpeed(float speedStat)
    {
        return Mathf.Lerp(minSpeed, maxSpeed, Mathf.InverseLerp(-10f, 10f, speedStat));
    }

    public static float ActualVisibility(float visibilityStat)
    {
        return Mathf.Lerp(minVisibility, maxVisibility, Mathf.InverseLerp(-10f, 10f, 0f));
    }

    /// <summary>
    /// Picks one of four armor types, each with weight 1, through Util.WeightedChoice.
    /// </summary>
    public static Type RandomArmorType(bool baseItemsOnly)
    {
        if (baseItemsOnly)
        {
            return Util.WeightedChoice<Type>(new float[] { 1f, 1f, 1f, 1f }, new Type[] { Type.SHOES, Type.LEG_ARMOR, Type.HEAD_ARMOR, Type.BODY_ARMOR });
        }
        return Util.WeightedChoice<Type>(new float[] { 1f, 1f, 1f, 1f }, new Type[] { Type.SHOES, Type.LEG_ARMOR, Type.HEAD_ARMOR, Type.BODY_ARMOR });
    }

    /// <summary>
    /// Runs once per instance, before any Rig call. It captures the prefab layout and the starting
    /// layer while the parts still sit under the prefab, which is what Recycle restores.
    /// </summary>
    private void Awake()
    {
        defaultLayer = gameObject.layer;

        bodyPartsScale = new Vector3[bodyParts.Length];
        rightArmPartsScale = new Vector3[rightArmParts.Length];
        leftArmPartsScale = new Vector3[leftArmParts.Length];
        rightLegPartsScale = new Vector3[rightLegParts.Length];
        leftLegPartsScale = new Vector3[leftLegParts.Length];
        headPartsScale_A = new Vector3[headParts_A.Length];
        headPartsScale_B = new Vector3[headParts_B.Length];

        for(int i = 0; i < bodyParts.Length; i++)
        {
            bodyPartsScale[i] = bodyParts[i].transform.localScale;
        }

        for(int i = 0; i < rightArmParts.Length; i++)
        {
            rightArmPartsScale[i] = rightArmParts[i].transform.localScale;
        }

        for(int i = 0; i < leftArmParts.Length; i++)
        {
            leftArmPartsScale[i] = leftArmParts[i].transform.localScale;
        }

        for(int i = 0; i < rightLegParts.Length; i++)
        {
            rightLegPartsScale[i] = rightLegParts[i].transform.localScale;
        }

        for(int i = 0; i < leftLegParts.Length; i++)
        {
            leftLegPartsScale[i] = leftLegParts[i].transform.localScale;
        }

        for(int i = 0; i < headParts_A.Length; i++)
        {
            headPartsScale_A[i] = headParts_A[i].transform.localScale;
        }

        for(int i = 0; i < headParts_B.Length; i++)
        {
            headPartsScale_B[i] = headParts_B[i].transform.localScale;
        }

        bodyPartsPosition = new Vector3[bodyParts.Length];
        rightArmPartsPosition = new Vector3[rightArmParts.Length];
        leftArmPartsPosition = new Vector3[leftArmParts.Length];
        rightLegPartsPosition = new Vector3[rightLegParts.Length];
        leftLegPartsPosition = new Vector3[leftLegParts.Length];
        headPartsPosition_A = new Vector3[headParts_A.Length];
        headPartsPosition_B = new Vector3[headParts_B.Length];

        for(int i = 0; i < bodyParts.Length; i++)
        {
            bodyPartsPosition[i] = bodyParts[i].transform.localPosition;
        }

        for(int i = 0; i < rightArmParts.Length; i++)
        {
            rightArmPartsPosition[i] = rightArmParts[i].transform.localPosition;
        }

        for(int i = 0; i < leftArmParts.Length; i++)
        {
            leftArmPartsPosition[i] = leftArmParts[i].transform.localPosition;
        }

        for(int i = 0; i < rightLegParts.Length; i++)
        {
            rightLegPartsPosition[i] = rightLegParts[i].transform.localPosition;
        }

        for(int i = 0; i < leftLegParts.Length; i++)
        {
            leftLegPartsPosition[i] = leftLegParts[i].transform.localPosition;
        }

        for(int i = 0; i < headParts_A.Length; i++)
        {
            headPartsPosition_A[i] = headParts_A[i].transform.localPosition;
        }

        for(int i = 0; i < headParts_B.Length; i++)
        {
            headPartsPosition_B[i] = headParts_B[i].transform.localPosition;
        }

        bodyPartsRotation = new Quaternion[bodyParts.Length];
        rightArmPartsRotation = new Quaternion[rightArmParts.Length];
        leftArmPartsRotation = new Quaternion[leftArmParts.Length];
        rightLegPartsRotation = new Quaternion[rightLegParts.Length];
        leftLegPartsRotation = new Quaternion[leftLegParts.Length];
        headPartsRotation_A = new Quaternion[headParts_A.Length];
        headPartsRotation_B = new Quaternion[headParts_B.Length];

        for(int i = 0; i < bodyParts.Length; i++)
        {
            bodyPartsRotation[i] = bodyParts[i].transform.localRotation;
        }

        for(int i = 0; i < rightArmParts.Length; i++)
        {
            rightArmPartsRotation[i] = rightArmParts[i].transform.localRotation;
        }

        for(int i = 0; i < leftArmParts.Length; i++)
        {
            leftArmPartsRotation[i] = leftArmParts[i].transform.localRotation;
        }

        for(int i = 0; i < rightLegParts.Length; i++)
        {
            rightLegPartsRotation[i] = rightLegParts[i].transform.localRotation;
        }

        for(int i = 0; i < leftLegParts.Length; i++)
        {
            leftLegPartsRotation[i] = leftLegParts[i].transform.localRotation;
        }

        for(int i = 0; i < headParts_A.Length; i++)
        {
            headPartsRotation_A[i] = headParts_A[i].transform.localRotation;
        }

        for(int i = 0; i < headParts_B.Length; i++)
        {
            headPartsRotation_B[i] = headParts_B[i].transform.localRotation;
        }
    }

    public string   Id()
    {
        return id;
    }

    public static Clothing CreateFromDescriptor(ClothingDescriptor descriptor)
    {
        return null;
    }

    /// <summary>
    /// Builds a display object from a combo descriptor. The first part's prefab supplies the root
    /// transform, and the world model of each part, when one is configured, is instantiated as a
    /// child. Each prefab instance made only to read its fields is recycled straight after use.
    /// </summary>
    public static GameObject CreateWorldModelFromDescriptor(ClothingComboDescriptor descriptor)
    {
        // Make sure there are some clothing parts in the descriptor. Return null otherwise.
        if (descriptor == null || descriptor.clothingParts == null || descriptor.clothingParts.Length == 0)
        {
            return null;
        }
        
        // Get a copy of the base model for this clothing type (e.g. shirt).
        Clothing root = PrefabFactory.Instance.CreateClothingPrefab(descriptor.clothingParts[0].id).GetComponent<Clothing>();
        
        // Replicate the transforms of the prefab...
        GameObject worldModel = new GameObject(string.Format("WorldModel_{0}", descriptor.type.ToString()));
        
        // The pose is copied from the prefab instance before that instance is recycled below,
        // because the instance is not touched after that.
        worldModel.transform.position = root.transform.position;
        worldModel.transform.rotation = root.transform.rotation;
        worldModel.transform.localScale = root.transform.localScale;
        
        // Don't assume the prefab will have a world model. It may not have one configured in the editor.
        if (root.worldModel != null)
        {
            // Each world model sits exactly at the root's origin with unit scale, so any offset
            // must come from inside the world model prefab itself.
            GameObject partModel = Object.Instantiate(root.worldModel);
            partModel.transform.SetParent(worldModel.transform); // Parent the object.
            partModel.transform.localScale = Vector3.one;
            partModel.transform.localRotation = Quaternion.identity;
            partModel.transform.localPosition = Vector3.zero;
        }
        
        // Only the pooled prefab instance goes back to the pool. The world model copy made from it
        // is a separate object and stays under the new root.
        root.Recycle();
        
        // Starts at 1 because part 0 was handled above as the root. A descriptor with a single
        // part skips this loop.
        for (int i = 1; i < descriptor.clothingParts.Length; i++)
        {
            Clothing part = PrefabFactory.Instance.CreateClothingPrefab(descriptor.clothingParts[i].id).GetComponent<Clothing>();
            if (part.worldModel != null)
            {
                GameObject partModel = Object.Instantiate(part.worldModel);
                partModel.transform.SetParent(worldModel.transform); // Parent the object.
                partModel.transform.localScale = Vector3.one;
                partModel.transform.localRotation = Quaternion.identity;
                partModel.transform.localPosition = Vector3.zero;
            }
            part.Recycle();
        }
        return worldModel;
    }

    /// <summary>
    /// COUNT has the value 12, the number of entries before it.
    /// </summary>
    public enum Type
    {
        SHIRT,
        PANTS,
        GLOVES,
        SHOES,
        LEG_ARMOR,
        BODY_ARMOR,
        BELT,
        MASK,
        HAT,
        BACKPACK,
        JACKET,
        HEAD_ARMOR,
        COUNT
    }

    /// <summary>
    /// One item's id, its own unmapped type and its raw stats, which Generate takes from the
    /// inspector range [-10, 10].
    /// </summary>
    [System.Serializable]
    public class ClothingDescriptor
    {
        public string   id;
        public Type     type;
        public float    armorStat;
        public float    speedStat;
    }

    /// <summary>
    /// Describes one slot. type is the slot type mapped by Generate, clothingParts lists the items
    /// it was built from, and the underscore fields hold ActualArmor and ActualSpeed of the raw
    /// stats.
    /// </summary>
    [System.Serializable]
    public class ClothingComboDescriptor
    {
        public Rarity               rarity;
        public Type                 type;
        public ClothingDescriptor[] clothingParts;
        public float                armorStat;
        public float                speedStat;

        public float                _actualArmor;
        public float                _actualSpeed;

        /// <summary>
        /// Generate does not set this, so there it keeps its default of 0.
        /// </summary>
        public int                  worldCounterpartId;
    }

    /// <summary>
    /// Folds item types into slot types: BELT goes to LEG_ARMOR, GLOVES and JACKET go to
    /// BODY_ARMOR, and every other type keeps its own. The descriptor holds one part with this
    /// item's id and original type, so a JACKET yields a BODY_ARMOR combo whose single part still
    /// says JACKET. With both base stats at 0 it stores _actualArmor 0.3 and _actualSpeed 1.0.
    /// </summary>
    public void Generate()
    {
        Type newType = type;
        switch(type)
        {
        case Type.LEG_ARMOR:
        case Type.BELT:
            newType = Type.LEG_ARMOR;
            break;
        case Type.GLOVES:
        case Type.BODY_ARMOR:
        case Type.JACKET:
            newType = Type.BODY_ARMOR;
            break;
        default:
            break;
        }

        comboDescriptor = new ClothingComboDescriptor();
        comboDescriptor.rarity = rarity;
        comboDescriptor.type = newType;
        comboDescriptor.armorStat = baseArmorStat;
        comboDescriptor.speedStat = baseSpeedStat;

        System.Collections.Generic.List<ClothingDescriptor> parts = new System.Collections.Generic.List<ClothingDescriptor>();

        ClothingDescriptor current = new ClothingDescriptor();
        current.id = id;
        current.type = type;
        current.armorStat = baseArmorStat;
        current.speedStat = baseSpeedStat;
        parts.Add(current);

        comboDescriptor.clothingParts = parts.ToArray();
        comboDescriptor._actualArmor = ActualArmor(comboDescriptor.armorStat);
        comboDescriptor._actualSpeed = ActualSpeed(comboDescriptor.speedStat);
    }

    /// <summary>
    /// Attaches this item to a character. It turns off shadows on its active child meshes and can
    /// recycle same-type items already under bodyParent. It then rigs each limb set and both head
    /// sets, and finally parents the item root to bodyParent. A null parent skips only its own set
    /// and leaves those parts where they are.
    /// </summary>
    public void Rig(Transform headParent, Transform headParent_A, Transform headParent_B, Transform bodyParent, Transform rightArmParent, Transform leftArmParent, Transform rightLegParent, Transform leftLegParent, bool male, bool purgeExistingItems, bool verticalOffset = false)
    {
        // GetComponentsInChildren without includeInactive finds renderers only on active objects,
        // so parts deactivated earlier keep their shadow setting.
        MeshRenderer[] childRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach(var childRenderer in childRenderers)
        {
            childRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
        
        if(purgeExistingItems)
        {
            // Find existing clothing items of this type in this player object and destroy them
            foreach(var clothing in bodyParent.GetComponentsInChildren<Clothing>())
            {
                // Matches by exact type, so purging for a BELT does not remove LEG_ARMOR items.
                if(clothing.type == type)
                {
                    clothing.Recycle();
                }
            }
        }

        RigParts(bodyParent, bodyParts, male);
        RigParts(rightArmParent, rightArmParts, male);
        RigParts(leftArmParent, leftArmParts, male);
        RigParts(rightLegParent, rightLegParts, male);
        RigParts(leftLegParent, leftLegParts, male);
        // Both head sets are first zeroed against the same headParent, then each moves to its own
        // slot transform.
        RigHeadParts(headParent, headParent_A, headParts_A, male, verticalOffset);
        RigHeadParts(headParent, headParent_B, headParts_B, male, verticalOffset);

        // Parented last, after the parts have already left this hierarchy for the bones.
        gameObject.transform.SetParent(bodyParent);
    }

    /// <summary>
    /// For placing head parts on a single source. This DOES NOT SUPPORT full rigging 
    /// for scaling and rotation, because they're already scaled for FPS view correctly.
    /// </summary>
    /// <param name="headTransform"></param>
    /// <param name="specificTransform"></param>
    /// <param name="parts"></param>
    /// <param name="male"></param>
    private void RigHeadParts(Transform headTransform, Transform specificTransform, ClothingPart[] parts, bool male, bool verticalOffset)
    {
        // Both transforms are required. Without either one, the parts keep their current parent
        // and active state.
        if(headTransform == null || specificTransform == null)
        {
            return; 
        }

        foreach(var part in parts)
        {
            
            if(part.male == male)
            {
                part.gameObject.SetActive(true);
                // The pose is set relative to headTransform first. SetParent with
                // worldPositionStays true then keeps that world pose while moving the part under
                // specificTransform, whose local values become whatever reproduces it.
                part.transform.SetParent(headTransform);
                part.transform.localScale = Vector3.one;
                part.transform.localRotation = Quaternion.identity;
                part.transform.localPosition = Vector3.zero;
                if(verticalOffset)
                {
                    // With headVerticalOffset at -0.04, the part ends 0.04 units below the head
                    // origin along the head's local up, in headTransform's local units.
                    part.transform.localPosition += Vector3.up * headVerticalOffset;
                }
                part.transform.SetParent(specificTransform, true);
            }
            else
            {
                // Parts for the other gender are hidden, not removed, and Recycle reactivates
                // them.
                part.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Snaps each part of the matching gender onto the bone with an identity local pose and hides
    /// the rest. A null parent leaves the whole set untouched.
    /// </summary>
    private void RigParts(Transform parentTransform, ClothingPart[] parts, bool male)
    {
        if(parentTransform == null)
        {
            return;
        }

        foreach(var part in parts)
        {
            if(part.male == male)
            {
                part.gameObject.SetActive(true);
                part.transform.SetParent(parentTransform);
                part.transform.localScale = Vector3.one;
                part.transform.localRotation = Quaternion.identity;
                part.transform.localPosition = Vector3.zero;
            }
            else
            {
                part.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Undoes Rig and returns the item to the pool. Parts are reactivated and pulled back under
    /// this object first, because the snapshots are local values relative to this object. Restoring
    /// them while the parts still hang from the bones would place them relative to the bones
    /// instead. Relies on the Awake snapshots, which share their indices with the part arrays.
    /// </summary>
    public void Recycle()
    {
        // First, unparent/detatch then from the transforms above. Then, re-parent them to this.
        // This will allow them to be properly deactivated and recycled.
        foreach(var part in bodyParts)
        {
            part.gameObject.SetActive(true);
            part.transform.SetParent(transform);
        }
        foreach(var part in rightArmParts)
        {
            part.gameObject.SetActive(true);
            part.transform.SetParent(transform);
        }
        foreach(var part in leftArmParts)
        {
            part.gameObject.SetActive(true);
            part.transform.SetParent(transform);
        }
        foreach(var part in rightLegParts)
        {
            part.gameObject.SetActive(true);
            part.transform.SetParent(transform);
        }
        foreach(var part in leftLegParts)
        {
            part.gameObject.SetActive(true);
            part.transform.SetParent(transform);
        }
        foreach(var part in headParts_A)
        {
            part.gameObject.SetActive(true);
            part.transform.SetParent(transform);
        }
        foreach(var part in headParts_B)
        {
            part.gameObject.SetActive(true);
            part.transform.SetParent(transform);
        }

        // Reset all the transform changes made by rigging.
        for(int i = 0; i < bodyParts.Length; i++)
        {
            bodyParts[i].transform.localScale = bodyPartsScale[i];
        }

        for(int i = 0; i < rightArmParts.Length; i++)
        {
            rightArmParts[i].transform.localScale = rightArmPartsScale[i];
        }

        for(int i = 0; i < leftArmParts.Length; i++)
        {
            leftArmParts[i].transform.localScale = leftArmPartsScale[i];
        }

        for(int i = 0; i < rightLegParts.Length; i++)
        {
            rightLegParts[i].transform.localScale = rightLegPartsScale[i];
        }

        for(int i = 0; i < leftLegParts.Length; i++)
        {
            leftLegParts[i].transform.localScale = leftLegPartsScale[i];
        }

        for(int i = 0; i < headParts_A.Length; i++)
        {
            headParts_A[i].transform.localScale = headPartsScale_A[i];
        }

        for(int i = 0; i < headParts_B.Length; i++)
        {
            headParts_B[i].transform.localScale = headPartsScale_B[i];
        }

        for(int i = 0; i < bodyParts.Length; i++)
        {
            bodyParts[i].transform.localPosition = bodyPartsPosition[i];
        }

        for(int i = 0; i < rightArmParts.Length; i++)
        {
            rightArmParts[i].transform.localPosition = rightArmPartsPosition[i];
        }

        for(int i = 0; i < leftArmParts.Length; i++)
        {
            leftArmParts[i].transform.localPosition = leftArmPartsPosition[i];
        }

        for(int i = 0; i < rightLegParts.Length; i++)
        {
            rightLegParts[i].transform.localPosition = rightLegPartsPosition[i];
        }

        for(int i = 0; i < leftLegParts.Length; i++)
        {
            leftLegParts[i].transform.localPosition = leftLegPartsPosition[i];
        }

        for(int i = 0; i < headParts_A.Length; i++)
        {
            headParts_A[i].transform.localPosition = headPartsPosition_A[i];
        }

        for(int i = 0; i < headParts_B.Length; i++)
        {
            headParts_B[i].transform.localPosition = headPartsPosition_B[i];
        }

        for(int i = 0; i < bodyParts.Length; i++)
        {
            bodyParts[i].transform.localRotation = bodyPartsRotation[i];
        }

        for(int i = 0; i < rightArmParts.Length; i++)
        {
            rightArmParts[i].transform.localRotation = rightArmPartsRotation[i];
        }

        for(int i = 0; i < leftArmParts.Length; i++)
        {
            leftArmParts[i].transform.localRotation = leftArmPartsRotation[i];
        }

        for(int i = 0; i < rightLegParts.Length; i++)
        {
            rightLegParts[i].transform.localRotation = rightLegPartsRotation[i];
        }

        for(int i = 0; i < leftLegParts.Length; i++)
        {
            leftLegParts[i].transform.localRotation = leftLegPartsRotation[i];
        }

        for(int i = 0; i < headParts_A.Length; i++)
        {
            headParts_A[i].transform.localRotation = headPartsRotation_A[i];
        }

        for(int i = 0; i < headParts_B.Length; i++)
        {
            headParts_B[i].transform.localRotation = headPartsRotation_B[i];
        }

        // Reset the layer.
        Util.SetLayerRecursively(gameObject, defaultLayer);

        // Handed to the pool last, after parent, pose and layer are back to their Awake state, so
        // a reused instance starts from the prefab layout.
        ObjectPoolManager.DestroyPooled(gameObject);
    }

    /// <summary>
    /// Rotation for showing this item in a slot. HEAD_ARMOR is tilted 8° about X and turned -45°
    /// about Y, while every other type is laid 90° about X.
    /// </summary>
    public Quaternion SlotRotation()
    {
        switch (type)
        {
            case Type.HEAD_ARMOR:
                return Quaternion.Euler(8f, -45f, 0f);
            default:
                return Quaternion.Euler(90f, 0f, 0f);
        }
    }
}
