using System;
using Ixberex;

namespace SydaTia.Game
{
    /// <summary>
    /// One main task built from its table row: a condition checker and a reward handler, both
    /// made from their class names with their values.
    /// </summary>
    public class TaskItem
    {
        private int m_Id;
        private IConditionChecker m_Checker;
        private IRewardHandler m_RewardHandler;
        private Action<TaskItem> m_OnStateChanged;

        /// <summary>
        /// A task already finished when built reports its state once through onStateChanged.
        /// </summary>
        public TaskItem(int id, string tableName, Action<TaskItem> onStateChanged)
        {
            m_Id = id;
            m_OnStateChanged = onStateChanged;
            var data = TDMainTaskTable.GetData(id, tableName);
            if (data == null)
            {
                Log.e("TaskItem: no task " + id + " in " + tableName);
                return;
            }
            m_Checker = Create<IConditionChecker>(data.conditionChecker);
            if (m_Checker != null)
            {
                m_Checker.Init(data.targetValue);
            }
            m_RewardHandler = Create<IRewardHandler>(data.rewardHandler);
            if (m_RewardHandler != null)
            {
                m_RewardHandler.Init(data.rewardValue);
            }
            if (IsFinished() && m_OnStateChanged != null)
            {
                m_OnStateChanged(this);
            }
        }

        public int GetId()
        {
            return m_Id;
        }

        public bool IsFinished()
        {
            return m_Checker != null && m_Checker.IsFinished();
        }

        /// <summary>Gives the reward; MainTaskMgr.ClaimReward saves the claim.</summary>
        public void ClaimReward()
        {
            if (m_RewardHandler != null)
            {
                m_RewardHandler.OnRewardClaimed();
            }
        }

        private static T Create<T>(string className) where T : class
        {
            var type = typeof(TaskItem).Assembly.GetType("SydaTia.Game." + className);
            if (type == null || !typeof(T).IsAssignableFrom(type))
            {
                Log.e("TaskItem: unknown class " + className);
                return null;
            }
            return (T)Activator.CreateInstance(type);
        }
    }
}
