/*
 * Claiming this reward runs the base claim handling, then adds m_Value to the player's coin count.
 */
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class CatShitRewardHandler : RewardHandlerBase<int>
    {
        public override void OnRewardClaimed()
        {
            base.OnRewardClaimed();

            TSingleton<GameDataMgr>.S.GetPlayerInfoData().AddCoinNum(m_Value);
        }
    }
}
