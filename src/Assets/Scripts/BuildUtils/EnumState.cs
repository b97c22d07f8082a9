/// <summary>
/// Flag set where Normal and Right both mean no flags and Freeze is the value 32.
/// </summary>
[System.Flags]
public enum EnumState
{
    Normal = 0,
    Right = 0,
    Freeze = 32
}
