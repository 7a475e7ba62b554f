/*
 * Shows the coin and gem totals on a persistent canvas and animates rewards. The Give methods
 * start a coroutine that flies pooled dinger icons from a chosen origin to the coin or gem
 * counter. Each icon adds one unit and refreshes the display when it arrives, and whatever the
 * icons do not cover is added at once. UpdateUI also refreshes the prize panel and the start
 * menu's spend notification.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CurrencyUI : MonoBehaviour {
	[SerializeField] Text coinsText;
	[SerializeField] Text gemsText;

	[SerializeField] GameObject canvas;

	[SerializeField] private CoinDinger coinDingerObj;
	[SerializeField] private CoinDinger gemDingerObj;

	[SerializeField] private RectTransform coinDingerTarget;
	[SerializeField] private RectTransform gemDingerTarget;
	[SerializeField] private RectTransform[] dingerOrigin;
	[SerializeField] private GameObject lootPanelButton;

	[SerializeField] private MenuStart startMenuUI;
	[SerializeField] private PrizePanel prizePanel;

	/// <summary>
	/// Set in Awake, so Instance returns the most recently awakened object.
	/// </summary>
	public static CurrencyUI currencyUI;

	private Animation anim;

	private void Awake () {
		DontDestroyOnLoad(gameObject);
		currencyUI = this;
		anim = GetComponent<Animation>();
	}

	public static CurrencyUI Instance() {
		return currencyUI;
	}

	public void UpdateUI() {
		canvas.SetActive(true);
		coinsText.text = GameController.numCoins.ToString();
		prizePanel.UpdateUI();
		gemsText.text = GameController.numGems.ToString();
		// The loot panel button is hidden once coins reach 100; nothing here shows it again.
		if(GameController.numCoins >= 100) {
			lootPanelButton.SetActive(false);
		}
		startMenuUI.CheckSpendNotification();
	}

	public void Show(bool showing) {
		if(showing) {
			canvas.SetActive(true);
			UpdateUI();
		}
		else {
			canvas.SetActive(false);
		}
	}

	public void GiveRewardedCoins(int amount, int originIndx=0, float delay=0) {
		StartCoroutine(giveCurrency(amount, false, originIndx, delay));
	}

	public void GiveRewardedGems(int amount, int originIndx=0, float delay=0) {
		StartCoroutine(giveCurrency(amount, true, originIndx, delay));
	}

	private IEnumerator giveCurrency(int amount, bool premium, int originIndx, float delay) {
		if(delay > 0) {
			yield return new WaitForSeconds(delay);
		}

		int currencyShown = amount;
		// At most 40 icons fly. With an amount of 100, 40 arrive one by one and the other 60 are
		// added right after the last icon is launched.
		if(currencyShown > 40) {
			currencyShown = 40;
		}

		int currencyGiven = 0;

		CoinDinger dinger = premium ? gemDingerObj : coinDingerObj;

		for(int i=0; i<currencyShown; i++) {
			CoinDinger cd = ObjectPoolManager.CreatePooled(dinger.gameObject, dingerOrigin[originIndx].position, Quaternion.identity).GetComponent<CoinDinger>();
			cd.transform.SetParent(dinger.transform.parent);
			cd.transform.localScale = dinger.transform.localScale;
			cd.transform.position = dingerOrigin[originIndx].position;
			cd.gameObject.SetActive(true);
			cd.Go(dingerOrigin[originIndx].position, premium ? gemDingerTarget.position : coinDingerTarget.position, () => {
				// NOTE: this function gets performed at the destination of the coin dinger, so add currency here
				if(premium) {
					GameController.GetGems(1);
				}
				else {
					GameController.GetCoins(1);
				}
				UpdateUI();
			});
			currencyGiven++;
			yield return Util.WaitForSeconds(0.05f, 0.1f);
		}

		// Zero or negative amounts add nothing, since currencyGiven stays 0 and is not below them.
		if(currencyGiven < amount) {
			if(premium) {
				GameController.GetGems(amount - currencyGiven);
			}
			else {
				GameController.GetCoins(amount - currencyGiven);
			}
			UpdateUI();
		}
		GameController.Save();
	}
}
