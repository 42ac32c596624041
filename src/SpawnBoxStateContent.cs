/// <summary>
/// 状态容器
/// </summary>
public class SpawnBoxStateContent
{
    /// <summary>
    /// 生成卡牌状态对象
    /// </summary>
    private ISpawnBoxState SpawnBoxStateScript;

    /// <summary>
    /// Always starts in the update state, whose constructor clears the full indicator.
    /// </summary>
    public SpawnBoxStateContent()
    {
        SpawnBoxStateScript = new SpawnBoxUpdateState(this);
    }

    /// <summary>
    /// 状态执行
    /// </summary>
    public void StateWork()
    {
        SpawnBoxStateScript.StateWork();
    }

    /// <summary>
    /// 转换状态
    /// </summary>
    public void SetState(ISpawnBoxState spawnBoxState)
    {
        SpawnBoxStateScript = spawnBoxState;
    }

}
