using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens a costume box (already paid for) and shows the prize: a head or clothing id picked by
/// PrefabFactory, uncollected ones first, which is unlocked for good.
/// </summary>
public class LootBoxMenuController : MonoBehaviour
{
    // Its "Open" trigger plays the opening, whose animation event calls Reveal.
    [SerializeField]
    private Animator anim;
    [SerializeField]
    private Transform prizeParent;
    [SerializeField]
    private Text prizeText;
    [SerializeField]
    private GameObject closeButton;

    private string prizeId;
    private bool prizeIsHead;
    private GameObject prizeModel;

    /// <summary>
    /// prizeType 0 is the costume box (the only one sold); with animate false the prize shows at
    /// once.
    /// </summary>
    public void Open(int prizeType, bool animate)
    {
        ClearPrize();
        prizeIsHead = PrefabFactory.Instance.RandomHeadOrClothingId(out prizeId);
        if (!string.IsNullOrEmpty(prizeId))
        {
            Clothing.UnlockId(prizeId);
            MissionsManager.Instance().ProgressMissions(MissionGoal.OPEN_LOOT, 1);
            GameController.Save();
        }
        prizeText.text = string.Empty;
        closeButton.SetActive(false);
        if (animate)
        {
            anim.SetTrigger("Open");
        }
        else
        {
            Reveal();
        }
    }

    public void Reveal()
    {
        if (prizeIsHead)
        {
            Head head = Head.Create(prizeId);
            if (head != null)
            {
                head.ShowShootingHead();
                prizeModel = head.gameObject;
            }
        }
        else if (!string.IsNullOrEmpty(prizeId))
        {
            Clothing clothing = PrefabFactory.Instance.CreateClothingPrefab(prizeId).GetComponent<Clothing>();
            if (clothing.worldModel != null)
            {
                prizeModel = Instantiate(clothing.worldModel);
            }
            clothing.Recycle();
        }
        if (prizeModel != null)
        {
            prizeModel.transform.SetParent(prizeParent);
            prizeModel.transform.localPosition = Vector3.zero;
            prizeModel.transform.localRotation = Quaternion.identity;
            prizeModel.transform.localScale = Vector3.one;
            Util.SetLayerRecursively(prizeModel, LayerMask.NameToLayer("UI"));
        }
        prizeText.text = prizeId;
        closeButton.SetActive(true);
        SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing, 1f);
    }

    // The close button: back to the character menu, with the join prompts PrizePanel turned off.
    public void Close()
    {
        ClearPrize();
        gameObject.SetActive(false);
        CurrencyUI.Instance().UpdateUI();
        JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.BOTTOM);
    }

    private void ClearPrize()
    {
        if (prizeModel != null)
        {
            Destroy(prizeModel);
            prizeModel = null;
        }
    }
}
