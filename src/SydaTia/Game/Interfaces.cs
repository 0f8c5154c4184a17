namespace SydaTia.Game
{
    /// <summary>
    /// Match rule of a grid; no grid uses one yet.
    /// </summary>
    public interface IMatchChecker
    {
    }

    public interface IMgr
    {
        void Init();
        void Update();
    }

    /// <summary>
    /// A play mode; GameWorldMgr ends the live one before starting another.
    /// </summary>
    public interface IPlayModeMgr
    {
        void Init();
        void StartPlay();
        void EndPlay();
        void OnLevelFinished();
    }

    public interface IMainTaskObserver
    {
        void OnTaskStateChanged(TaskItem task);
    }
}
