namespace Dravetix.Data
{
    /// <summary>
    /// What a reward or an item is. Gold is a Currency (its CurrencyItemData says which one);
    /// Diamond names the diamond pop of the reward effects.
    /// </summary>
    public enum ItemType
    {
        Currency,
        Diamond,
        Fragment,
        Heart,
        Advertisement,
        Displayable,
        Hero,
        Equipment,
    }

    public enum CurrencyType
    {
        Gold,
        Diamond,
        Heart,
    }
}
