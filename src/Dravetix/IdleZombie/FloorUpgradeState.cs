namespace Dravetix.IdleZombie
{
    /// <summary>
    /// Upgrade progress of a floor, in order from not generated to max level.
    /// </summary>
    public enum FloorUpgradeState
    {
        None = 0, // Not generated
        CanUpgrade = 1, // Upgradable
        Upgrading = 2, // building
        UpgradeComplete = 3, // building completed
        MaxLevel = 4, // Max floor
    }
}
