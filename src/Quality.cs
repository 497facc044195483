/// <summary>
/// Graphics quality: the index of UIManager's quality toggles, the saved EasySaveManager.Quality
/// and the value AIManager.SetMaxAI and WeatherManager receive.
/// </summary>
public enum Quality
{
    Low = 0,
    Medium = 1,
    High = 2
}
