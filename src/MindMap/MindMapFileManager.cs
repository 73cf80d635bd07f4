/*
 * Reads, writes, converts and lists mind map files, choosing a format handler from the serializer
 * components on the same GameObject. Awake collects those serializers and sorts them so that
 * content-based detection tries the highest CheckFileValidityPriority first. Opening, importing
 * and saving detect the source serializer from file content, falling back to the extension. They
 * then deserialize through a per-map resource manager and the shared background image manager, and
 * write with the serializer for NativeFileFormat. Export and import can run on worker threads,
 * reporting state through job data objects that callers poll.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using Scripts.MindMap.Data;
using Scripts.MindMap.Resources;
using UnityEngine;
using Scripts.Utils;
using System.IO;

namespace Scripts.MindMap
{
    public class MindMapFileManager : MonoBehaviour
    {
        /// <summary>
        /// Wrapped around the joined extension alternatives; the trailing $ makes a name match only
        /// when it ends with one of them.
        /// </summary>
        private const string MapFilesSearchRegexPatternFormat = ".*({0})$";

        private const string ErrorFileFormatIsNotSupported = "File format is not supported";
        private const string ErrorFailedToImportFile = "Failed to import file";
        private const string ErrorFileDoesNotExist = "Failed to import, file doesn't exist";
        private const string TmpFileFormat = "tmp_file_{0}";
        private const string BackupFileExtension = ".backup";
        /// <summary>
        /// Replaced in Awake by the serializer components found on this GameObject, so anything
        /// assigned beforehand is discarded.
        /// </summary>
        public MindMapSerializerBase[] _serializers;

        [SerializeField]
        private FileFormat NativeFileFormat = FileFormat.MindMapAR;

        [SerializeField]
        private FileFormat[] OpenFileFormats = new FileFormat[]
        {
            FileFormat.MindMapAR, FileFormat.FreeMind, FileFormat.MindMapARExtended
        };

        [SerializeField]
        private FileFormat[] ShareFileFormats = new FileFormat[]
        {
            FileFormat.MindMapAR, FileFormat.Outline, FileFormat.MindMapARExtended
        };

        /// <summary>
        /// Set only after the save directory is confirmed or created; a failed check leaves it
        /// false so the next call retries.
        /// </summary>
        private bool _isMapSaveDirectoyExists;
        /// <summary>
        /// Caches the open-formats pattern after its first build, so later edits to OpenFileFormats
        /// are not picked up.
        /// </summary>
        private string _mapFilesSearchRegex;
        private BackgroundImagesFileManager _backgroundImagesFileManager;

        /// <summary>
        /// Regex pattern that searches for file paths that has patterns
        /// supported by one of open file formats.
        /// </summary>
        private string OpenMapFilesSearchRegex
        {
            get
            {
                // An empty cache means the pattern has not been built yet.
                if (!string.IsNullOrEmpty(_mapFilesSearchRegex))
                {
                    return _mapFilesSearchRegex;
                }

                string pattern = string.Empty;

                for (int i = 0; i < OpenFileFormats.Length; ++i)
                {
                    FileFormat format = OpenFileFormats[i];
                    MindMapSerializerBase serializer = GetSerializer(format);

                    if (serializer == null)
                    {
                        Log.Error("Failed to find seralizer for file format " + format);
                        continue;
                    }

                    // Only the first entry is written without a leading bar. With two extensions A
                    // and B the result is ".*((A)|(B))$".
                    if (i == 0)
                    {
                        pattern = string.Format("({0})",
                            serializer.SupportedFileExtension);
                    }
                    else
                    {
                        pattern += string.Format("|({0})",
                            serializer.SupportedFileExtension);
                    }
                }

                _mapFilesSearchRegex = string.Format(MapFilesSearchRegexPatternFormat, pattern);

                return _mapFilesSearchRegex;
            }
        }

        private string MindMapsSaveDirectoryPath
        {
            get
            {
                // Maps live in a "mindmaps" folder under the persistent data path;
                // CheckMapSaveDirectoryExists creates it on demand.
                return string.Format("{0}/{1}", FileUtils.GetPersistentDataPath(), "mindmaps");
            }
        }

        private string MindMapsSaveToCacheDirectoryPath
        {
            get
            {
                return string.Format("{0}", FileUtils.GetCacheDataPath());
            }
        }

        public string DefaultMindMapFileExtension
        {
            get
            {
                MindMapSerializerBase serializer = GetSerializer(NativeFileFormat);
                // Returns an empty string rather than null when no serializer handles the native
                // format.
                return serializer != null ? serializer.SupportedFileExtension : string.Empty;
            }
        }

        private void Awake()
        {
            _backgroundImagesFileManager = new BackgroundImagesFileManager();
            _serializers = GetComponents<MindMapSerializerBase>();

            // Sorted in descending priority (rhs compared to lhs), so every first-match lookup
            // below prefers higher-priority serializers.
            Array.Sort(_serializers, (lhs, rhs) =>
                rhs.CheckFileValidityPriority.CompareTo(lhs.CheckFileValidityPriority));
        }

        public void DeleteBackgroundImage(BackgroundImageData data)
        {
            _backgroundImagesFileManager.DeleteImage(data);
        }

        public void SaveChangesToImages(IEnumerable<BackgroundImageData> images)
        {
            _backgroundImagesFileManager.SaveChangesToImages(images);
        }

        public string SaveNewBackgroundImage(string filePath)
        {
            return _backgroundImagesFileManager.SaveNewBackgroundImage(filePath);
        }

        public List<String> GetBackgroundImageFilesOrdered()
        {
            return _backgroundImagesFileManager.GetImageFilesOrdered();
        }

        public void DeleteMindMap(string filePath)
        {
            // The resource manager only needs the map path to locate the map's resources, so a
            // SaveData with just filePath is enough.
            MindMapResourceFileManager resourceManager = new MindMapResourceFileManager(
                new SaveData()
                {
                    filePath = filePath
                });

            // Resources are removed before the map file, while the path they are derived from
            // still refers to an existing map.
            resourceManager.DeleteResources();

            File.Delete(filePath);
        }

        public string GetFormatExtension(FileFormat format)
        {
            MindMapSerializerBase serializer = GetSerializer(format);
            // Expects a serializer for the format to exist; with none, the lookup result is null
            // and this dereference throws.
            return serializer.SupportedFileExtension;
        }
		
		/// <summary>
		/// Builds an in-memory map from a template asset and assigns it a fresh path in the save
		/// directory; nothing is written to disk here. Returns null if the directory is unavailable
		/// or anything throws.
		/// </summary>
		public SaveData BuildNewMapFromTemplate(TextAsset template, string mapName)
        {
            SaveData saveData;

            try
            {
                if (!CheckMapSaveDirectoryExists())
                {
                    return null;
                }

                MindMapSerializerBase serializer = GetSerializer(NativeFileFormat);

                string fileName = mapName;

                // The name is cut to 25 characters for the file name only. For example, "Weekly
                // team planning session notes" becomes "Weekly team planning sess", while map.Name
                // below keeps the full text.
                if (fileName.Length > 25)
                {
                    fileName = fileName.Substring(0, 25);
                }

                // Appending the binary UTC timestamp makes collisions unlikely, and
                // BuildUniqueFileName resolves any that remain.
                fileName = string.Format("{0}_{1}{2}",
                    FileUtils.RemoveInvalidFileNameSymbols(fileName),
                    DateTime.UtcNow.ToBinary(),
                    serializer.SupportedFileExtension);

                string savePath = BuildSaveMapFilePath(fileName);
                savePath = FileUtils.BuildUniqueFileName(savePath);

                saveData = new SaveData();
                saveData.filePath = savePath;
                saveData.format = serializer.SupportedFileFormat;

                using (MemoryStream stream = new MemoryStream(template.bytes))
                {
                    MindMapResourceFileManager resourceManager = new MindMapResourceFileManager(saveData);
                    saveData.map = serializer.Deserialize(stream, resourceManager, _backgroundImagesFileManager);
                    // Overrides whatever name the template carried with the caller's full map
                    // name.
                    saveData.map.Name = mapName;
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
                saveData = null;
            }

            return saveData;
        }

        /// <summary>
        /// Synchronous import: converts a file in any detectable format into a native-format copy
        /// in the save directory. It returns null with an error message when it fails.
        /// </summary>
        public SaveData ImportMindMap(string filePath, out string error)
        {
            error = null;

            if (!CheckMapSaveDirectoryExists())
            {
                error = ErrorFailedToImportFile;
                return null;
            }

            if (!File.Exists(filePath))
            {
                error = ErrorFileDoesNotExist;
                return null;
            }

            MindMapSerializerBase serializer = GetSerializer(filePath);

            if (serializer == null)
            {
                error = ErrorFileFormatIsNotSupported;
                return null;
            }

            MindMapSerializerBase toMindMapSerializer = GetSerializer(NativeFileFormat);

            // The destination keeps the source's base name with the native extension, moved into
            // the save directory and made unique.
            string savePath = FileUtils.ReplaceFileExtension(filePath, toMindMapSerializer.SupportedFileExtension);
            savePath = FileUtils.GetFileName(savePath);
            savePath = BuildSaveMapFilePath(savePath);
            savePath = FileUtils.BuildUniqueFileName(savePath);

            SaveData saveData = new SaveData();
            saveData.filePath = savePath;
            saveData.format = toMindMapSerializer.SupportedFileFormat;

            try
            {
                using (FileStream fromStream = new FileStream(filePath, FileMode.Open))
                {

                    MindMapResourceFileManager resourceManager = new MindMapResourceFileManager(saveData);
                    saveData.map = serializer.Deserialize(fromStream, resourceManager, _backgroundImagesFileManager);
                }

                using (FileStream toStream = new FileStream(savePath, FileMode.Create))
                {
                    // A fresh JobData is passed because no caller is tracking progress here.
                    toMindMapSerializer.Serialize(saveData.map, toStream, new JobData());
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
                saveData = null;
                error = ErrorFailedToImportFile;
            }

            return saveData;
        }

        /// <summary>
        /// Always returns a SaveData, never null; callers must check error. A missing file yields
        /// format None. An unrecognized format leaves the format unset. A parse failure leaves map
        /// unassigned.
        /// </summary>
        public SaveData OpenMapFile(string filePath, out string error)
        {
            error = null;

            SaveData saveData = new SaveData();

            try
            {
                saveData.filePath = filePath;

                if (!File.Exists(filePath))
                {
                    error = "Failed to open mind map, file doesn't exist.";
                    saveData.format = FileFormat.None;
                    return saveData;
                }

                MindMapSerializerBase serializer = GetSerializer(filePath);

                if (serializer == null)
                {
                    error = "Failed to open mind map, file format is not supported or recognized.";
                    return saveData;
                }

                saveData.format = serializer.SupportedFileFormat;

                using (FileStream stream = File.Open(filePath, FileMode.Open))
                {
                    MindMapResourceFileManager resourceManager = new MindMapResourceFileManager(saveData);
                    saveData.map = serializer.Deserialize(stream, resourceManager, _backgroundImagesFileManager);
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
                error = "Failed to open mind map, file structure is invalid.";
            }

            return saveData;
        }

        /// <summary>
        /// Lists only files with the native extension in the save directory; other formats must be
        /// imported first.
        /// </summary>
        public MindMapFileInfo[] GetStoredMindMapFiles()
        {
            if (!CheckMapSaveDirectoryExists())
            {
                return new MindMapFileInfo[0];
            }

            MindMapSerializerBase serializer = GetSerializer(NativeFileFormat);
            string[] files = FileUtils.GetFiles(MindMapsSaveDirectoryPath, "*" + serializer.SupportedFileExtension);
            MindMapFileInfo[] infos = new MindMapFileInfo[files.Length];

            for (int i = 0; i < files.Length; ++i)
            {
                FileInfo fileInfo = new FileInfo(files[i]);

                MindMapFileInfo info = new MindMapFileInfo();
                info.FullPath = fileInfo.FullName;

                using (var stream = File.OpenRead(fileInfo.FullName))
                {
                    // Reads only the map name from each file; an empty result falls back to the
                    // file name without its extension.
                    info.Name = serializer.DeserializeMapName(stream);
                }

                if (string.IsNullOrEmpty(info.Name))
                {
                    info.Name = FileUtils.RemoveFileExtension(fileInfo.Name);
                }

                info.LastEditTime = fileInfo.LastWriteTime;

                infos[i] = info;
            }

            return infos;
        }

        /// <summary>
        /// Extension-only detection, used when content-based detection finds nothing; the first
        /// matching serializer in priority order wins.
        /// </summary>
        private FileFormat GetFileFormat(string filePath)
        {
            FileInfo info = new FileInfo(filePath);

            foreach (var serializer in _serializers)
            {
                if (serializer.IsValidFileExtension(info.Extension))
                {
                    return serializer.SupportedFileFormat;
                }
            }

            return FileFormat.Unrecognized;
        }

        private MindMapSerializerBase GetSerializer(FileFormat format)
        {
            foreach (var serializer in _serializers)
            {
                if (format == serializer.SupportedFileFormat)
                {
                    return serializer;
                }
            }

            return null;
        }

        /// <summary>
        /// Content check first: each serializer gets a freshly opened stream so every check starts
        /// at position zero. If opening or checking throws, or nothing matches, the format is
        /// guessed from the extension instead.
        /// </summary>
        private MindMapSerializerBase GetSerializer(string filePath)
        {
            try
            {
                foreach (var serializer in _serializers)
                {
                    using (FileStream stream = new FileStream(filePath, FileMode.Open))
                    {
                        if (serializer.IsValidFileStructure(stream))
                        {
                            return serializer;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }

            FileFormat format = GetFileFormat(filePath);

            MindMapSerializerBase _serializer = GetSerializer(format);

            return _serializer;
        }

        /// <summary>
        /// Same content-based detection over an in-memory buffer, with a new MemoryStream per
        /// serializer but no extension fallback.
        /// </summary>
        private MindMapSerializerBase GetSerializer(byte[] data)
        {
            foreach (var serializer in _serializers)
            {
                using (MemoryStream stream = new MemoryStream(data))
                {
                    if (serializer.IsValidFileStructure(stream))
                    {
                        return serializer;
                    }
                }
            }
            return null;
        }

        public string[] GetMapFilesInDirectory(string directory)
        {
            string[] files = FileUtils.GetFiles(directory);

            // Returning early on an empty listing avoids building the cached regex when there is
            // nothing to filter.
            if (files.Length == 0)
            {
                return files;
            }
            else
            {
                return Array.FindAll<string>(files, SupportedFileFormatPredicate);
            }
        }

        private bool SupportedFileFormatPredicate(string fileName)
        {
            return Regex.IsMatch(fileName, OpenMapFilesSearchRegex);
        }

        /// <summary>
        /// Overwrites an existing map via a temporary file so the target is swapped in only after
        /// serialization finishes. Exceptions are logged and not reported to the caller.
        /// </summary>
        public void SaveMap(SaveData data)
        {
            try
            {
                data.map.Version = Application.version;

                MindMapResourceFileManager resourcesManager = new MindMapResourceFileManager(data);

                // Image resources are reconciled before the map is written, so the saved map and
                // its image files are updated together.
                resourcesManager.ClearInvalidImages();
                resourcesManager.SaveImages();

                MindMapSerializerBase serializer = GetSerializer(data.format);

                // The temporary file name uses the current file time, and CreateNew below throws
                // rather than overwrite an existing file.
                string tempFilePath = BuildSaveMapFileToCachePath(string.Format(TmpFileFormat, DateTime.UtcNow.ToFileTime()));

                using (FileStream stream = new FileStream(tempFilePath, FileMode.CreateNew))
                {
                    serializer.Serialize(data.map, stream, new JobData());
                }

                // File.Replace needs the destination to exist, so this path suits maps already on
                // disk; new maps go through SaveNewMap. The previous version is kept alongside as
                // a ".backup" file.
                File.Replace(tempFilePath, data.filePath, data.filePath + BackupFileExtension);
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }
        }

        /// <summary>
        /// Used to clean up after editing a file
        /// Especially used when opening a new mindmap from template
        /// </summary>
        /// <param name="data">data of the mindmap we are working on</param>
        public void DeleteUnusedMapImages(SaveData data)
        {
            MindMapResourceFileManager resourcesManager = new MindMapResourceFileManager(data);
            resourcesManager.DeleteUnusedImages();
        }

        public bool SaveNewMap(SaveData data)
        {
            try
            {
                data.map.Version = Application.version;

                MindMapSerializerBase serializer = GetSerializer(data.format);

                // Mutates data.filePath to the unique path actually written, so the caller sees
                // the final location.
                data.filePath = FileUtils.BuildUniqueFileName(data.filePath);

                using (FileStream stream = new FileStream(data.filePath, FileMode.CreateNew))
                {
                    serializer.Serialize(data.map, stream, new JobData());
                }

                return true;
            }
            catch (Exception e)
            {
                Log.Exception(e);
                return false;
            }
        }

        /// <summary>
        /// Runs ExportMap on a new thread and returns immediately; the caller polls the returned
        /// job data for failure or progress.
        /// </summary>
        public JobData StartExportMapJob(SaveData data)
        {
            ExportMindMapJobData jobData = new ExportMindMapJobData();
            jobData.SaveData = data;

            Thread thread = new Thread(ExportMap);
            thread.Start(jobData);

            return jobData;
        }

        /// <summary>
        /// Thread entry point; the input must be an ExportMindMapJobData. FileMode.Create
        /// overwrites any existing target. The job data goes to the serializer, which can then
        /// update it while writing. A thrown exception only sets IsFailed.
        /// </summary>
        public void ExportMap(object input)
        {
            ExportMindMapJobData jobData = (ExportMindMapJobData)input;

            try
            {
                SaveData data = jobData.SaveData;

                MindMapSerializerBase serializer = GetSerializer(data.format);

                using (FileStream stream = new FileStream(data.filePath, FileMode.Create))
                {
                    serializer.Serialize(data.map, stream, jobData);
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
                jobData.IsFailed = true;
            }
        }

        /// <summary>
        /// toFile is the destination path base; its extension is replaced with the native one
        /// during the job.
        /// </summary>
        public ImportMindMapJobData StartImportMindMapJob(string toFile, string fromFile)
        {
            ImportMindMapJobData jobData = new ImportMindMapJobData();
            jobData.MindMapName = toFile;
            jobData.FromFile = fromFile;
            Thread thread = new Thread(ImportMindMapJob);
            thread.Start(jobData);

            return jobData;
        }

        /// <summary>
        /// Background import with staged progress: 0.03 after the directory check, 0.08 after
        /// detection, then 0.19 and 0.25. Deserialization covers 0.25 to 0.95, and 1.0 marks
        /// completion. The two early returns set IsFailed and Error but leave ImportedFilePath
        /// unassigned.
        /// </summary>
        private void ImportMindMapJob(object data)
        {
            Log.Message("Started Job");
            ImportMindMapJobData jobData = (ImportMindMapJobData)data;

            if (!CheckMapSaveDirectoryExists())
            {
                jobData.Error = ErrorFailedToImportFile;
                jobData.IsFailed = true;
                return;
            }

            jobData.Progress = 0.03f;

            MindMapSerializerBase serializer = GetSerializer(jobData.FromFile);

            if (serializer == null)
            {
                jobData.Error = ErrorFileFormatIsNotSupported;
                jobData.IsFailed = true;
                return;
            }

            jobData.Progress = 0.08f;

            jobData.OriginalFormat = serializer.SupportedFileFormat;

            MindMapSerializerBase toMindMapSerializer = GetSerializer(NativeFileFormat);

            jobData.Progress = 0.19f;

            string fileName = FileUtils.ReplaceFileExtension(jobData.MindMapName, toMindMapSerializer.SupportedFileExtension);
            // Uniqueness is checked against the caller-supplied path, not the save directory.
            string newName = FileUtils.BuildUniqueFileName(fileName);

            jobData.Progress = 0.25f;

            Log.Message("Loading Data Job");

            try
            {
                if (serializer.SupportedFileFormat == NativeFileFormat)
                {
                    // no need for serializer.Deserialize, because it's native format
                    // just copying the same file
                    File.Copy(jobData.FromFile, newName);
                }
                else
                {
                    Map map = null;

                    using (FileStream stream = new FileStream(jobData.FromFile, FileMode.Open))
                    {
                        bool deserializationCompleted = false;
                        Exception deserializationError = null;
                        // Parsing runs on its own thread so this thread can sample the stream
                        // position and report progress meanwhile.
                        Thread deserializationThread = new Thread(() =>
                        {
                            try
                            {
                                SaveData saveData = new SaveData() { filePath = newName };
                                MindMapResourceFileManager resourceManager = new MindMapResourceFileManager(saveData);
                                map = serializer.Deserialize(stream, resourceManager, _backgroundImagesFileManager);
                            }
                            catch (Exception e)
                            {
                                deserializationError = e;
                            }
                            finally
                            {
                                // Set in finally so the polling loop ends on both success and
                                // failure. Volatile access makes the flag written here visible to
                                // the reading thread.
                                Volatile.Write(ref deserializationCompleted, true);
                            }
                        });

                        deserializationThread.Start();

                        while (!Volatile.Read(ref deserializationCompleted))
                        {
                            // Maps the read fraction into the 0.25 to 0.95 band. For example,
                            // position 500 of length 1000 gives 0.25 + 0.5 × 0.7 = 0.6.
                            jobData.Progress = 0.25f + ((float)stream.Position / (float)stream.Length) * (0.95f - 0.25f);
                            Thread.Sleep(250);
                        }

                        if (deserializationError != null)
                        {
                            // Rethrown on this thread so the outer catch below records the
                            // failure.
                            throw deserializationError;
                        }
                    }

                    jobData.Progress = 0.95f;

                    serializer = GetSerializer(NativeFileFormat);
                    using (FileStream stream = new FileStream(newName, FileMode.CreateNew))
                    {
                        serializer.Serialize(map, stream, new JobData());
                    }
                }

                jobData.Progress = 1.0f;
                jobData.IsCompleted = true;
            }
            catch (Exception e)
            {
                Log.Exception(e);
                jobData.Error = ErrorFailedToImportFile;
                jobData.IsFailed = true;
                // Cleared so a failed job reports a null ImportedFilePath.
                newName = null;
            }

            jobData.ImportedFilePath = newName;

            Log.Message("Job Completed");
        }

        /// <summary>
        /// Joins with a forward slash.
        /// </summary>
        public string BuildSaveMapFilePath(string fileName)
        {
            return string.Format("{0}/{1}", MindMapsSaveDirectoryPath, fileName);
        }

        public string BuildSaveMapFileToCachePath(string fileName)
        {
            return string.Format("{0}/{1}", MindMapsSaveToCacheDirectoryPath, fileName);
        }

        /// <summary>
        /// Creates the save directory on first use. Only success is cached, so after an exception
        /// this returns false and tries again next time.
        /// </summary>
        private bool CheckMapSaveDirectoryExists()
        {
            if (_isMapSaveDirectoyExists)
            {
                return true;
            }

            try
            {
                string path = MindMapsSaveDirectoryPath;

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                _isMapSaveDirectoyExists = true;
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }

            return _isMapSaveDirectoyExists;
        }
    }
}
