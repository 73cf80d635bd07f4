/*
 * Holds one copied or cut item between the provider it came from and the handler that pastes it.
 * CopyData and CutData first Clear the old item, which tells its provider about the cancel if the
 * item is still valid. A successful paste tells the provider, and cut data is then used up, while
 * copied data can be pasted again. Each action raises its event after the state changes.
 */
using System;
using UnityEngine;

namespace Scripts.Utils.Buffer
{
    public class DataBuffer : MonoBehaviour
    {
        public event Action OnCopyDataEvent;

        public event Action OnCutDataEvent;

        public event Action OnPasteEvent;

        public bool HasData => _bufferedData != null && _bufferedData.IsValid;

        private IBufferedData _bufferedData;

        private IBufferedDataProvider _dataProvider;

        public IBufferedData Data => _bufferedData;

        /// <summary>
        /// Only when the handler reports success is the provider told; a failed paste leaves the
        /// buffer as it was.
        /// </summary>
        public void Paste(IPasteBufferDataHandler handler)
        {
            if (!HasData || !handler.Paste(_bufferedData))
            {
                return;
            }

            _dataProvider.OnPasted(_bufferedData);
            if (_bufferedData.IsCut)
            {
                // Marking the item invalid before Clear keeps Clear from sending OnCancelled for a
                // cut that was just pasted.
                _bufferedData.IsValid = false;
                Clear();
            }

            OnPasteEvent?.Invoke();
        }

        public void CopyData(IBufferedDataProvider provider)
        {
            Clear();
            _bufferedData = provider.Copy();

            _dataProvider = provider;

            OnCopyDataEvent?.Invoke();
        }

        public void CutData(IBufferedDataProvider provider)
        {
            Clear();
            _bufferedData = provider.Cut();
            _dataProvider = provider;
            
            OnCutDataEvent?.Invoke();
        }

        /// <summary>
        /// Only a still-valid item gets an OnCancelled call; the item and its provider are then
        /// dropped either way.
        /// </summary>
        public void Clear()
        {
            if (_bufferedData != null && _bufferedData.IsValid && _dataProvider != null)
            {
                _dataProvider.OnCancelled(_bufferedData);   
            }

            _bufferedData = null;
            _dataProvider = null;
        }
    }
}
