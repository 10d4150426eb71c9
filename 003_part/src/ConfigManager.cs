/// <summary>
/// Singleton holder exposing one shared NPCConfig, which starts with its field defaults.
/// </summary>
public class ConfigManager : TSingleton<ConfigManager>
{
    public NPCConfig NPCCfg = new NPCConfig();
}
