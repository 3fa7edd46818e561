/// <summary>
/// Numbers of the string table's texts that code reads by name, as Localization.Get((int)id).
/// </summary>
public enum TextID
{
    /// <summary>Hours {0}, minutes {1}, seconds {2} offline.</summary>
    离线时间格式 = 301,

    /// <summary>The offline income has reached its limit.</summary>
    离线收益已达上限__游戏主界面 = 302,

    /// <summary>The holiday manager adds no more than 1 hour: {0} h {1} min {2} s.</summary>
    假期管理员离线上限额外增加不超过_1小时_游戏主界面 = 303,

    /// <summary>The holiday manager adds {0} h {1} min {2} s (1 hour or more).</summary>
    假期管理员离线上限额外增加_1小时_游戏主界面 = 304,

    /// <summary>You can be offline again for {0} h {1} min {2} s and claim.</summary>
    你可以再次离线_XX小时XX分钟XX秒领取_X_游戏主界面 = 305,

    /// <summary>The manager's offline description, from the offline time {0} and the manager's time {1}.</summary>
    管理员离线_描述_游戏主界面 = 306,

    /// <summary>The manager's longest claim: {0} h {1} min {2} s.</summary>
    管理员最大领取时长_X小时_游戏主界面 = 307,

    /// <summary>The manager's income per hour: {0}.</summary>
    管理员每小时收入_XX_游戏主界面 = 308,

    /// <summary>The offline income could not be read; try again later.</summary>
    离线收益读取错误_请稍后重试_ = 309,
}
