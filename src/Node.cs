using UnityEngine;

/// <summary>
/// A cell of Pathfinding's grid, with the costs and the parent of the last search that reached
/// it. Nodes are compared by reference: one node exists per cell.
/// </summary>
public class Node
{
    public Node(int x, int y, bool passable)
    {
        Position = new Vector2Int(x, y);
        Passable = passable;
    }

    public Vector2Int Position { get; private set; }

    public bool Passable { get; set; }

    /// <summary>
    /// The cost of the way from the start to this cell.
    /// </summary>
    public int gCost { get; set; }

    /// <summary>
    /// The estimated cost from this cell to the target.
    /// </summary>
    public int hCost { get; set; }

    public int fCost => gCost + hCost;

    /// <summary>
    /// The cell this one was reached from.
    /// </summary>
    public Node Parent { get; set; }
}
