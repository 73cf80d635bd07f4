/*
 * Base for camera animations that a player ticks once per frame until the subclass calls Finish or
 * the player calls Interrupt. Each of these sets its flag and then raises its event. Reset clears
 * the flags and removes every subscriber, so listeners must subscribe after a reset.
 */
using System;
using UnityEngine;

namespace Scripts.MindMap
{
    public abstract class CameraAnimation
    {
        public event Action OnFinishedEvent;
        
        public event Action OnInterruptedEvent;
        
        public bool IsFinished { get; private set; }
        
        public bool IsInterrupted { get; private set; }
        
        /// <summary>
        /// Set by the player, not by the animation itself.
        /// </summary>
        public bool IsPlaying;

        public abstract bool CanBeInterrupted { get; }

        public virtual void Reset()
        {
            IsPlaying = false;
            IsFinished = false;
            IsInterrupted = false;
            
            OnFinishedEvent = null;
            OnInterruptedEvent = null;
        }

        protected void Finish()
        {
            IsFinished = true;
            OnFinishedEvent?.Invoke();
        }
        
        public void Interrupt()
        {
            IsInterrupted = true;
            OnInterruptedEvent?.Invoke();
        }
        
        public abstract void Tick(Transform animationsTransform, Transform cameraTransform);
    }
}
