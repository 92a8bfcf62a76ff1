/// <summary>
/// Two accessory sound-event kinds; In is 0, so it is the default.
/// </summary>
public enum AccessorySoundEventType
{
	In,
	Out
}
