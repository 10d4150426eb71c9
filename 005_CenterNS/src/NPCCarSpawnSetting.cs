/// <summary>
/// Holds NPC traffic spawn options with their defaults. Clone copies every field from another
/// instance into this one, overwriting the receiver instead of returning a new object.
/// </summary>
public class NPCCarSpawnSetting
{
	public bool OneWay = true;
	public float Interval = 50.0f;
	public float ReverseInterval = 100.0f;
	public float NpcAIChangeLaneTime = 1.5f;

	public float ReverseSpeedMax = 50.0f;
	public float NpcTrafficSpeedMax = 50.0f;
	public float NpcExtRacingSpeedMax = 70.0f;

	public void Clone(NPCCarSpawnSetting setting)
	{
		OneWay = setting.OneWay;
		Interval = setting.Interval;
		ReverseInterval = setting.ReverseInterval;
		NpcAIChangeLaneTime = setting.NpcAIChangeLaneTime;
		
		ReverseSpeedMax = setting.ReverseSpeedMax;
		NpcTrafficSpeedMax = setting.NpcTrafficSpeedMax;
		NpcExtRacingSpeedMax = setting.NpcExtRacingSpeedMax;
	}
}
