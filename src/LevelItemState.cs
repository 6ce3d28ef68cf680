/// <summary>
/// Three level states: Lock is 0, Unlock 1, Current 2.
/// </summary>
public enum LevelItemState
{
    Lock,
    Unlock,
    Current
}
