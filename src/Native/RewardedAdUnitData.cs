/*
 * Serializable ad unit entry with an id, an Android unit id and a reactive loaded flag.
 */
using System;
using UniRx;

namespace Scripts.Native
{
	[Serializable]
	public class RewardedAdUnitData
	{
		public string Id;
		public string AndroidAdUnitId;
		
		public ReactiveProperty<bool> IsLoaded = new ReactiveProperty<bool>();
	}
}
