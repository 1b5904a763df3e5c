/*
 * Shows the player's currency total, taking it from the session at Start and then updating it from
 * each CurrencyUpdateEvent until the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyTotalComponent : MonoBehaviour {

    public Text textCurrency;

    // Use this for initialization
    void Start () {
        PlayerInfo playerInfo = Singleton<PlayerSession>.Instance.Info;
        textCurrency.text = string.Format("{0}", playerInfo.CurrencyTotal);

        BRIREVAN.Events.EventManager.Instance.AddListener<CurrencyUpdateEvent> (OnCurrencyUpdated);
    }

    void OnDestroy() {
        // Removes the handler added in Start so events stop reaching this component once it is
        // destroyed.
        BRIREVAN.Events.EventManager.Instance.RemoveListener<CurrencyUpdateEvent> (OnCurrencyUpdated);
    }

    void OnCurrencyUpdated(CurrencyUpdateEvent e) {
        textCurrency.text = string.Format ("{0}", e.GetCurrency());
    }
}
