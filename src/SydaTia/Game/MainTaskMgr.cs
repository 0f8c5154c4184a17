/*
 * Keeps up to three main tasks on display. Init fills the list with the lowest unclaimed ids, and
 * Init must run before ClaimReward. Each TaskItem gets OnTaskStateChanged as its callback, which
 * notifies the observers and records finished tasks in the game data. Claiming records the claim,
 * removes the task, and appends the next unclaimed id above the highest id still shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixberex;

namespace SydaTia.Game
{
    public class MainTaskMgr : TSingleton<MainTaskMgr>
    {
        #region Const
        private const int CUR_TASK_MAX_COUNT = 3;
        #endregion

        #region Base
        private string m_MainTaskTableName = "TDMainTaskTable";

        private MainTaskDataWrapper m_MainTaskData = new MainTaskDataWrapper();

        // current display task list
        private List<TaskItem> m_CurTaskList = new List<TaskItem>();
        public List<TaskItem> CurTaskList
        {
            get
            {
                return m_CurTaskList;
            }
        }
        #endregion

        public void Init()
        {
            m_MainTaskData.Init();

            InitTaskList();
        }

        public void ClaimReward(TaskItem taskItem)
        {
            // update player data manager
            TSingleton<GameDataMgr>.S.GetMainTaskData().OnTaskRewardClaimed(taskItem.GetId());

            taskItem.ClaimReward();

            if (m_CurTaskList.Contains(taskItem))
            {
                m_CurTaskList.Remove(taskItem);
            }

            // add new task if we have not finished all
            int fromId = 1;
            // fromId becomes one more than the highest remaining id. For example, claiming 1 from
            // [1,2,3] leaves [2,3], so fromId is 4. With an empty list, fromId stays 1.
            foreach (var task in m_CurTaskList)
            {
                if (task.GetId() >= fromId)
                {
                    fromId = task.GetId() + 1;
                }
            }

            int nextId = m_MainTaskData.GetFirstUnclaimedTaskId(fromId);
            if (nextId != -1)
            {
                AddTask(nextId);
            }
        }

        #region Observer
        List<IMainTaskObserver> m_MainTaskObserverList = new List<IMainTaskObserver>();
        /// <summary>
        /// A duplicate observer is ignored, so each observer is notified once per change.
        /// </summary>
        public void AddMainTaskObserver(IMainTaskObserver ob)
        {
            if (false == m_MainTaskObserverList.Contains(ob))
            {
                m_MainTaskObserverList.Add(ob);
            }
        }

        public void RemoveMainTaskObserver(IMainTaskObserver ob)
        {
            if (m_MainTaskObserverList.Contains(ob))
            {
                m_MainTaskObserverList.Remove(ob);
            }
        }
        #endregion

        private void InitTaskList()
        {
            int nextTaskId = 1;
            // Once a search returns -1, nextTaskId stays the same, so the remaining iterations
            // also find nothing. For example, if only 2 and 5 are unclaimed, the list is [2,5].
            for (var i = 0; i < CUR_TASK_MAX_COUNT; i++)
            {
                int id = m_MainTaskData.GetFirstUnclaimedTaskId(nextTaskId);
                if (id != -1)
                {
                    // found a active task
                    AddTask(id);

                    nextTaskId = id + 1;
                }
            }
        }

        private void NotifyObserver(TaskItem task)
        {
            foreach (var observer in m_MainTaskObserverList)
            {
                observer.OnTaskStateChanged(task);
            }
        }

        private void AddTask(int id)
        {
            // The item calls OnTaskStateChanged whenever its state changes.
            TaskItem item = new TaskItem(id, m_MainTaskTableName, OnTaskStateChanged);

            m_CurTaskList.Add(item);
        }

        private void OnTaskStateChanged(TaskItem taskItem)
        {
            // notify to renew UI
            NotifyObserver(taskItem);

            // Observers are notified before a finished task is recorded in the game data.
            if (taskItem.IsFinished() == true)
            {
                // update player data manager
                TSingleton<GameDataMgr>.S.GetMainTaskData().OnTaskFinished(taskItem.GetId());
            }
        }
    }
}
