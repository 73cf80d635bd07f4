/*
 * Manages files under the application's temporary cache folder: unique cache file paths, and PNG
 * favicons stored per URL in a favicons subfolder. Awake sets the static folder paths, so the
 * other members depend on it having run first. Each favicon method first makes sure the folder
 * exists and returns null, false or an empty string if it can't. Load and save errors are logged
 * and turned into those same results.
 */
using System;
using System.IO;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Data
{
	public class ApplicationFileCache : MonoBehaviour
	{
		private static string _cacheFolder;
        private static string _faviconCacheFolder;
		/// <summary>
		/// Set once the folder is known to exist, so later checks skip the file system.
		/// </summary>
		private static bool _isFaviconCacheDirectoryExist;


		private void Awake()
		{
			_cacheFolder = Application.temporaryCachePath;
			_faviconCacheFolder = Application.temporaryCachePath + "/favicons";
			CheckFaviconCacheDirectoryExists();
		}


		public string GenerateUniqueCacheFilePath()
		{
			var result = _cacheFolder + "/" + DateTime.Now.ToFileTime();
			result = FileUtils.BuildUniqueFileName( result );
			return result;
		}


        public Texture2D LoadCachedFavicon(string url)
		{
			if (!CheckFaviconCacheDirectoryExists())
				return null;

			// LoadImage resizes the texture to the decoded image, so the initial 2×2 size does not
			// matter.
			var texture = new Texture2D( 2, 2 );

			try
			{
				string path = GetCachedFaviconFilePath( url );
				byte[] data = File.ReadAllBytes( path );
				if (!texture.LoadImage( data ))
				{
					// The texture is destroyed on each failure path so that no unused texture
					// object is left behind.
					Destroy(texture);
					return null;
				}
			}
			catch( Exception ex )
			{
				Log.Error( ex );
				Destroy(texture);
				return null;
			}
			
			return texture;
		}


        public bool IsFaviconCached(string url)
		{
			if (!CheckFaviconCacheDirectoryExists())
				return false;

			string path = GetCachedFaviconFilePath( url );

			return File.Exists( path );
		}


        public string CacheFavicon(Texture2D favicon, string url)
		{
			if (!CheckFaviconCacheDirectoryExists())
				return string.Empty;

			try
			{
				byte[] data = favicon.EncodeToPNG();
				var path = GetCachedFaviconFilePath( url );
				
				using (var stream = new FileStream( path, FileMode.Create ))
				{
					stream.Write( data, 0, data.Length );
				}

				return path;
			}
			catch( Exception ex )
			{
				Log.Error( ex );
				return string.Empty;
			}
		}


        public static string GetCachedFaviconFilePath(string url)
		{	
			// The file name is the URL's hash code as an unsigned number, so a negative hash needs
			// no minus sign.
			string hash = ((uint)url.GetHashCode()).ToString();

			return string.Format( "{0}/{1}.png", _faviconCacheFolder, hash );
		}


		private static bool CheckFaviconCacheDirectoryExists()
		{
			if (_isFaviconCacheDirectoryExist)
				return true;

			try
			{
				if (!Directory.Exists( _faviconCacheFolder ))
				{
					Directory.CreateDirectory( _faviconCacheFolder );
				}

				// Reached only when the folder exists or was just created. A failure leaves the
				// flag false, so the next call tries again.
				_isFaviconCacheDirectoryExist = true;
			}
			catch( Exception ex )
			{
				Log.Exception( ex );
			}
			
			return _isFaviconCacheDirectoryExist;
		}
	}
}
