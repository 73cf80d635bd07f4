/*
 * Outcome of a rewarded ad: the unit, the reward type and amount, and whether it was cancelled.
 */
namespace Scripts.Native
{
	public class WatchRewardedAdResult
	{
		public RewardedAdUnitData AdUnitData;
		public string RewardType;
		public double RewardAmount;
		public bool IsCancelled;
	}
}
