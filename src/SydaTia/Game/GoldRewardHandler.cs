/*
 * Claiming this reward runs the base claim handling, then adds the double m_Value to the player's
 * coin count.
 */
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class GoldRewardHandler : RewardHandlerBase<double>
    {
        public override void OnRewardClaimed()
        {
            base.OnRewardClaimed();

            TSingleton<GameDataMgr>.S.GetPlayerInfoData().AddCoinNum(m_Value);
        }
    }
}
