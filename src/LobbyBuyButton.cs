/*
 * Shows the price of one purchasable lobby item on its label, looked up by type from
 * LobbyManager's static price fields when the button is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyBuyButton : MonoBehaviour {
	public eBuyType				type;
	public Text					priceLabel;

	private int					price = 0;

	void OnEnable () {
		// A non-zero price is cached and reused. A zero price, or a type not listed in the switch,
		// is looked up again on every enable.
		if (price != 0)
			return;

		switch (type) {
			case eBuyType.SDD:
				price = LobbyManager.sddPrice;
				break;
			case eBuyType.LIVERY:
				price = LobbyManager.liveryPrice;
				break;
			case eBuyType.BUMPER:
				price = LobbyManager.bumperPrice;
				break;
			case eBuyType.VELG:
				price = LobbyManager.velgPrice;
				break;
			case eBuyType.KLAKSON:
				price = LobbyManager.klaksonPrice;
				break;
			case eBuyType.SHD:
				price = LobbyManager.upgradeSHD;
				break;
            case eBuyType.STROBO:
                price = LobbyManager.stroboPrice;
                break;
		}

		// N0 adds group separators and no decimals, so 12500 shows as 12,500 in an English
		// culture.
		priceLabel.text = price.ToString("N0");
	}
}
