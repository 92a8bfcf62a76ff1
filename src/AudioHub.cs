using System;

// The salon's shared sound effects: the character's steps, jumps and sitting, and hair popping.
[Serializable]
public class AudioHub {
	public SAEffect footstepSounds;
	public SAEffect jumpSound;
	public SAEffect landingSound;
	public SAEffect sitSound;
	public SAEffect popHair;
	public SAEffect unPopHair;
}
