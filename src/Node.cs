/*
 * Holds per-cell A* bookkeeping: the cost so far G, the Manhattan estimate H, their sum F,
 * walkability and a parent link for tracing a path back. F changes only when CalculateF is called
 * after G or H changes.
 */
using System;
using Microsoft.Xna.Framework;

namespace Angry_Wizards
{
    class Node
    {
        private int g; //Actual Cost
        private int h; // Estimated Cost
        private int f; // F = G + H
        
        private bool walkable; //Is the node walkable
        private Node parent; // Parent node
        private Point position;

        public int G
        {
            get { return g; }
            set { g = value; }
        }

        public int F
        {
            get { return f; }
        }
        public int H
        {
            get { return h; }
        }
        public bool Walkable
        {
            get { return walkable; }
        }

        public Node Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public Point Position
        {
            get { return position; }
        }

        /// <summary>
        /// H is computed against the target given here. Nodes built with a default Point therefore
        /// start with H measured to (0,0).
        /// </summary>
        public Node(Point position, Point target, Point startPoint, bool walkable)
        {
            this.position = position;
            CalculateH(target);
            parent = null;
            this.walkable = walkable;
        }

        public Node()
        {
        }

        public void SetParent(ref Node parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Manhattan distance times 10; for example, position (1,2) and target (4,0) give (3+2)*10
        /// = 50.
        /// </summary>
        public void CalculateH(Point target)
        {
            h = (Math.Abs(target.X - position.X) + Math.Abs(target.Y - position.Y)) * 10;
        }

        public void CalculateF()
        {
            f = g + h;
        }
    }
}
