using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Angry_Wizards
{
    partial class CPU
    {
        /// <summary>
        /// A* over the level's grid from start to target. Leaves pathParents holding the path's nodes from the
        /// target back to the start and parentIndex at its last index; an empty path and -1 when there is none.
        /// </summary>
        void PathFinding(Point target, Point gridSize, Node[,] grid, Point start)
        {
            pathParents = new List<Node>();
            parentIndex = -1;

            // An off-grid or unwalkable target keeps the empty path and -1 set above, so callers
            // see a Count of 0.
            if (target.X < 0 || target.Y < 0 || target.X >= gridSize.X || target.Y >= gridSize.Y || !grid[target.X, target.Y].Walkable)
                return;

            // The grid's nodes are shared by every CPU of the level: clear what the last search left
            foreach (Node node in grid)
            {
                node.Parent = null;
                node.G = 0;
                node.CalculateH(target);
                node.CalculateF();
            }

            List<Node> open = new List<Node>();
            HashSet<Node> closed = new HashSet<Node>();
            open.Add(grid[start.X, start.Y]);

            while (open.Count > 0)
            {
                // Linear scan for the lowest F; on a tie the node earliest in open wins.
                Node current = open[0];
                foreach (Node node in open)
                {
                    if (node.F < current.F)
                        current = node;
                }

                if (current.Position == target)
                {
                    // A target equal to the start has no Parent, so this yields an empty path and
                    // parentIndex -1.
                    pathParents = GetParents(current);
                    parentIndex = pathParents.Count - 1;
                    return;
                }

                open.Remove(current);
                closed.Add(current);

                // The 3x3 loop also visits current itself, which is skipped because it is already
                // closed.
                for (int x = current.Position.X - 1; x <= current.Position.X + 1; x++)
                {
                    for (int y = current.Position.Y - 1; y <= current.Position.Y + 1; y++)
                    {
                        if (x < 0 || y < 0 || x >= gridSize.X || y >= gridSize.Y)
                            continue;

                        Node neighbour = grid[x, y];

                        // No cutting a wall's corner on a diagonal step
                        if (!neighbour.Walkable || closed.Contains(neighbour) || !grid[x, current.Position.Y].Walkable || !grid[current.Position.X, y].Walkable)
                            continue;

                        // Steps cost 10 straight and 14 diagonal, roughly 10 times the square root
                        // of 2.
                        int g = current.G + CalculateG(current, neighbour);
                        // A node outside open still holds G 0 from the reset, so the cost test
                        // alone would never admit it.
                        if (!open.Contains(neighbour) || g < neighbour.G)
                        {
                            neighbour.Parent = current;
                            neighbour.G = g;
                            neighbour.CalculateF();
                            if (!open.Contains(neighbour))
                                open.Add(neighbour);
                        }
                    }
                }
            }
        }
    }
}
