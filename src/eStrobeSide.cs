/// <summary>
/// The strobe decals StrobeLightController shows; BOTH takes its default branch, every slot.
/// </summary>
public enum eStrobeSide
{
    LEFT,
    RIGHT,
    BOTH
}
