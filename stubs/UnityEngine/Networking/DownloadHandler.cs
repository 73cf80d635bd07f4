// Stand-in for the Unity engine's download and upload handlers: DownloadHandler, DownloadHandlerBuffer, UploadHandler, UploadHandlerRaw (stubs/UnityEngine.Networking).
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        private readonly MemoryStream _received = new MemoryStream();
        private volatile bool _isDone;

        public bool isDone
        {
            get { return _isDone; }
        }

        public byte[] data
        {
            get
            {
                lock (_received)
                {
                    return _received.ToArray();
                }
            }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        internal long ReceivedLength
        {
            get
            {
                lock (_received)
                {
                    return _received.Length;
                }
            }
        }

        internal void Receive(byte[] buffer, int count)
        {
            lock (_received)
            {
                _received.Write(buffer, 0, count);
            }
        }

        internal void Complete()
        {
            _isDone = true;
        }

        /// <summary>
        /// Does nothing in this stub; in Unity, Dispose releases the resources the handler holds.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] Payload;

        public byte[] data
        {
            get { return Payload; }
        }

        public string contentType { get; set; }

        public virtual void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            Payload = data;
        }
    }
}
