/// <summary>
/// Integer state codes for monsters; several names share the values 1 and 2.
/// </summary>
public static class MonsterState
{
    public const int IDLE = 0, MOVE = 1, ATTACK = 2, TRACE = 3;
    public const int Idle = 0, Move = 1, Attack = 2, Acting = 1, Normal = 1, Special = 2;

    public enum State { Idle = 0, Move = 1, Attack = 2 }
}
