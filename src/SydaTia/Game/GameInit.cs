/*
 * Unity Start hook that initializes the game managers in a fixed order, starting with the daily
 * refresh check and ending with CubeGameProgressMgr.
 */
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class GameInit:MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
            DailyRefreshMgr.S.Init();
            CreditServerMgr.S.Init();
            CreditServerMgr.S.InitUserInfo(null);
            MainTaskMgr.S.Init();
            BuglyMgr.S.Init();
            GDTAction.S.Init();
            AdsManager.Init();
            CubeGameProgressMgr.S.Init();
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
