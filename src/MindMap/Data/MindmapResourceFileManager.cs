/*
 * Stores a map's image files on disk. Persistent files go in a folder named after the map file,
 * without its extension, under a mindmapresources folder; cached files go in a shared
 * mindmapresources folder under the cache path. The map's nodes are walked to copy images from
 * elsewhere into that folder and repoint them, to drop image entries that have neither a URL nor a
 * file, and to delete folder files that no node references. The write helpers log any exception
 * and return an empty string instead of a path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Scripts.Utils;
using UnityEngine;
using Log = Scripts.Utils.Log;

namespace Scripts.MindMap.Data
{
	public class MindMapResourceFileManager
	{
		private static readonly string PersistentResourcesDirectory = FileUtils.GetPersistentDataPath() + "/mindmapresources";
		private static readonly string CacheResourceDirectory = FileUtils.GetCacheDataPath() + "/mindmapresources";

		private readonly SaveData _data;

		public MindMapResourceFileManager(SaveData data)
		{
			_data = data;
		}

		/// <summary>
		/// Saves the image.
		/// </summary>
		/// <returns>Saved image file path</returns>
		public string SaveImage(string imageName, byte[] content)
		{
			// An empty string is the failure result, so callers must check for it rather than
			// catch an exception.
			string path = string.Empty;
			try
			{
				path = BuildUniqueSavePath(imageName);

				Log.Message("Saving image to: " + path);
				File.WriteAllBytes(path, content);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				path = string.Empty;
			}
			return path;
		}

		public string CacheImage(string name, byte[] content)
		{
			string path = string.Empty;
			try
			{
				// Only the cache folder is created here; BuildUniqueCacheSavePath does not create
				// it, unlike the persistent-path helpers.
				if (!Directory.Exists(CacheResourceDirectory))
				{
					Directory.CreateDirectory(CacheResourceDirectory);
				}
				path = BuildUniqueCacheSavePath(name);
				File.WriteAllBytes(path, content);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				path = string.Empty;
			}
			return path;
		}

		public void DeleteResources()
		{
			// Resolving the folder creates it if it is missing, so the recursive delete does not
			// throw for a map that never saved images.
			string imageDirectory = GetMindMapResourcesDirectory();

			Directory.Delete(imageDirectory, true);
		}

		public string GetMindMapResourcesDirectory()
		{
			string imageDirectory = PersistentResourcesDirectory + "/" + Path.GetFileNameWithoutExtension(_data.filePath);

			if (!Directory.Exists(imageDirectory))
			{
				Directory.CreateDirectory(imageDirectory);
			}
			return imageDirectory;
		}

		public void SaveImages()
		{
			string resourceDirectoryPath = GetMindMapResourcesDirectory();
			Dictionary<string, string> savedImagesPaths = new Dictionary<string, string>();
			foreach (var node in _data.map.NodesTree)
			{
				foreach (var childNode in node)
				{
					if (childNode.data.ImageData == null)
					{
						continue;
					}
					TrySaveImage(childNode.data.ImageData, resourceDirectoryPath, savedImagesPaths);
				}
			}
		}

		public void ClearInvalidImages()
		{
			foreach (var node in _data.map.NodesTree)
			{
				foreach (var childNode in node)
				{
					if (childNode.data.ImageData != null && IsInvalidImage(childNode.data.ImageData))
					{
						Log.Error("Removing invalid image on path: " + childNode.data.ImageData.FilePath);
						childNode.data.ImageData = null;
					}
				}
			}
		}

		private bool IsInvalidImage(EmbeddedImageData imageData)
		{
			// An image is invalid only when both hold: it has no URL and its file is missing. An
			// image with a URL but a missing file is kept.
			return string.IsNullOrEmpty(imageData.Url) && !File.Exists(imageData.FilePath);
		}

		private void TrySaveImage(EmbeddedImageData imageData, string resourceDirectoryPath, Dictionary<string, string> savedImages)
		{
			string path = imageData.FilePath;
			if (!File.Exists(path))
			{
				Log.Error("Aborting save image operation, image file is not find on path: " + path);
				return;
			}
			string imageDirectory = Path.GetDirectoryName(path);
			// Copies land in the map's resource folder under a unique name, and images already in
			// that folder are left as they are. savedImages maps each source path to its copy, so
			// nodes that share a source file within one SaveImages call share one copy.
			if (resourceDirectoryPath != imageDirectory)
			{
				string newTargetImagePath;
				if (!savedImages.TryGetValue(path, out newTargetImagePath))
				{
					newTargetImagePath = BuildUniqueSavePath(Path.GetFileName(path));
					File.Copy(path, newTargetImagePath);
					savedImages[path] = newTargetImagePath;
				}
				imageData.FilePath = newTargetImagePath;
			}
		}

		public void DeleteUnusedImages()
		{
			string imageDirectory = GetMindMapResourcesDirectory();

			// Starts from every file in the folder and strikes each one a node references.
			// Matching is by exact string, so a node path must be written the same way the file
			// listing writes it.
			HashSet<string> unusedImages = new HashSet<string>(FileUtils.GetFiles(imageDirectory));
			foreach (var node in _data.map.NodesTree)
			{
				foreach (var childNode in node)
				{
					if (childNode.data.ImageData == null)
					{
						continue;
					}
					string filePath = childNode.data.ImageData.FilePath;
					unusedImages.Remove(filePath);
				}
			}

			foreach (var unusedImage in unusedImages)
			{
				if (File.Exists(unusedImage))
				{
					File.Delete(unusedImage);
				}
			}
		}

		public string BuildUniqueSavePath(string fileName)
		{
			string imageDirectory = GetMindMapResourcesDirectory();
			string path = imageDirectory + "/" + fileName;

			path = FileUtils.BuildUniqueFileName(path);
			return path;
		}

		public string BuildUniqueCacheSavePath(string fileName)
		{
			string imageDirectory = CacheResourceDirectory;
			string path = imageDirectory + "/" + fileName;

			path = FileUtils.BuildUniqueFileName(path);
			return path;
		}
	}
}
