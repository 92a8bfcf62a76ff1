// A touch's state in the frame: Press on its first frame, Hold while down, Release on its last frame.
public enum STTouchState
{
	Press,
	Hold,
	Release,
	/// <summary>
	/// An alias with the same value as Press, so a check against either one matches both.
	/// </summary>
	Start = Press
}
