/// <summary>
/// Holds one integer player state code, Dodge, equal to 1.
/// </summary>
public static class PlayerState
{
    public const int Dodge = 1;
}
