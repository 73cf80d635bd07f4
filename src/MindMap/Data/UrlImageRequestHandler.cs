/*
 * Imports an image from a URL. CanHandle accepts a request with a non-empty Url when the device is
 * on a local area network or mobile data is allowed. Import first looks up an in-memory map from
 * URL to a file downloaded earlier; if that file still exists and decodes, it finishes from it.
 * Otherwise it downloads with WWW while reporting progress each frame, checks that the bytes parse
 * as JPEG or PNG, writes them to a file in the cache data directory, records that file for the URL
 * and builds the imported image from the downloaded texture. Failures are reported through
 * ImportError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Scripts.Utils;
using Scripts.Utils.ImageFiles;
using UnityEngine;

namespace Scripts.MindMap.Data
{
    /// <summary>
    /// This request import an image in the data directory first and then uses this file to convert to Texture2D.
    /// </summary>
    public class UrlImageRequestHandler : ImageRequestHandlerBase
    {
        private const string FailedToCacheImageFromUrl = "Failed to cache image from url";
        private const string FailedToParseImageFromUrl = "Failed to parse image from url";
        
        /// <summary>
        /// Tried in order; the first parser that accepts the bytes ends the check with true.
        /// </summary>
        private static readonly ImageFileParserBase[] ValidFormatsFileParsers = {
            new JpgFileParser(),
            new PngFileParser()
        };

        /// <summary>
        /// Maps a URL to the cache file it was written to; it lives only as long as this handler
        /// instance.
        /// </summary>
        private readonly Dictionary<string, string> _imagesCache = new Dictionary<string, string>();

        public override bool CanHandle(ImportImageRequest importRequest)
        {
            return (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork 
                    || UserSaveDataManager.IsMobileDataAllowed) 
                   && !string.IsNullOrEmpty(importRequest.Url);
        }

        private static bool IsValidFileStructure(byte[] bytes)
        {
            foreach (var imageFileParser in ValidFormatsFileParsers)
            {
                if (imageFileParser.ParseFileConfiguration(bytes))
                    return true;
            }
            return false;
        }
        
        public override IEnumerator Import(ImportImageRequest importRequest)
        {
            // When loading a map from a document there should not be duplicates.
            // But the image can be loaded from the url and by this time
            // can be cached. In this case we only need to create Texture2D and move on.
            if (_imagesCache.TryGetValue(importRequest.Url, out string cachedImageFile) && File.Exists(cachedImageFile))
            {
                try
                {
                    var fileData = File.ReadAllBytes(cachedImageFile);
                    // The 2x2 size is a placeholder, since LoadImage resizes the texture to the
                    // decoded image.
                    var texture = new Texture2D(2, 2);
                    if (texture.LoadImage(fileData))
                    {
                        importRequest.FilePath = cachedImageFile;
                        importRequest.ImportedImage = Factory.CreateFromTexture2D(importRequest, texture);
                        yield break;
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Failed to import url image from cache");
                    Log.Exception(e);
                }
            }

            // Reached when there is no cache entry, the file is gone, LoadImage returns false or
            // reading throws; the image is then downloaded again.
            using (var www = new WWW(importRequest.Url))
            {
                while (!www.isDone)
                {
                    importRequest.ImportProgress = www.progress;
                    yield return new WaitForEndOfFrame();
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    importRequest.ImportError = www.error;
                    yield break;
                }

                try
                {
                    // The tick count gives a time-based name, which is then passed through
                    // BuildUniqueFileName before use.
                    var fileName = DateTime.Now.Ticks.ToString();
                    var cacheDataFilePath = FileUtils.GetCacheDataPath() + "/" + fileName;
                    cacheDataFilePath = FileUtils.BuildUniqueFileName(cacheDataFilePath);

                    var wwwBytes = www.bytes;
                    // Bytes that neither parser accepts end the import before any file is written,
                    // so no such file is recorded in the cache map.
                    if (!IsValidFileStructure(wwwBytes))
                    {
                        importRequest.ImportError = FailedToParseImageFromUrl;
                        yield break;
                    }
                        
                    File.WriteAllBytes(cacheDataFilePath, wwwBytes);
                    importRequest.FilePath = cacheDataFilePath;
                    _imagesCache[importRequest.Url] = cacheDataFilePath;
                }
                catch (Exception e)
                {
                    // A write failure sets ImportError and logs the exception, then control
                    // continues past the catch.
                    importRequest.ImportError = FailedToCacheImageFromUrl;
                    Log.Error(e);
                }

                importRequest.ImportedImage = Factory.CreateFromTexture2D(importRequest, www.texture);
            }
        }
    }
}
