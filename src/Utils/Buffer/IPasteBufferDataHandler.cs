/*
 * Paste target: checks whether data can be pasted, and pastes, returning success.
 */
using System;

namespace Scripts.Utils.Buffer
{
#pragma warning disable
    public interface IPasteBufferDataHandler
    {
        bool Paste(IBufferedData data);

        bool CanPaste(IBufferedData data);
    }
#pragma warning restore
}
