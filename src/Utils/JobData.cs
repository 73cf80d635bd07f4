/*
 * Progress value, finished and failed flags, and error text describing the state of one job.
 */
namespace Scripts.Utils
{
    public class JobData
    {
        public float Progress;
        public bool IsFailed;
        public bool IsFinished;
        public string Error;
    }
}
