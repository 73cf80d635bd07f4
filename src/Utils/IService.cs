/*
 * Service contract that reports a Type for itself.
 */
using System;

namespace Scripts.Utils
{
#pragma warning disable
    public interface IService
    {
        Type ServiceType { get; }
    }
#pragma warning restore
}
