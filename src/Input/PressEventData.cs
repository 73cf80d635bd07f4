/*
 * Holds one touch press: its id, its start position and its start time, from which PressTime
 * counts elapsed seconds.
 */
using UnityEngine;

namespace Scripts.Input
{
    public class PressEventData : IPressEventData
    {
        public float realStartTime;
        
        public int Id { get; set; }

        public Vector2 Position { get; set; }

        /// <summary>
        /// Uses unscaled real time, so changing Time.timeScale does not slow or stop it.
        /// </summary>
        public float PressTime => Time.realtimeSinceStartup - realStartTime;
    }
}
