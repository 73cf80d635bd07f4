/*
 * Serializable edge style that holds only a color, white by default, with a copy constructor.
 */
using System;
using Scripts.MindMap.Data;
using UnityEngine;

namespace Scripts.MindMap.Data
{
    [Serializable]
    public class Edge
    {
        public Color color = Color.white;

        public Edge()
        {
        }

        public Edge(Edge edge)
        {
            this.color = edge.color;
        }
    }
}
