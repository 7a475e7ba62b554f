/*
 * Decides before a match whether to offer a bonus weapon, and starts the game if none is offered.
 * The offer is a countdown in offerInt. When the countdown reaches zero and a rewarded video is
 * available, the prompt shows a generated gun, centred and scaled to fit between four limit
 * transforms. A reward, from a video or from one gem, saves the gun's descriptor as JSON under
 * "StartBonusDescriptor". Once that key exists, the prompt is never shown again. StartGame then
 * picks the next menu from the offline state and whether the call came from the death menu.
 */
using UnityEngine;

public class PerkPrompt : MonoBehaviour
{
    [SerializeField]
    private GameObject bonusPrompt = null;

    [SerializeField]
    private RectTransform bonusPrompt_centerTransform = null;

    [SerializeField]
    private RectTransform bonusPrompt_weaponParentTransform = null;

    [SerializeField]
    private RectTransform bonusPrompt_scalerTransform = null;

    [SerializeField]
    private RectTransform bonusPrompt_leftLimit = null, bonusPrompt_rightLimit = null, bonusPrompt_bottomLimit = null, bonusPrompt_topLimit = null;

    [SerializeField]
    private MenuMatchOverMP deathMenu = null;

    [SerializeField]
    private GameObject currencyCanvas = null;

    private bool inDM;

    Weapon.WeaponDescriptor bonusGunDescriptor;

    public static PerkPrompt perkPrompt;
    private int offerInt = 1;

    // Use this for initialization
    void Awake()
    {
        perkPrompt = this;
        // Random.Range with ints excludes the upper bound. The first match gets 1 or 2, and later
        // ones get 0 to 2.
        offerInt = (GameController.matchesRun == 0 ? Random.Range(1, 3) : Random.Range(0, 3));
    }


    public static PerkPrompt Instance()
    {
        return perkPrompt;
    }

    //**** deathmenu - set true during DM. menu = false during menu begin
    public void TryShowPerk(bool inDeathMenu = false)
    {
        inDM = inDeathMenu;
        bool offeredPerk;
        if (offerInt <= 0 && AdController.Instance().IsRewardedVideoAvailable())
        {
            offeredPerk = PresentStartBonusPrompt();
            // The counter resets to 1 to 3 even when the prompt declines because the key already
            // exists. Starting at 2, two calls start the game directly (2→1→0) and the third
            // offers.
            offerInt = Random.Range(1, 4);
        }
        else
        {
            // Without a video the counter keeps falling below zero, so the offer comes as soon as
            // a video is available.
            --offerInt;
            offeredPerk = false;
        }
        if (!offeredPerk)
        {
            StartGame();
        }
    }

    public void PressedGems()
    {
        // With no gems nothing happens and the prompt stays open.
        if (GameController.numGems >= 1)
        {
            GameController.GetGems(-1);
            SoundManager.PlaySound2D(GameSound.Menu_GemCollect);
            CurrencyUI.Instance().UpdateUI();
            RewardWithBonusGun();
        }
        return;
    }

    public bool PresentStartBonusPrompt()
    {
        //did they already get the perk
        if (PlayerPrefs.HasKey("StartBonusDescriptor"))
        {
            return false;
        }

        bonusPrompt.SetActive(true);
        currencyCanvas.SetActive(false);


        AdController.vidOffered = true;

        bonusGunDescriptor = Weapon.GenerateBonusDescriptor();
        var gun = Weapon.CreateFromDescriptor(bonusGunDescriptor);

        //recycle old guns
        foreach (var g in bonusPrompt_weaponParentTransform.GetComponentsInChildren<Weapon>())
        {
            // Weapons left from an earlier prompt are recycled so only the new gun is shown.
            g.Recycle();
        }

        foreach (var laser in gun.GetComponentsInChildren<LaserPointer>())
        {
            laser.Hide();
        }

        //1. Parent this to the main bonus prompt, so scaling it knows what to scale to
        bonusPrompt_scalerTransform.SetParent(bonusPrompt_centerTransform.parent);
        bonusPrompt_scalerTransform.localScale = Vector3.one;
        bonusPrompt_scalerTransform.localPosition = Vector3.zero;
        bonusPrompt_scalerTransform.localRotation = Quaternion.identity;

        //2. ALWAYS keep the parent of the weps in the menu local space
        bonusPrompt_weaponParentTransform.SetParent(bonusPrompt_centerTransform.parent);
        // Both transforms are detached from the scaler and reset, so a scale from an earlier
        // prompt does not distort the measurement below.
        bonusPrompt_weaponParentTransform.localPosition = Vector3.zero;

        gun.transform.SetParent(bonusPrompt_weaponParentTransform);
        gun.transform.localScale = Vector3.one;
        gun.transform.localRotation = gun.SlotRotation();
        gun.transform.localPosition = Vector3.zero;
        gun.ShowIcon();

        var gunCenterRenderers = new System.Collections.Generic.List<MeshRenderer>();
        foreach (var mr in gun.GetComponentsInChildren<MeshRenderer>())
        {
            var attachment = mr.GetComponentInParent<GunAttachment>();
            var clothing = mr.GetComponentInParent<ClothingPart>();

            if (clothing != null)
            {
                continue;
            }
            // && binds tighter than ||. A renderer counts if it has no attachment, an active
            // non-magazine attachment, or a default magazine. Renderers under clothing were
            // already skipped.
            if (attachment == null || (attachment.isActiveAndEnabled && attachment.type != GunAttachment.Type.MAGAZINE || attachment.type == GunAttachment.Type.MAGAZINE && gun.IsDefaultAttachment(attachment)))
            {
                gunCenterRenderers.Add(mr);
            }
        }
        gun.HideClothingParts();
        Bounds wepBounds = new Bounds();
        bool firstTime = true;
        foreach (var mr in gunCenterRenderers)
        {
            if (!mr.gameObject.activeSelf)
            {
                continue;
            }
            // Bounds start from the first active renderer so the default zero box at the origin is
            // not encapsulated. With no active renderer the box stays at the origin.
            if (firstTime)
            {
                wepBounds = mr.bounds;
                firstTime = false;
            }
            else
            {
                wepBounds.Encapsulate(mr.bounds);
            }
        }
        gunCenterRenderers.Clear();

        //center the weapon

        Vector3 diff = bonusPrompt_centerTransform.position - wepBounds.center;
        bonusPrompt_weaponParentTransform.position = bonusPrompt_weaponParentTransform.position + diff;

        //maintain aspect ratio!!
        float xDist = bonusPrompt_rightLimit.position.x - bonusPrompt_leftLimit.position.x;
        float yDist = bonusPrompt_topLimit.position.y - bonusPrompt_bottomLimit.position.y;

        float scale = 1f;
        if (wepBounds.size.x > xDist)
        {
            scale = xDist / wepBounds.size.x;
        }
        // The y test uses the already reduced size. With limits 4×2 and a gun 8×2, the scale is
        // 0.5 and the height 1 fits. With a gun 2×6, the x test passes and the scale becomes 2/6.
        if (wepBounds.size.y * scale > yDist)
        {
            scale *= yDist / (wepBounds.size.y * scale);
        }

        
        // worldPositionStays keeps the centred position while the weapon moves under the scaler,
        // which is then scaled.
        bonusPrompt_weaponParentTransform.SetParent(bonusPrompt_scalerTransform, true);
        bonusPrompt_scalerTransform.localScale = Vector3.one * scale;


        Util.SetLayerRecursively(gun.gameObject, LayerMask.NameToLayer("UI"));

        return true;
    }

    public void RewardWithBonusGun()
    {
        if (bonusGunDescriptor != null)
        {
            var json = JsonUtility.ToJson(bonusGunDescriptor);
            if (!string.IsNullOrEmpty(json))
            {
                // The key is written only when a descriptor exists and serialises, but the game
                // starts either way.
                PlayerPrefs.SetString("StartBonusDescriptor", json);
            }
        }
        StartGame();
    }


    public void StartGame()
    {
        // During a menu transition the call is dropped and the prompt stays visible.
        if ( MenuTransition.Instance().IsTransitioning() ) { return; }
        currencyCanvas.SetActive(true);
        bonusPrompt.SetActive(false);

        SoundManager.PlaySound2D(GameSound.Menu_gunshot);

        // From the death menu, offline play goes to difficulty selection and online play replays
        // the match. Other callers select game mode 0.
        if (NetworkManagerTorrinex.IsInOfflineMode())
        {
            if (inDM)
            {
                DifficultySelect.Instance().Show(true);
            }
            else
            {
                GameModeSelect.Instance().SelectGameMode(0);
            }
        }
        else
        {
            if (inDM)
            {
                deathMenu.PlayAgain();
            }
            else
            {
                GameModeSelect.Instance().SelectGameMode(0);

            }
        }
    }

}
