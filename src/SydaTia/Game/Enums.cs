namespace SydaTia.Game
{
    /// <summary>
    /// Screens of the game; UIMgr opens the prefab UI/&lt;name&gt;.
    /// </summary>
    public enum UIID
    {
        MainGamePanel,
        ClassicModeGamePanel,
        ClassicModeHandAnimPanel,
        ClassicModeSuccessPanel,
        ClassicModeFailPanel,
        ClassicModeCheckCard,
        ClassicModeGetPropPanel,
        ClassicModePausePanel,
        ModeLevelCompletePanel,
        RedPackResultPanel,
        GetBonusPanel,
        WithdrawPanel,
        MoneyDetailPanel,
        CubeModeGamePanel,
        ContinueGamePanel,
        PausePanel,
        GameOverPanel,
        CubeModeRevivePanel,
        CubeModeToolPanel,
        ToolCountLackPanel,
        CubeModeToolUsingPanel,
        P_ReAdverTip,
        UIClipPanel,
    }

    /// <summary>
    /// Game events. They start at 1; CreditEventID starts at 1000, so the two never share a key.
    /// </summary>
    public enum EventID
    {
        OnAddScore = 1,
        OnSpawnScoreItem,
        OnShowCheerSpine,
        OnChangePropItemTapped,
        OnClassicModeGameRestart,
        OnClassicModeNextLevel,
        OnClassicModeRefreshPropCount,
        OnShowToolTips,
        OnAddCubeModeScore,
        OnHammerToolCountChange,
        OnChangeToolCountChange,
        OnDayRefresh,
    }

    /// <summary>
    /// Classic mode uses 1..5, cube mode 1..6; Black is an empty cube cell, Boom a piece that cannot be placed.
    /// </summary>
    public enum GridItemType
    {
        None = 0,
        Yellow = 1,
        Red = 2,
        Green = 3,
        Blue = 4,
        Purple = 5,
        Cyan = 6,
        Black = 7,
        Boom = 8,
    }

    public enum CubeType
    {
        _1x1,
        _1x2,
        _1x3,
        _1x4,
        _1x5,
        _2x2,
        _3x3,
        _2_2_corner,
        _2_3_corner,
        _3_3_corner,
        _Z,
        _T,
    }

    public enum GamePlayMode
    {
        ClassicMode,
        CubeMode,
    }
}
