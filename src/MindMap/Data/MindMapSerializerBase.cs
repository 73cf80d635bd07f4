/*
 * Defines what each file-format serializer component must implement: writing a Map to a stream
 * plus a post-write step, reading back a Map or just its name, and testing an extension or a
 * stream's contents against the format. The priority is set in the inspector and exposed
 * read-only.
 */
using System.IO;
using Scripts.MindMap.Resources;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Data
{
	public abstract class MindMapSerializerBase : MonoBehaviour
	{
		[SerializeField]
		private int _checkFileValidityPriority;

		public int CheckFileValidityPriority { get { return _checkFileValidityPriority; } }

		public abstract void Serialize(Map map, Stream stream, JobData jobData);
		public abstract void PostSerialize(Map map);

		public abstract Map Deserialize(Stream stream, MindMapResourceFileManager resourceFileManager, BackgroundImagesFileManager backgroundImagesFileManager);
		public abstract string DeserializeMapName(Stream stream);
		public abstract bool IsValidFileExtension(string extension);
		public abstract bool IsValidFileStructure(Stream stream);
		public abstract string SupportedFileExtension { get; }
		public abstract FileFormat SupportedFileFormat { get; }
	}
}
