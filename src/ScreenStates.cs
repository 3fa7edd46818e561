/// <summary>
/// The names of the screen states, menus and message boxes.
/// </summary>
public static class ScreenStates
{
    /// <summary>
    /// Each value spells its own field name. Names are matched as exact, case-sensitive strings, so
    /// a misspelt name becomes a separate state with no handlers.
    /// </summary>
    public const string MainMenu = "MainMenu";
    public const string FloorMenu = "FloorMenu";
    public const string CharacterMenu = "CharacterMenu";
    public const string MapMenu = "MapMenu";
    public const string NewsMenu = "NewsMenu";
    public const string BuildProgressMenu = "BuildProgressMenu";
    /// <summary>
    /// From here on the names end in MessageBox, the kind of name MessageBoxManager keys its stack,
    /// arguments and hooks by; a box opened there covers the one below it until it is closed.
    /// </summary>
    public const string MaskMessageBox = "MaskMessageBox";
    public const string LoadingMessageBox = "LoadingMessageBox";
    public const string BattlePathMessageBox = "BattlePathMessageBox";
    public const string BuildingDescMessageBox = "BuildingDescMessageBox";
    public const string ComingSoonMessageBox = "ComingSoonMessageBox";
    public const string DoubleIncomeMessageBox = "DoubleIncomeMessageBox";
    public const string EvacuateMessageBox = "EvacuateMessageBox";
    public const string FreeGoodsMessageBox = "FreeGoodsMessageBox";
    public const string InterstitialAdsMessageBox = "InterstitialAdsMessageBox";
    public const string NewMemberMessageBox = "NewMemberMessageBox";
    public const string OfflineIncomeMessageBox = "OfflineIncomeMessageBox";
    public const string RewardMessageBox = "RewardMessageBox";
    public const string SettingMessageBox = "SettingMessageBox";
    public const string SystemUnlockMessageBox = "SystemUnlockMessageBox";
    public const string TutorialHintMessageBox = "TutorialHintMessageBox";
    public const string UnlockDetailMessageBox = "UnlockDetailMessageBox";

    /// <summary>
    /// Arguments for the boxes whose view binds its own model and needs none.
    /// </summary>
    public static readonly MessageBoxManager.MessageBoxArgs DummyMsgboxArgs = new MessageBoxManager.MessageBoxArgs();
}
