/*
 * Answers task-progress questions from the main task data that Init fetches from the game data
 * manager, so Init must run before any lookup. Each lookup scans the finished-task list from the
 * start.
 */
using Ixberex;
using UnityEngine;

namespace SydaTia.Game
{
    public class MainTaskDataWrapper
    {
        private MainTaskData m_Data;

        public void Init()
        {
            m_Data = TSingleton<GameDataMgr>.S.GetMainTaskData();
        }

        // Main task currently can't be regetted!!!
        // So it is not needed to sort task list
        // just find the first unclaimed task is enough

        public int GetFirstUnclaimedTaskId(int fromId)
        {
            // Returns the lowest id from fromId through 50 whose reward is unclaimed. It returns
            // -1 if every id is claimed or fromId is above 50. For example, with ids 1 and 2
            // claimed, fromId 1 gives 3.
            for (int i = fromId; i <= 50; ++i)
            {
                if (!IsTaskRewardClaimed(i))
                {
                    return i;
                }
            }

            return -1;
        }

        private bool IsTaskFinished(int taskId)
        {
            bool ret = false;
            foreach (var item in m_Data.finishedTaskList)
            {
                if (item.taskId == taskId)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        private bool IsTaskRewardClaimed(int taskId)
        {
            bool ret = false;
            foreach (var item in m_Data.finishedTaskList)
            {
                // A task counts as claimed only when an entry has its flag set. An id with no
                // entry counts as unclaimed and can be returned.
                if (item.taskId == taskId && item.isRewardClaimed)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }
    }
}
