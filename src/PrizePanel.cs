/*
 * Runs the menu's loot-crate panel: each crate costs boxCost coins, and the panel shows how many
 * crates the balance can buy and how far it is toward the next one. OpenPrizeCrate checks the
 * coins, raises the ray blockers and sets doingSpin so that repeat presses are ignored.
 * DoPrizeCrate then charges the coins, saves, refreshes the UI and opens the loot box before
 * clearing the spin state.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class PrizePanel : MonoBehaviour
{
    [SerializeField] LootBoxMenuController lootBox;
    [SerializeField] Animation anim;
    [SerializeField] GameObject[] rayBlockers;
    [SerializeField] Image fill;
    [SerializeField] GameObject sliderCoin;
    [SerializeField] Text coinNum;
    [SerializeField] GameObject alert;
    [SerializeField] Text alertNum;
    [SerializeField] Image lootboxImage;
    [SerializeField] Sprite lootLocked;
    [SerializeField] Sprite lootReady;
    [SerializeField] Animator godRays;

    public const int boxCost = 100;

    /// <summary>
    /// Set by OpenPrizeCrate and cleared by DoPrizeCrate.
    /// </summary>
    bool doingSpin;
    /// <summary>
    /// Always 0 when a spin starts, and passed to lootBox.Open.
    /// </summary>
    int prizeType;

    public void OpenPrizeCrate()
    {
        if (doingSpin)
        {
            return;
        }

        if (GameController.numCoins < boxCost)
        {
            SoundManager.PlaySound2D(GameSound.Menu_Error, 1.0f);
            return;
        }

        // The blockers stay active until DoPrizeCrate ends the spin, on either of its paths.
        foreach (GameObject g in rayBlockers)
        {
            g.SetActive(true);
        }
        doingSpin = true;

        JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.OFF);

        SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing, 1.0f);
        // The ratchet loop plays until StopSound2D in DoPrizeCrate.
        SoundManager.PlayLoop2D(GameSound.PerkSelect_Ratchet, 1.0f);

        prizeType = 0;
        MenuCharacter.Instance().CheckCoins();
    }

    public void DoPrizeCrate()
    {
        // Coins are checked again here because the balance may change during the spin. On failure
        // the spin ends without a crate: the blockers come down and doingSpin clears.
        if (GameController.numCoins < boxCost)
        {
            InfoAnimController.Instance().ShowInfo(Localizer.String("gr_329", false, boxCost.ToString()));
            doingSpin = false;
            foreach (GameObject g in rayBlockers)
            {
                g.SetActive(false);
            }
            return;
        }

        SoundManager.PlaySound2D(GameSound.Menu_gunLoad, 1.0f);

        // Charged as a negative amount and saved before UpdateUI reads the new balance.
        GameController.GetCoins(-boxCost);
        GameController.Save();

        CurrencyUI.Instance().UpdateUI();
        UpdateUI();

        SoundManager.StopSound2D();

        lootBox.gameObject.SetActive(true);
        lootBox.Open(prizeType, true);

        doingSpin = false;
        foreach (GameObject g in rayBlockers)
        {
            g.SetActive(false);
        }
    }

    public void SpinStop()
    {
        SoundManager.PlaySound2D(GameSound.PerkSelect_Other, 1.0f);
    }

    void OnEnable()
    {
        UpdateUI();
    }

    public void UpdateUI()
    {
        if (GameController.numCoins >= boxCost)
        {
            alert.SetActive(true);
            // Integer division gives the number of whole crates the balance buys; for example, 250
            // coins shows "2".
            alertNum.text = (GameController.numCoins / boxCost).ToString();

            lootboxImage.sprite = lootReady;
            anim.Play();
            godRays.SetTrigger("Ready");
        }
        else
        {
            alert.SetActive(false);

            lootboxImage.sprite = lootLocked;
            anim.Rewind();
            anim.Stop();
            godRays.SetTrigger("Reset");
        }

        // Shows progress toward the next crate. For example, 250 coins gives a fill of 0.5,
        // and the coin marker sits at the middle of the bar.
        fill.fillAmount = (GameController.numCoins % boxCost) / (float)boxCost;
        // Places the marker's x position relative to the bar's center. For example, a fill of 0.25
        // on a 200-wide bar gives 50 - 100 = -50.
        sliderCoin.transform.localPosition = new Vector3(fill.fillAmount * fill.rectTransform.rect.width - fill.rectTransform.rect.width / 2, 0, 0);
        // Shows only the coins toward the next crate; for example, 250 coins shows "50".
        coinNum.text = (GameController.numCoins % boxCost).ToString();
    }
}
