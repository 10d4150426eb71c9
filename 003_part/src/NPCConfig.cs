/// <summary>
/// Defaults for NPC car spawning: car data, spawn and destroy distances, count cap, interval.
/// </summary>
public class NPCConfig
{
    public CarSetting CarPresetSetting;
    public string[] CarDataNames;
    public float SpawnDistance = 100;
    public float DestroyDistance = 15;
    public int CountMax = 5;
    public float SpawnIntervalDuration = 1;
}
