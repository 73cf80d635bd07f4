using UnityEngine;

namespace Scripts.Input
{
    /// <summary>
    /// A touch identified by Id; every frame of one press carries the same Id.
    /// </summary>
    public interface IPressEventData
    {
        int Id { get; }
        Vector2 Position { get; }
    }
}
