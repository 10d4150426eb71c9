/// <summary>
/// 状态基类，由StateMachine切换与更新
/// </summary>
public class State
{
    /// <summary>
    /// Empty here, so a subclass overrides only the hooks it needs.
    /// </summary>
    public virtual void Enter()
    {
    }

    public virtual void Exit()
    {
    }

    public virtual void Update()
    {
    }
}
