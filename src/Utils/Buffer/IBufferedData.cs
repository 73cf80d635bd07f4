/*
 * Buffered data: settable validity, a cut flag, and an untyped payload.
 */
using System;

namespace Scripts.Utils.Buffer
{
#pragma warning disable
    public interface IBufferedData
    {
        bool IsValid { get; set; }
        bool IsCut { get; }

        object Data { get; }
    }
#pragma warning restore
}
