/// <summary>
/// How MiscManager.DebugLog logs: Debug.Log, Debug.LogWarning or Debug.LogError.
/// </summary>
public enum eLogType
{
    TYPE_DEFAULT,
    TYPE_WARNING,
    TYPE_ERROR
}
