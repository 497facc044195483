using UnityEngine;

/// <summary>
/// Prices of the garage items, paid by LobbyBusManager's Buy methods and shown by LobbyBuyButton.
/// Telolet tunes cost klaksonPrice.
/// </summary>
public class LobbyManager : MonoBehaviour {
	public static int liveryPrice = 15000;
	public static int velgPrice = 5000;
	public static int klaksonPrice = 3000;
	public static int bumperPrice = 7500;
	public static int sddPrice = 50000;
	public static int upgradeSHD = 25000;
	public static int stroboPrice = 10000;
}
