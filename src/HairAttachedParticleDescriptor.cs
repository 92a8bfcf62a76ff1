// What kind of sprite a tool pins to strands (foam, shampoo) and where its sprites sit in a square atlas.
using System;
using UnityEngine;

[Serializable]
public class HairAttachedParticleDescriptor
{
	public HairAttachedParticleType particleType;
	public int totalSpritesInTexture = 16;
	public int spriteStart;
	public int spriteCount = 1;
	public float size = 0.1f;

	public void Init()
	{
		totalSpritesInTexture = Mathf.Max(1, totalSpritesInTexture);
		spriteStart = Mathf.Clamp(spriteStart, 0, totalSpritesInTexture - 1);
		spriteCount = Mathf.Clamp(spriteCount, 1, totalSpritesInTexture - spriteStart);
	}
}
