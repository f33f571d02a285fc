/// <summary>
/// Declares a serializable type that carries no data of its own.
/// </summary>
[System.Serializable]
public class PlatformSpecificString
{
}
