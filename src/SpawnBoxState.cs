/// <summary>
/// 生成卡牌状态抽象类
/// </summary>
public abstract class ISpawnBoxState
{
    /// <summary>
    /// 状态容器
    /// </summary>
    protected SpawnBoxStateContent SpawnBoxStateContentScript;

    /// <summary>
    /// 抽象方法
    /// </summary>
    public abstract void StateWork();

    /// <summary>
    /// Every state keeps the shared content so it can swap in its successor through SetState.
    /// </summary>
    public ISpawnBoxState(SpawnBoxStateContent spawnBoxStateContent)
    {
        SpawnBoxStateContentScript = spawnBoxStateContent;
    }
}

/// <summary>
/// 生成卡牌更新状态类
/// </summary>
public class SpawnBoxUpdateState : ISpawnBoxState
{
    /// <summary>
    /// Entering the counting state switches the button back to its timer display.
    /// </summary>
    public SpawnBoxUpdateState(SpawnBoxStateContent spawnBoxStateContent) : base(spawnBoxStateContent)
    {
        SpawnBoxStateContentScript = spawnBoxStateContent;
        SpawnBox.Instance.ShowFull(false);
    }

    /// <summary>
    /// 方法
    /// </summary>
    public override void StateWork()
    {
        // Counts down by the frame time, then caps the timer at SpawnTime; for example, 8 s left
        // becomes 5 s if SpawnTime drops to 5.
        SpawnBox.Instance.SpawnTimer -= UnityEngine.Time.deltaTime;
        if(SpawnBox.Instance.SpawnTimer>PlayerPrefsManager.SpawnTime)
        {
            SpawnBox.Instance.SpawnTimer = PlayerPrefsManager.SpawnTime;
        }
        // At zero the timer is clamped and CheckGround picks the next state. A state set later in
        // this call replaces any set earlier, and the new state runs from the next frame.
        if(SpawnBox.Instance.SpawnTimer <= 0f)
        {
            SpawnBox.Instance.SpawnTimer = 0f;
            CheckGround();
        }
        CheckGround();
        // If no stand is free, the machine moves to the stop state even before the countdown ends.
        if(!SpawnBox.Instance.CheckStandHasEmpty(1))
        {
            SpawnBoxStateContentScript.SetState(new SpawnBoxStopState(SpawnBoxStateContentScript));
        }
    }

    /// <summary>
    /// 时间是否到达
    /// </summary>
    private void CheckGround()
    {
        if(SpawnBox.Instance.SpawnTimer <= 0f)
        {
            if (SpawnBox.Instance.CheckStandHasEmpty(1))
            {
                // Spawning happens inside the SpawnBoxDoSpawnState constructor, so the box appears
                // during this SetState call, not on a later frame.
                SpawnBoxStateContentScript.SetState(new SpawnBoxDoSpawnState(SpawnBoxStateContentScript));
            }
            else
            {
                SpawnBoxStateContentScript.SetState(new SpawnBoxStopState(SpawnBoxStateContentScript));
            }
        }
    }
}

/// <summary>
/// 生成卡牌实例化状态类
/// </summary>
public class SpawnBoxDoSpawnState : ISpawnBoxState
{
    /// <summary>
    /// Spawns one box, resets the countdown to the full SpawnTime and restores the timer display as
    /// soon as it is created.
    /// </summary>
    public SpawnBoxDoSpawnState(SpawnBoxStateContent spawnBoxStateContent) : base(spawnBoxStateContent)
    {
        SpawnBoxStateContentScript = spawnBoxStateContent;
        SpawnBox.Instance.CloneBox();
        SpawnBox.Instance.SpawnTimer = PlayerPrefsManager.SpawnTime;
        SpawnBox.Instance.ShowFull(false);
    }

    /// <summary>
    /// Lasts a single frame: it returns to counting if a stand is still free, otherwise it stops.
    /// </summary>
    public override void StateWork()
    {
        if (SpawnBox.Instance.CheckStandHasEmpty(1))
        {
            SpawnBoxStateContentScript.SetState(new SpawnBoxUpdateState(SpawnBoxStateContentScript));
        }
        else
        {
            SpawnBoxStateContentScript.SetState(new SpawnBoxStopState(SpawnBoxStateContentScript));
        }
    }
}


/// <summary>
/// 生成卡牌停止状态类
/// </summary>
public class SpawnBoxStopState : ISpawnBoxState
{

    /// <summary>
    /// Entering the stop state refills the timer and shows the full marker.
    /// </summary>
    public SpawnBoxStopState(SpawnBoxStateContent spawnBoxStateContent) : base(spawnBoxStateContent)
    {
        SpawnBoxStateContentScript = spawnBoxStateContent;
        SpawnBox.Instance.SpawnTimer = PlayerPrefsManager.SpawnTime;
        SpawnBox.Instance.ShowFull(true);
    }

    /// <summary>
    /// Polls every frame and resumes counting as soon as any stand becomes free; the timer then
    /// restarts from the full SpawnTime.
    /// </summary>
    public override void StateWork()
    {
        if (SpawnBox.Instance.CheckStandHasEmpty(1))
        {
            SpawnBoxStateContentScript.SetState(new SpawnBoxUpdateState(SpawnBoxStateContentScript));
        }
    }
}
