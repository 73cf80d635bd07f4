using System.Collections.Generic;

namespace Scripts.Utils
{
    /// <summary>
    /// Keeps returned instances for reuse; Borrow makes a new one when none is left.
    /// </summary>
    public class SimplePool<T> where T : new()
    {
        private readonly Stack<T> _instances = new Stack<T>();

        public T Borrow()
        {
            return _instances.Count > 0 ? _instances.Pop() : new T();
        }

        public void Return(T instance)
        {
            Reset(instance);
            _instances.Push(instance);
        }

        /// <summary>
        /// Called on each returned instance, so a reused one carries nothing from its last use.
        /// </summary>
        public virtual void Reset(T instance)
        {
        }
    }
}
