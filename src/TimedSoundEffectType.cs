// The character's timed sound effects (AudioHub sounds).
public enum TimedSoundEffectType
{
	Footstep,
	Jump,
	Land,
	Sit
}
