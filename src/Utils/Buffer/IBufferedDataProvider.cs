/*
 * Buffered data source: creates copy or cut entries, and hears back on cancel or paste.
 */
using System;

namespace Scripts.Utils.Buffer
{
#pragma warning disable
    public interface IBufferedDataProvider
    {
        IBufferedData Copy();
        IBufferedData Cut();

        void OnCancelled(IBufferedData data);
        void OnPasted(IBufferedData data);
    }
#pragma warning restore
}
