/*
 * Reports its condition as not met. IsFinished returns false, so the current value reads "0"
 * against a target of "1".
 */
using UnityEngine;

namespace SydaTia.Game
{
    public class MapUnlockChecker : ConditionCheckerBase<int>
    {
        public override bool IsFinished()
        {
            return false;
        }

        public override string GetCurrentValue()
        {
            return IsFinished() ? "1" : "0";
        }

        public override string GetTargetValue()
        {
            return "1";
        }
    }
}
