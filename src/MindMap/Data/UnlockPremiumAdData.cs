/*
 * Serializable pairing of an UnlockPremiumPackId with RewardedAdUnitData.
 */
using System;
using Scripts.Native;
using UnityEngine;

namespace Scripts.MindMap.Data
{
    [Serializable]
    public class UnlockPremiumAdData
    {
        public string UnlockPremiumPackId;
        public RewardedAdUnitData AdUnitData;
    }
}
