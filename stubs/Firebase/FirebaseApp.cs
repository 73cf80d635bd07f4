// Stand-in for the Firebase SDK's app object and dependency check (stubs/Firebase): the device has what Firebase needs.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }

    public sealed class FirebaseApp
    {
        private static FirebaseApp s_defaultInstance;

        public static FirebaseApp DefaultInstance
        {
            get { return s_defaultInstance ?? (s_defaultInstance = new FirebaseApp()); }
        }

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}
