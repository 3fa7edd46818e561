/// <summary>
/// Keys of the string table that code formats with.
/// </summary>
public static class LocalizationConstants
{
    /// <summary>
    /// The rich text of an amount with its icon: {0} the icon name, {1} the icon size, {2} the
    /// amount.
    /// </summary>
    public const string RewardIconDecraceFormat = "RewardIconDecraceFormat";
}
