using System;
using UnityEngine;

// Voice asset of a character: the voice line per reaction, the entry footsteps and the photo pose lines.
public class CharacterVoice : ScriptableObject
{
	[Serializable]
	public class AudioEvent
	{
		public CharacterReactionType reactionType;
		public SAEffect audio;
	}

	public AudioEvent[] audioEvents = new AudioEvent[0];
	public CharacterTimedSoundEffects entrySoundEffects;
	public CharacterPhotoPoseVoices photoPoseVoices;
}
