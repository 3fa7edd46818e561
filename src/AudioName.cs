/// <summary>
/// Names audio entries by fixed integer values, from BGM at zero to Zombie at nine.
/// </summary>
public enum AudioName
{
    BGM = 0,
    BuildCompleted = 1,
    Close = 2,
    Dao = 3,
    GetDiamond = 4,
    GetGold = 5,
    Gun = 6,
    Help = 7,
    Open = 8,
    Zombie = 9,
}
