/*
 * Persists custom background images in a background_images folder under persistent data, with
 * config.csv holding one entry per line in display order: a built-in image's Id or another image's
 * file path. The directory is created on first need and remembered once it exists. AddNewImage
 * writes bytes and appends the new path to the list, SaveNewBackgroundImage copies a file without
 * touching the list, SaveChangesToImages rewrites the whole list sorted by OrderId, and
 * GetImageFilesOrdered reads it back while skipping blank lines. Most file errors are caught and
 * logged, with path-returning methods giving null; GetImageFilesOrdered does not catch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Resources
{
    public class BackgroundImagesFileManager
    {
        private static readonly string BackgroundImageDirectory = FileUtils.GetPersistentDataPath()
                                                                                + "/background_images";
        /// <summary>
        /// Each line holds a single value with no separators.
        /// </summary>
        private static readonly string ImagesConfigFile = BackgroundImageDirectory + "/config.csv";

        /// <summary>
        /// Set after the first successful check so later calls skip Directory.Exists.
        /// </summary>
        private bool _isBackgroundImagesDirectoryCreated;
        
        private bool CheckIfBackgroundImagesDirectoryExists()
        {
            try
            {
                if (!_isBackgroundImagesDirectoryCreated && !Directory.Exists(BackgroundImageDirectory))
                {
                    Directory.CreateDirectory(BackgroundImageDirectory);
                }

                // Reached only when no exception was thrown, so a failed CreateDirectory leaves
                // the flag false and the next call tries again.
                _isBackgroundImagesDirectoryCreated = true;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return _isBackgroundImagesDirectoryCreated;
        }

        public void DeleteImage(BackgroundImageData data)
        {
            try
            {
                // A missing file is ignored; only the image file is removed, and the config list
                // is left as it is.
                if (File.Exists(data.FilePath))
                {
                    File.Delete(data.FilePath);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Always replace the whole list.
        /// </summary>
        public void SaveChangesToImages(IEnumerable<BackgroundImageData> images)
        {
            if (!CheckIfBackgroundImagesDirectoryExists())
            {
                Log.Error("Failed to save background images order.");
                return;
            }

            try
            {
                // The images are always fit-in-memory.
                _cachedListOfSortedImages.Clear();
                foreach (var backgroundImage in images)
                {
                    // Keys are OrderId values, so two images with the same OrderId make Add throw;
                    // the catch logs it and the config file is not rewritten.
                    _cachedListOfSortedImages.Add(backgroundImage.OrderId, backgroundImage);
                }
                
                // The false argument overwrites the file, so it ends up listing exactly the given
                // images in ascending OrderId; images with OrderIds 2, 0, 1 are written in the
                // order 0, 1, 2.
                using (StreamWriter file = new StreamWriter(ImagesConfigFile, false))
                {
                    foreach (var imageData in _cachedListOfSortedImages.Values)
                    {
                        // Built-in images are written by Id and the others by FilePath, which is
                        // how BackgroundImagesManager.Initialize tells them apart when it reads
                        // the list back.
                        file.WriteLine(imageData.IsBuiltIn ? imageData.Id : imageData.FilePath);
                    }    
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        public string AddNewImage(string filePath, byte[] content)
        {
            if (!CheckIfBackgroundImagesDirectoryExists())
            {
                return null;
            }

            try
            {
                var fileName = FileUtils.GetFileName(filePath);
                var fileDestination = FileUtils.BuildUniqueFileName(BackgroundImageDirectory + "/" + fileName);

                // FileMode.CreateNew fails instead of overwriting if the name is already taken.
                using (var fileStream = new FileStream(fileDestination , FileMode.CreateNew))
                {
                    fileStream.Write(content, 0, content.Length);
                }

                // The true argument appends, so the new image sits at the end of the list until
                // SaveChangesToImages rewrites it.
                using (StreamWriter file = new StreamWriter(ImagesConfigFile, true))
                {
                    file.WriteLine(fileDestination);
                }

                return fileDestination;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return null;
        }

        /// <summary>
        /// Copies the file but adds no config line; its place in the order is recorded only when
        /// SaveChangesToImages runs.
        /// </summary>
        public string SaveNewBackgroundImage(string filePath)
        {
            if (!CheckIfBackgroundImagesDirectoryExists())
            {
                return null;
            }

            try
            {
                var fileName = FileUtils.GetFileName(filePath);
                var fileDestination = FileUtils.BuildUniqueFileName(BackgroundImageDirectory + "/" + fileName);
                File.Copy(filePath, fileDestination);

                return fileDestination;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return null;
        }

        public List<string> GetImageFilesOrdered()
        {
            var imageFiles = new List<string>();
            if (!File.Exists(ImagesConfigFile))
            {
                return imageFiles;
            }

            using (var inputFileStream = new FileStream(ImagesConfigFile, FileMode.Open))
            {
                var streamReader = new StreamReader(inputFileStream);
                while (!streamReader.EndOfStream)
                {
                    var fileName = streamReader.ReadLine();
                    // Blank lines, such as a trailing newline, are skipped rather than returned as
                    // empty names.
                    if (string.IsNullOrEmpty(fileName))
                    {
                        continue;
                    }
                    imageFiles.Add(fileName);
                }
            }

            return imageFiles;
        }

        /// <summary>
        /// Reused by SaveChangesToImages to sort images by OrderId; the 10 is only an initial
        /// capacity.
        /// </summary>
        private readonly SortedList<int, BackgroundImageData> _cachedListOfSortedImages 
            = new SortedList<int, BackgroundImageData>(10);
    }
}
