namespace Dravetix
{
    /// <summary>
    /// The outside missions a survivor is sent on. It sits in namespace Dravetix because some of
    /// its users import no Dravetix namespace.
    /// </summary>
    public enum BranchMission
    {
        Collection,
        CollectionMuCai,
        CollectionDiamond,
        Fish,
        Bag,
        Save,
        Zombie,
    }
}
