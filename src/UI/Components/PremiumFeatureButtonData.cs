/*
 * Holds a button's icon, premium-marker flag and a click callback that receives this same data
 * object.
 */
using System;
using UnityEngine;

namespace Scripts.UI.Components
{
public class PremiumFeatureButtonData
{
    public Action<PremiumFeatureButtonData> OnClickedAction;
    public bool                             ShouldShowPremiumIndicator;
    public Sprite                           Icon;
}
}
