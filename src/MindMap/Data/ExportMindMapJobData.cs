/*
 * Extends JobData with a single SaveData field for the job to carry.
 */
using Scripts.Utils;

namespace Scripts.MindMap.Data
{
    public class ExportMindMapJobData : JobData
    {
        public SaveData SaveData;
    }
}
