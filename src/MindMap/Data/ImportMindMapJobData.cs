/*
 * Holds one mind map import job's paths, source format, progress, error, and completed or failed
 * flags.
 */
namespace Scripts.MindMap.Data
{
	public class ImportMindMapJobData
	{
		public string ImportedFilePath;
		public FileFormat OriginalFormat;
		public string Error;
		public float Progress;

		public string FromFile;
		public string MindMapName;

		public bool IsFailed;
		public bool IsCompleted;
	}
}
