/*
 * Creates premium popups as single-pack controllers. The packs popup is told where it was opened
 * from, and the feature popup gets only the feature to show.
 */
using Scripts.MindMap.Data;

namespace Scripts.UI.Popups
{
	public class MindMapping3DPopupsFactory : PopupsFactory
	{
		public override IPopupController CreatePremiumPacksPopup(Popups openedFrom = Popups.None)
		{
			return new SinglePremiumPackPopup(openedFrom);
		}
		public override IPopupController CreatePremiumFeaturePopup(PremiumFeatureType featureToShow, Popups openedFrom = Popups.None)
		{
			return new SinglePackPremiumFeaturesPopup(featureToShow);
		}
	}
}
