/*
 * Records which main tasks are finished and whether each reward is claimed, and writes the whole
 * object back through GameDataMgr after every change. OnTaskFinished adds an entry only when the
 * id has none, so a repeated call saves nothing. OnTaskRewardClaimed marks the entry claimed, and
 * creates it first if the task was never reported finished.
 */
using System;
using System.Collections.Generic;
using Ixberex;

namespace SydaTia.Game
{
    [Serializable]
    public class FinishedTaskData
    {
        public int taskId;
        public bool isRewardClaimed;
    }

    /// <summary>
    /// Main tasks that are finished, each with whether its reward is claimed.
    /// </summary>
    [Serializable]
    public class MainTaskData
    {
        public List<FinishedTaskData> finishedTaskList = new List<FinishedTaskData>();

        public void OnTaskFinished(int taskId)
        {
            if (Find(taskId) == null)
            {
                finishedTaskList.Add(new FinishedTaskData { taskId = taskId });
                Save();
            }
        }

        public void OnTaskRewardClaimed(int taskId)
        {
            var item = Find(taskId);
            if (item == null)
            {
                item = new FinishedTaskData { taskId = taskId };
                finishedTaskList.Add(item);
            }
            item.isRewardClaimed = true;
            Save();
        }

        private FinishedTaskData Find(int taskId)
        {
            // Gives the first entry with the id, or null when there is none.
            return finishedTaskList.Find(x => x.taskId == taskId);
        }

        private void Save()
        {
            TSingleton<GameDataMgr>.S.Save(this);
        }
    }
}
