/*
 * A* search over an unbounded 2D grid with eight-way moves, where a caller-supplied function
 * decides which cells are passable. Nodes live in a static cache keyed by x then y, so the same
 * coordinates give the same Node object across calls, carrying over their costs and parents. The
 * open list is re-sorted by fCost so its first entry is the cheapest. A found path lists the cells
 * after the start, up to and including the target.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Pathfinding
{
    private static Dictionary<int,Dictionary<int, Node>> nodeCache = new Dictionary<int, Dictionary<int, Node>>();

    private static List<Node> tempNodes = new List<Node>();

    /// <summary>
    /// 3D overload that searches on the x and z coordinates; y is dropped.
    /// </summary>
    public static bool FindPath(Vector3Int start, Vector3Int target,out List<Node>path, System.Func<Vector2Int, bool> pathableFunc)
    {
        return FindPath(new Vector2Int(start.x, start.z), new Vector2Int(target.x, target.z), out path, pathableFunc);
    }
    public static bool FindPath(Vector2Int start, Vector2Int target, out List<Node> path, System.Func<Vector2Int,bool> pathableFunc)
    {
        path = new List<Node>();
        Node startNode = GetCacheNode(start);
        startNode.gCost = 0;
        startNode.hCost = 0;
        // The start cell is always treated as passable, and the target is accepted below even when
        // pathableFunc rejects it, so a path can end on a blocked cell.
        startNode.Passable = true;
        Node targetNode = GetCacheNode(target);
        List<Node> opentList = new List<Node>();
        HashSet<Node> closeList = new HashSet<Node>();
        opentList.Add(startNode);

        while(opentList.Count>0)
        {
            Node node = opentList[0];
            opentList.Remove(node);
            closeList.Add(node);
            if(node.Equals(targetNode))
            {
                path= RetracePath(startNode, node, path);
                return true;
            }
            foreach (var item in GetNeighbours(node,pathableFunc))
            {
                if (!item.Equals(targetNode) && !item.Passable)
                {
                    continue;
                }
                if (closeList.Contains(item))
                    continue;
                int gCost = node.gCost + GetDistance(node, item);
                // The open-list check also overwrites gCost, hCost and Parent left on cached nodes
                // by an earlier search, which would otherwise be compared as if current.
                if (gCost < item.gCost || !opentList.Contains(item))
                {
                    item.gCost = gCost;
                    item.hCost = GetDistance(item, targetNode);
                    item.Parent = node;
                    if(!opentList.Contains(item))
                    {
                        opentList.Add(item);
                        opentList = opentList.OrderBy(a => a.fCost).ToList();
                    }

                }
            }
            opentList = opentList.OrderBy(a => a.fCost).ToList();

        }

        return false;

    }

    private static List<Node> RetracePath(Node startNode, Node endNote, List<Node> path)
    {
        path.Clear();
        var node = endNote;
        while (!node.Equals(startNode))
        {
            path.Add(node);
            node = node.Parent;
        }
        path.Reverse();
        return path;
    }

    /// <summary>
    /// Octile distance scaled by 10, with 14 per diagonal step: dx 3 and dy 1 give 14*1 + 10*2 =
    /// 34.
    /// </summary>
    private static int GetDistance(Node a, Node b)
    {
        int dstX = Mathf.Abs(a.Position.x - b.Position.x);
        int dstY = Mathf.Abs(a.Position.y - b.Position.y);

        if (dstX > dstY)
            return 14 * dstY + 10 * (dstX - dstY);
        else
            return 14 * dstX + 10 * (dstY - dstX);
    }


    /// <summary>
    /// Re-evaluates Passable for each of the eight surrounding cells and returns the shared
    /// tempNodes list, which is refilled on every call.
    /// </summary>
    private static List<Node> GetNeighbours(Node node, System.Func<Vector2Int, bool> pathableFunc)
    {
        tempNodes.Clear();
        for (int x = -1; x <= 1; x++)
        {
            for (int y = -1; y <= 1; y++)
            {
                if (x == 0 && y == 0)
                    continue;
                var targetX = node.Position.x + x;
                var targetY = node.Position.y + y;

                var newNode = GetCacheNode(targetX, targetY);
                newNode.Passable = pathableFunc((Vector2Int)newNode.Position);
                tempNodes.Add(newNode);
            }
        }
        return tempNodes;
    }

    private static Node GetCacheNode(Vector2Int position)
    {
        return GetCacheNode(position.x, position.y);
    }

    /// <summary>
    /// Creates missing nodes on first access; the cache is never cleared, so it grows with every
    /// visited cell.
    /// </summary>
    private static Node GetCacheNode(int x,int y)
    {
        Node node = null;
        Dictionary<int, Node> dic;
        if (!nodeCache.TryGetValue(x,out dic))
        {
            dic = new Dictionary<int, Node>();
            nodeCache.Add(x, dic);
        }
        if (!dic.TryGetValue(y,out node))
        {
            node = new Node(x, y, false);
            dic.Add(y, node);
        }
        return node;
    }
}
