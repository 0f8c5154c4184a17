/*
 * Claiming this reward runs the base claim handling, then adds m_Value to the player's diamond
 * count.
 */
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class GoldCatShitRewardHandler : RewardHandlerBase<int>
    {
        public override void OnRewardClaimed()
        {
            base.OnRewardClaimed();

            TSingleton<GameDataMgr>.S.GetPlayerInfoData().AddDiamondNum(m_Value);
        }
    }
}
