// Stand-in for the Unity engine's legacy WWW, carried out through the UnityWebRequest stand-in (stubs/UnityEngine).
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest _request;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            UploadHandler upload = postData != null ? new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" } : null;
            _request = new UnityWebRequest(url, postData != null ? UnityWebRequest.kHttpVerbPOST : UnityWebRequest.kHttpVerbGET, new DownloadHandlerBuffer(), upload);
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    _request.SetRequestHeader(header.Key, header.Value);
                }
            }
            _request.SendWebRequest();
        }

        public string url
        {
            get { return _request.url; }
        }

        public bool isDone
        {
            get { return _request.isDone; }
        }

        public override bool keepWaiting
        {
            get { return !_request.isDone; }
        }

        public float progress
        {
            get { return _request.downloadProgress; }
        }

        public int bytesDownloaded
        {
            get { return (int)_request.downloadedBytes; }
        }

        // As the legacy WWW: "404 Not Found" for an HTTP failure, the connection error otherwise, null when fine or not done.
        public string error
        {
            get
            {
                if (!_request.isDone)
                {
                    return null;
                }
                if (_request.isHttpError)
                {
                    return _request.responseCode + " " + _request.ReasonPhrase;
                }
                return _request.error;
            }
        }

        public byte[] bytes
        {
            get { return _request.isDone ? _request.downloadHandler.data : new byte[0]; }
        }

        public string text
        {
            get { return _request.isDone ? _request.downloadHandler.text : string.Empty; }
        }

        // A new texture each time, decoded from the downloaded bytes.
        public Texture2D texture
        {
            get
            {
                Texture2D result = new Texture2D(2, 2);
                result.LoadImage(bytes);
                return result;
            }
        }

        // Keys in upper case, plus STATUS with the status line, as the legacy WWW reports them.
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                Dictionary<string, string> headers = _request.GetResponseHeaders();
                if (headers == null)
                {
                    return result;
                }
                result["STATUS"] = "HTTP/1.1 " + _request.responseCode + " " + _request.ReasonPhrase;
                foreach (KeyValuePair<string, string> header in headers)
                {
                    result[header.Key.ToUpperInvariant()] = header.Value;
                }
                return result;
            }
        }

        /// <summary>
        /// This stub keeps its request after Dispose and disposes it again on each call, whereas
        /// Unity's WWW drops its request once disposed; reads made here after Dispose still go to
        /// the disposed request.
        /// </summary>
        public void Dispose()
        {
            _request.Dispose();
        }
    }
}
