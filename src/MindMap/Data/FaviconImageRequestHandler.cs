/*
 * Fetches a website's icon for an image import request and caches it in memory and on disk. Import
 * runs three strategies as nested coroutines and stops at the first that fills ImportedImage: it
 * parses the page's HTML for icon links and tries them best-first, then fetches favicon.ico at the
 * domain root, then apple-touch-icon.png at the root. Every candidate URL is looked up through
 * TryLoadFromCache before any download. Each success goes through FillImageRequest and
 * CacheFavicon, so the request's FilePath ends up naming the cached file for that icon URL.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Scripts.MindMap.Data;
using Scripts.Utils;
using Scripts.Utils.ImageFiles;
using UnityEngine;
using UnityEngine.Networking;

namespace Scripts.MindMap.Data
{
    public class FaviconImageRequestHandler : ImageRequestHandlerBase
    {
        /// <summary>
        /// Disk-backed cache, consulted after the in-memory dictionary misses and written alongside
        /// it.
        /// </summary>
        private readonly ApplicationFileCache _fileCache;

        /// <summary>
        /// In-memory textures keyed by the full favicon URL. Entries whose Unity texture was
        /// destroyed compare equal to null and are evicted on lookup.
        /// </summary>
        private readonly Dictionary<string, Texture2D> _cachedTextures = new Dictionary<string, Texture2D>();

        /// <summary>
        /// Tried in this order against downloaded bytes, and the first whose ParseFileConfiguration
        /// accepts the data decodes it, so ICO is tested before PNG and JPG.
        /// </summary>
        private readonly ImageFileParserBase[] _fileParsers = new ImageFileParserBase[]
                                                               {
                                                                   new IcoFileParser(),
                                                                   new PngFileParser(),
                                                                   new JpgFileParser(),
                                                               };

        private const string FaviconIcoPath = "/favicon.ico";
        private const string AppleTouchIconPngPath = "/apple-touch-icon.png";

        /// <summary>
        /// A higher value marks a more preferred link type when choosing among HTML icon links. Any
        /// type missing here, including Unknown, is ranked -1 by SelectBestFavicon.
        /// </summary>
        private static readonly Dictionary<HtmlLinkType, int> HtmlLinkTypePriorityValues = new Dictionary
                                                                                                <HtmlLinkType, int>
                                                                                                {
                                                                                                    {
                                                                                                        HtmlLinkType
                                                                                                           .IconPng,
                                                                                                        5
                                                                                                    },
                                                                                                    {
                                                                                                        HtmlLinkType
                                                                                                           .AppleTouchIcon,
                                                                                                        4
                                                                                                    },
                                                                                                    {
                                                                                                        HtmlLinkType
                                                                                                           .AppleTouchIconPrecomposed,
                                                                                                        3
                                                                                                    },
                                                                                                    {
                                                                                                        HtmlLinkType.Icon,
                                                                                                        2
                                                                                                    },
                                                                                                    {
                                                                                                        HtmlLinkType
                                                                                                           .ShortcutIcon,
                                                                                                        1
                                                                                                    },
                                                                                                };

        /// <summary>
        /// Cap of 65536 bytes on the HTML page download. It is checked only every quarter second,
        /// so the buffer can grow past it before the abort happens.
        /// </summary>
        private static readonly int MaxHtmlPageSizeInBytes = 1024 * 64;

        private static readonly string HttpContentTypeImagePng = "image/png";
        private static readonly string HttpContentTypeImageJpeg = "image/jpeg";
        /// <summary>
        /// Used as a prefix, so any image subtype passes the content-type check for HTML-linked
        /// icons.
        /// </summary>
        private static readonly string HttpContentTypeImage = "image/";

        /// <summary>
        /// Preferred icon width in pixels. SelectBestFavicon favours the smallest width at or above
        /// it, and otherwise the largest width below it.
        /// </summary>
        private const int BestFaviconSize = 64;

        /// <summary>
        /// Timeout in seconds, applied to every web request made here.
        /// </summary>
        private const int WebRequestTimeout = 30;

        public FaviconImageRequestHandler(ApplicationFileCache fileCache)
        {
            _fileCache = fileCache;
        }

        /// <summary>
        /// Requires LAN reachability or the user's permission to use mobile data, plus a non-empty
        /// URL and a request flagged as a favicon.
        /// </summary>
        public override bool CanHandle(ImportImageRequest importRequest)
        {
            return (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ||
                    UserSaveDataManager.IsMobileDataAllowed)
                   && !string.IsNullOrEmpty(importRequest.Url)
                   && importRequest.IsFavicon;
        }

        public override IEnumerator Import(ImportImageRequest importRequest)
        {
            // Trimming first keeps stray whitespace out of the root regex matches and out of the
            // cache keys built from this URL.
            importRequest.Url = importRequest.Url.Trim();
            
            if (importRequest.ImportedImage != null)
            {
                yield break;
            }

            if (importRequest.ImportedImage == null)
            {
                // Each strategy is awaited as a nested coroutine and runs only while no image has
                // been found yet.
                yield return TryGetFaviconFromHtmlPage(importRequest);
            }

            if (importRequest.ImportedImage == null)
            {
                yield return TryGetFaviconIcoAtRoot(importRequest);
            }

            if (importRequest.ImportedImage == null)
            {
                yield return TryGetAppleTouchIconAtRoot(importRequest);
            }

            if (importRequest.ImportedImage == null)
            {
                // Reached only after all three strategies came back without an image.
                importRequest.ImportError = "Failed to fetch favicon";
            }
        }

        /// <summary>
        /// Writes both cache levels under the same URL key, so the next TryLoadFromCache for that
        /// URL is served from memory.
        /// </summary>
        private void CacheFavicon(string faviconUrl, Texture2D texture)
        {
            _cachedTextures[faviconUrl] = texture;
            _fileCache.CacheFavicon(texture, faviconUrl);
        }

        /// <summary>
        /// Looks in memory first, then on disk, and promotes a disk hit into the memory dictionary.
        /// Returns false when neither level yields a usable texture.
        /// </summary>
        private bool TryLoadFromCache(string faviconUrl, out Texture2D texture2D)
        {
            _cachedTextures.TryGetValue(faviconUrl, out texture2D);
            if (texture2D == null)
            {
                // Removing an absent key does nothing; this also evicts an entry whose texture was
                // destroyed.
                _cachedTextures.Remove(faviconUrl);
            }
            else
            {
                return true;
            }
            
            if (_fileCache.IsFaviconCached(faviconUrl))
            {
                texture2D = _fileCache.LoadCachedFavicon(faviconUrl);
                if (texture2D != null)
                {
                    _cachedTextures[faviconUrl] = texture2D;
                    return true;
                }
            }

            return false;
        }

        private IEnumerator TryGetFaviconFromHtmlPage(ImportImageRequest imageRequest)
        {
            // The download buffer is disposed by its own using block rather than by the request.
            using (UnityWebRequest htmlPageRequest = UnityWebRequest.Get(imageRequest.Url))
            using (DownloadHandlerBuffer htmlPageDownloadBuffer = new DownloadHandlerBuffer())
            {
                htmlPageRequest.SetRequestHeader("Accept", "text/html");
                htmlPageRequest.downloadHandler = htmlPageDownloadBuffer;
                htmlPageRequest.timeout = WebRequestTimeout;

                // Not yielded on directly: the loop below polls progress so it can abort on a
                // wrong content type or an oversized page.
                htmlPageRequest.SendWebRequest();

                bool isDownloadSizeExceeded = false;
                bool isWrongContentType = false;
                while (!htmlPageRequest.isDone && !isDownloadSizeExceeded)
                {
                    string contentType = htmlPageRequest.GetResponseHeader("Content-Type");
                    // A missing header is tolerated while the response is still arriving; only a
                    // present, non-HTML type aborts.
                    if (!string.IsNullOrEmpty(contentType) && !contentType.StartsWith("text/html"))
                    {
                        isWrongContentType = true;
                        htmlPageRequest.Abort();
                    }
                    if (htmlPageRequest.downloadedBytes > (ulong)MaxHtmlPageSizeInBytes)
                    {
                        htmlPageRequest.Abort();
                        isDownloadSizeExceeded = true;
                    }
                    // Realtime wait, so polling keeps the same pace even when Time.timeScale is
                    // zero.
                    yield return new WaitForSecondsRealtime(0.25f);
                }
                // An abort for size sets an error but is not treated as failure, and the partial
                // page downloaded so far is still parsed. A wrong content type or any other error
                // ends this strategy.
                if (isWrongContentType || (!string.IsNullOrEmpty(htmlPageRequest.error) && !isDownloadSizeExceeded))
                {
                    yield break;
                }
                
                List<HtmlFaviconLinkData> faviconsDataList = FaviconHtmlParser.Parse(htmlPageDownloadBuffer.text);
                // Tries links best-first and removes each chosen one, so a failed download falls
                // back to the next best until one fills ImportedImage or the list runs out.
                while (faviconsDataList != null && faviconsDataList.Count > 0 && imageRequest.ImportedImage == null)
                {
                    HtmlFaviconLinkData bestFavicon = SelectBestFavicon(faviconsDataList);
                    faviconsDataList.Remove(bestFavicon);
                    yield return TryLoadFavicon(imageRequest, bestFavicon, htmlPageRequest);
                }
            }
        }

        /// <summary>
        /// Resolves the link against the page URL and serves it from cache when possible. Otherwise
        /// it downloads the link and accepts only responses whose Content-Type starts with image/.
        /// </summary>
        private IEnumerator TryLoadFavicon(ImportImageRequest imageRequest, HtmlFaviconLinkData bestFavicon, UnityWebRequest htmlPageRequest)
        {
            string faviconRequestUrl = BuildFaviconRequestUrl(bestFavicon, htmlPageRequest.url);
            if (TryLoadFromCache(faviconRequestUrl, out var cachedTexture))
            {
                FillImageRequest(imageRequest, cachedTexture, faviconRequestUrl);
                yield break;
            }
            
            using (UnityWebRequest faviconRequest = UnityWebRequest.Get(faviconRequestUrl))
            {
                DownloadHandlerBuffer downloadHandler = new DownloadHandlerBuffer();
                faviconRequest.downloadHandler = downloadHandler;
                faviconRequest.disposeDownloadHandlerOnDispose = true;
                faviconRequest.timeout = WebRequestTimeout;

                yield return faviconRequest.SendWebRequest();

                if (!string.IsNullOrEmpty(faviconRequest.error))
                {
                    yield break;
                }

                string responseContentType = faviconRequest.GetResponseHeader("Content-type");
                if (string.IsNullOrEmpty(responseContentType) || !responseContentType.StartsWith(HttpContentTypeImage))
                {
                    yield break;
                }

                // Generic or unknown icon links may hold ICO, PNG or JPG bytes, so the parsers
                // sniff the data, and the widest embedded image is decoded.
                if (bestFavicon.IconType == HtmlLinkType.Icon || bestFavicon.IconType == HtmlLinkType.Unknown)
                {
                    ImageFileParserBase parser = null;
                    byte[] icoBuffer = downloadHandler.data;
                    for (int i = 0; i < _fileParsers.Length && parser == null; i++)
                    {
                        if (_fileParsers[i].ParseFileConfiguration(icoBuffer))
                        {
                            parser = _fileParsers[i];
                        }
                    }
                    // None of the parsers recognised the bytes, so this candidate yields nothing.
                    if (parser == null)
                    {
                        yield break;
                    }
                    
                    try
                    {
                        IImageEntry biggestImageEntry = GetBiggestImageEntry(parser.ImageEntries);
                        Texture2D texture = parser.GetTexture(biggestImageEntry, icoBuffer);
                        if (texture != null)
                        {
                            FillImageRequest(imageRequest, texture, faviconRequestUrl);
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Parser failures, including an empty entry list, are logged and leave the
                        // request without an image, so the caller moves on to the next candidate.
                        Debug.LogWarning(e);
                    }
                }
                else if (responseContentType == HttpContentTypeImageJpeg || responseContentType == HttpContentTypeImagePng)
                {
                    // The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded
                    // image.
                    Texture2D texture = new Texture2D(1, 1);
                    if (texture.LoadImage(downloadHandler.data))
                    {
                        FillImageRequest(imageRequest, texture, faviconRequestUrl);
                    }
                }

                // Covers both decode paths and caches the texture held by the created image.
                if (imageRequest.ImportedImage != null)
                {
                    CacheFavicon(faviconRequestUrl, imageRequest.ImportedImage.Texture);
                }
            }
        }

        /// <summary>
        /// The same cached-file path is set for fresh downloads and cache hits, so the request's
        /// FilePath names the cache location for this icon URL rather than the remote address.
        /// </summary>
        private void FillImageRequest(ImportImageRequest imageRequest, Texture2D cachedTexture, string faviconRequestUrl)
        {
            imageRequest.ImportedImage = Factory.CreateFromTexture2D(imageRequest, cachedTexture);
            imageRequest.ImportedImage.FilePath = imageRequest.FilePath =
                ApplicationFileCache.GetCachedFaviconFilePath(faviconRequestUrl);
        }

        private static string BuildFaviconRequestUrl(HtmlFaviconLinkData bestFavicon, string htmlPageUrl)
        {
            string url = string.Copy(bestFavicon.Url);
            if (url.StartsWith("//"))
            {
                if (htmlPageUrl.StartsWith("http:"))
                {
                    url = "http:" + url;
                }
                else
                {
                    url = "https:" + url;
                }
            }
            else if (url.StartsWith("/"))
            {
                Match domainRootMatch = RegexPatterns.GetUrlRoot.Match(htmlPageUrl);
                // If the root regex does not match, the bare path is returned as is.
                if (domainRootMatch.Success)
                {
                    url = domainRootMatch.Value + url;
                }
            }

            return url;
        }

        /// <summary>
        /// A linear scan that keeps a running best. A higher type priority always wins, and width
        /// decides only between equal priorities. With equal types and a target of 64: a best of 32
        /// switches to 128 because 128 reaches 64, then 64 replaces 128 as the nearer width from
        /// above, and a later 16 does not replace 64. The list must be non-empty.
        /// </summary>
        private static HtmlFaviconLinkData SelectBestFavicon(List<HtmlFaviconLinkData> faviconsDataList)
        {
            HtmlFaviconLinkData bestFavicon = faviconsDataList[0];
            if (!HtmlLinkTypePriorityValues.TryGetValue(bestFavicon.IconType, out int typePriority))
            {
                typePriority = -1;
            }

            for (int i = 1; i < faviconsDataList.Count; i++)
            {
                HtmlFaviconLinkData otherFavicon = faviconsDataList[i];

                // Width 0 behaves as unknown: any non-zero width beats it, and it never beats a
                // non-zero width.
                bool isCloserToBestDimensions = (otherFavicon.Width != 0 && bestFavicon.Width == 0) ||
                                                (otherFavicon.Width >= BestFaviconSize && bestFavicon.Width < BestFaviconSize) ||
                                                (otherFavicon.Width >= BestFaviconSize && otherFavicon.Width < bestFavicon.Width) ||
                                                otherFavicon.Width > bestFavicon.Width && bestFavicon.Width < BestFaviconSize;
                if (!HtmlLinkTypePriorityValues.TryGetValue(otherFavicon.IconType, out int otherTypePriority))
                {
                    otherTypePriority = -1;
                }

                // A lower-priority type is never chosen, however well its width fits.
                bool hasBetterType = otherTypePriority > typePriority;
                bool hasSamePriority = otherTypePriority == typePriority;
                if (hasBetterType || (isCloserToBestDimensions && (hasSamePriority)))
                {
                    bestFavicon = otherFavicon;
                    typePriority = otherTypePriority;
                }
            }

            return bestFavicon;
        }

        /// <summary>
        /// Falls back to /favicon.ico at the page root. There is no content-type check; the parsers
        /// decide from the bytes alone whether the response is an image.
        /// </summary>
        private IEnumerator TryGetFaviconIcoAtRoot(ImportImageRequest imageRequest)
        {
            Match domainRootMatch = RegexPatterns.GetUrlRoot.Match(imageRequest.Url);
            if (!domainRootMatch.Success)
            {
                yield break;
            }

            string faviconUrl = domainRootMatch.Value + FaviconIcoPath;

            if (TryLoadFromCache(faviconUrl, out Texture2D cachedFavicon))
            {
                FillImageRequest(imageRequest, cachedFavicon, faviconUrl);
                yield break;
            }
            using (UnityWebRequest rootFaviconWWW = UnityWebRequest.Get(faviconUrl))
            {
                DownloadHandlerBuffer downloadHandler = new DownloadHandlerBuffer();
                rootFaviconWWW.downloadHandler = downloadHandler;
                rootFaviconWWW.disposeDownloadHandlerOnDispose = true;
                rootFaviconWWW.timeout = WebRequestTimeout;

                yield return rootFaviconWWW.SendWebRequest();

                if (!string.IsNullOrEmpty(rootFaviconWWW.error))
                {
                    yield break;
                }

                // Errors from parsing or decoding are logged and leave ImportedImage null for the
                // next strategy.
                try
                {
                    ImageFileParserBase parser = null;
                    byte[] icoBuffer = rootFaviconWWW.downloadHandler.data;
                    for (int i = 0; i < _fileParsers.Length && parser == null; i++)
                    {
                        if (_fileParsers[i].ParseFileConfiguration(icoBuffer))
                        {
                            parser = _fileParsers[i];
                        }
                    }
                    if (parser == null)
                    {
                        yield break;
                    }

                    IImageEntry biggestImageEntry = GetBiggestImageEntry(parser.ImageEntries);
                    Texture2D texture = parser.GetTexture(biggestImageEntry, icoBuffer);
                    if (texture != null)
                    {
                        FillImageRequest(imageRequest, texture, faviconUrl);
                        // Caching happens only when decoding produced a texture.
                        CacheFavicon(faviconUrl, imageRequest.ImportedImage.Texture);
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning(e);
                }
            }
        }

        /// <summary>
        /// Last fallback: /apple-touch-icon.png at the root, decoded with LoadImage, which accepts
        /// PNG or JPG data.
        /// </summary>
        private IEnumerator TryGetAppleTouchIconAtRoot(ImportImageRequest importRequest)
        {
            Match domainRootMatch = RegexPatterns.GetUrlRoot.Match(importRequest.Url);
            if (!domainRootMatch.Success)
            {
                yield break;
            }

            string url = domainRootMatch.Value + AppleTouchIconPngPath;

            if (TryLoadFromCache(url, out Texture2D cachedFavicon))
            {
                FillImageRequest(importRequest, cachedFavicon, url);
                yield break;
            }
            using (UnityWebRequest rootAppleTouchIconWWW = UnityWebRequest.Get(url))
            {
                DownloadHandlerBuffer downloadHanlder = new DownloadHandlerBuffer();
                rootAppleTouchIconWWW.downloadHandler = downloadHanlder;
                rootAppleTouchIconWWW.disposeDownloadHandlerOnDispose = true;
                rootAppleTouchIconWWW.timeout = WebRequestTimeout;

                yield return rootAppleTouchIconWWW.SendWebRequest();

                // This is to prevent Unity's redirect in case the site's root does not have a touch icon.
                if (!string.IsNullOrEmpty(rootAppleTouchIconWWW.error) || url != rootAppleTouchIconWWW.url)
                {
                    yield break;
                }
                try
                {
                    // Placeholder size, replaced by LoadImage on a successful decode.
                    Texture2D appleIconTexture = new Texture2D(1, 1);
                    if (appleIconTexture.LoadImage(downloadHanlder.data))
                    {
                        FillImageRequest(importRequest, appleIconTexture, url);
                        CacheFavicon(url, importRequest.ImportedImage.Texture);
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning(e);
                }
            }
        }
        
        /// <summary>
        /// Chooses by width alone, and ties keep the earlier entry. An empty array throws, which
        /// both callers catch inside their try blocks.
        /// </summary>
        private static IImageEntry GetBiggestImageEntry(IImageEntry[] imageEntries)
        {
            IImageEntry biggestImageEntry = imageEntries[0];

            for (int i = 1; i < imageEntries.Length; i++)
            {
                IImageEntry imageEntry = imageEntries[i];
                if (imageEntry.Width > biggestImageEntry.Width)
                {
                    biggestImageEntry = imageEntry;
                }
            }

            return biggestImageEntry;
        }
    }
}
