/*
 * Contract for consent providers: initialize them with a publisher id, then read their readiness
 * and EEA flags.
 */
namespace Scripts.Native
{
	public abstract class UserConsentProviderBase
	{
		public abstract bool IsInitialized { get; protected set; }
		public abstract bool IsUserInEea { get; protected set; }

		public abstract void Init(string publishedId);
	}
}
