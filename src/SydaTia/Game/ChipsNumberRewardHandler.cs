/*
 * Init splits the target string into a cat id and a chip count, and claiming runs only the base
 * handling. If the string does not have exactly two underscore-separated parts, an error is logged
 * and both values stay at -1.
 */
using Ixberex;
using System;
using UnityEngine;

namespace SydaTia.Game
{
    public class ChipsNumberRewardHandler : RewardHandlerBase<string>
    {
        private int m_CatId = -1;
        private int m_ChipCount = -1;

        public override void Init(string targetValue)
        {
            base.Init(targetValue);

            // For example, "3_12" gives cat id 3 and chip count 12. A part that is not an integer
            // makes int.Parse throw.
            var array = targetValue.Split('_');

            if (array.Length == 2)
            {
                m_CatId = int.Parse(array[0]);
                m_ChipCount = int.Parse(array[1]);
            }
            else
            {
                Log.e("ChipsNumberRewardHandler target value pattern wrong:" + targetValue);
            }
        }

        public override void OnRewardClaimed()
        {
            base.OnRewardClaimed();
        }
    }
}
