/// <summary>
/// Combo rules: a combo level cap and the collision cooldown window.
/// </summary>
public class RuleConfig
{
    public int ComboLevelMax = 4;
    public float ComboCDDuration = 2; // 两次碰撞的最长间隔(秒)
}
