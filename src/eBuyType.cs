/// <summary>
/// The garage item a LobbyBuyButton shows the price of.
/// </summary>
public enum eBuyType
{
    SDD,
    LIVERY,
    BUMPER,
    VELG,
    KLAKSON,
    SHD,
    STROBO
}
