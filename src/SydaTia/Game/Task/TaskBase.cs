using System;
using System.Globalization;
using Ixberex;

namespace SydaTia.Game
{
    public interface IConditionChecker
    {
        void Init(string targetValue);
        bool IsFinished();
        string GetCurrentValue();
        string GetTargetValue();
    }

    public interface IRewardHandler
    {
        void Init(string rewardValue);
        void OnRewardClaimed();
    }

    /// <summary>
    /// A task condition with a target value of type T, read from the table's text.
    /// </summary>
    public abstract class ConditionCheckerBase<T> : IConditionChecker
    {
        protected T m_TargetValue;

        public virtual void Init(string targetValue)
        {
            m_TargetValue = (T)Convert.ChangeType(targetValue, typeof(T), CultureInfo.InvariantCulture);
        }

        public abstract bool IsFinished();

        public abstract string GetCurrentValue();

        public abstract string GetTargetValue();
    }

    /// <summary>
    /// A task reward of type T, read from the table's text into m_Value.
    /// </summary>
    public abstract class RewardHandlerBase<T> : IRewardHandler
    {
        protected T m_Value;

        public virtual void Init(string rewardValue)
        {
            m_Value = (T)Convert.ChangeType(rewardValue, typeof(T), CultureInfo.InvariantCulture);
        }

        public virtual void OnRewardClaimed()
        {
            Log.i(GetType().Name + " reward claimed: " + m_Value);
        }
    }
}
