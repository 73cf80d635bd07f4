/*
 * Static file-system helpers built on System.IO and regular expressions. GetFiles,
 * GetSubDirectories, GetParentDirectory and GetFileContent catch any exception, log it and return
 * null, so callers must check for null instead of catching. The name helpers work on strings using
 * the extension and "(n)" patterns below. BuildUniqueFileName combines those patterns with
 * File.Exists to pick a path not yet in use.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Scripts.Utils
{
    public class FileUtils
    {
        /// <summary>
        /// Matches a final dot and the characters after it up to the end, where those characters
        /// may not be dots or forward slashes: archive.tar.gz gives .gz, and dir.v1/file gives no
        /// match.
        /// </summary>
        private const string RegExFileExtensionPattern = @"\.[^\./]+$";
        /// <summary>
        /// Matches a trailing "(n)" with an optional extension after it, such as the "(2).png" of
        /// photo(2).png.
        /// </summary>
        private const string RegExUniqueFileName = @"(\([\d]+\))(\.[^\./]+)?$";
        /// <summary>
        /// A valid name has at least one character and none of &lt; &gt; : " / \ | ? *; the next
        /// pattern matches those same characters so they can be removed.
        /// </summary>
        private const string RegExValidFileNamePattern = "^[^<>:\\\"/\\\\|?*]+$";
        private const string RegExMatchInvalidFileNameSymbols = "[<>:\\\"/\\\\|?*]";
        
        /// <summary>
        /// Read from Application once, when the class is first used, and served from these fields
        /// afterwards.
        /// </summary>
        private static readonly string PersistentDataPath = Application.persistentDataPath;
        private static readonly string TemporaryCachePath = Application.temporaryCachePath;

        public static string GetPersistentDataPath()
        {
            return PersistentDataPath;
        }
        
        public static string GetCacheDataPath()
        {
            return TemporaryCachePath;
        }
        
        public static string[] GetFiles(string directoryPath)
        {
            string[] filePaths = null;

            try
            {
                filePaths = Directory.GetFiles(directoryPath);
                
                for (int i = 0; i < filePaths.Length; i++)
                {
                    // Backslash separators become forward slashes, so results match the / used by
                    // the other helpers. The array holds only files from the top level of the
                    // directory, and on failure the method returns null rather than an empty
                    // array.
                    filePaths[i] = filePaths[i].Replace("\\", "/");
                }
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
            }
            
            return filePaths;
        }

        public static string[] GetFiles(string directoryPath, string searchPattern)
        {
            string[] filePaths = null;

            try
            {
                filePaths = Directory.GetFiles(directoryPath, searchPattern);
                
                for (int i = 0; i < filePaths.Length; i++)
                {
                    filePaths[i] = filePaths[i].Replace("\\", "/");
                }
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
            }
            
            return filePaths;
        }
        
        public static string[] GetSubDirectories(string directoryPath)
        {
            string[] subDirs = null;

            try
            {
                subDirs = Directory.GetDirectories(directoryPath);
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
            }
            
            return subDirs;
        }
        
        public static string GetParentDirectory(string directoryPath)
        {
            string parentDir = null;

            try
            {
                DirectoryInfo directoryInfo = Directory.GetParent(directoryPath);

                // Null is returned for a root, for a parent that does not exist and on error;
                // otherwise the result is an absolute path.
                if (directoryInfo != null && directoryInfo.Exists)
                {
                    parentDir = directoryInfo.FullName;
                }
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
            }
            
            return parentDir;
        } 
        
        public static string GetFileName(string fullPath)
        {
            return Path.GetFileName(fullPath);
        }
        
        public static string GetFileExtension(string filePath)
        {
            return Path.GetExtension(filePath);
        }

        public static bool IsValidFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && Regex.IsMatch(fileName, RegExValidFileNamePattern);
        }
        
        public static string RemoveInvalidFileNameSymbols(string fileName)
        {
            return Regex.Replace(fileName, RegExMatchInvalidFileNameSymbols, string.Empty);
        }
        
        /// <summary>
        /// Keeps adding or bumping a "(n)" counter until File.Exists is false, and returns the path
        /// unchanged if it is already free. Without a counter, photo.png tries photo(1).png, then
        /// photo(2).png, and a name without an extension gets the counter at the end. With a
        /// counter, photo(3).png tries photo(4).png, then photo(5).png, since each pass adds the
        /// growing nameIndex to the original number.
        /// </summary>
        public static string BuildUniqueFileName(string filePath)
        {
            Match nameTemplateGroupMatch = Regex.Match(filePath, RegExUniqueFileName);
            Match fileExtensionMatch = Regex.Match(filePath, RegExFileExtensionPattern);

            int nameIndex = 1;
            string newFilePath = string.Copy(filePath);
            while (File.Exists(newFilePath))
            {
                if (nameTemplateGroupMatch.Success)
                {
                    string newFileName = Regex.Replace(nameTemplateGroupMatch.Value, @"\(\d+\)", (matchString) =>
                                                                                                   {
                                                                                                       string value = matchString.Value;
                                                                                                       value = value.Trim('(', ')');

                                                                                                       int newNameIndex;
                                                                                                       // A number too large for int fails to parse and is
                                                                                                       // replaced by nameIndex, so (99999999999) becomes
                                                                                                       // (1), then (2).
                                                                                                       if (!Int32.TryParse(value, out newNameIndex))
                                                                                                       {
                                                                                                           newNameIndex = nameIndex;
                                                                                                       }
                                                                                                       else
                                                                                                       {
                                                                                                           newNameIndex += nameIndex;
                                                                                                       }

                                                                                                       return String.Format("({0})", newNameIndex);
                                                                                                   });

                    // The match index comes from the original path and the text before it never
                    // changes, so cutting there and appending the rebuilt "(n).ext" replaces only
                    // the counter part.
                    newFilePath = newFilePath.Remove(nameTemplateGroupMatch.Index);
                    newFilePath += newFileName;
                }
                else if (fileExtensionMatch.Success)
                {
                    // The counter is inserted into the original filePath each time, not into the
                    // previous candidate, so counters do not pile up.
                    newFilePath = filePath.Insert(fileExtensionMatch.Index, string.Format("({0})", nameIndex));
                }
                else
                {
                    newFilePath = filePath + string.Format("({0})", nameIndex);
                }

                nameIndex++;
            }

            return newFilePath;
        }

        public static string ReplaceFileExtension(string fileName, string replaceWith)
        {
            // replaceWith must carry its own dot: a.txt with .csv gives a.csv, and a name without
            // an extension gets replaceWith appended.
            return Regex.IsMatch(fileName, RegExFileExtensionPattern) ? Regex.Replace(fileName, RegExFileExtensionPattern, replaceWith) : fileName + replaceWith;
        }
        
        public static string RemoveFileExtension(string fileName)
        {
            Match match = Regex.Match(fileName, RegExFileExtensionPattern);
            // Only the last extension is cut, so a.tar.gz gives a.tar; a name that is only an
            // extension, such as .config, becomes empty.
            return match.Success ? fileName.Substring(0, match.Index) : fileName;
        }

        public static void DeleteFile(string filePath)
        {
            try
            {
                File.Delete(filePath);
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
            }
        }
        
        /// <summary>
        /// Provide full file path with extension
        /// </summary>
        /// <returns>The file content.</returns>
        /// <param name="filePath">Path.</param>
        public static byte[] GetFileContent(string filePath)
        {
            try
            {
                // A missing file returns null without logging; a read error is logged through
                // Log.Error and also returns null.
                if (File.Exists(filePath))
                {
                    return File.ReadAllBytes(filePath);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }

            return null;
        }
    }
}
