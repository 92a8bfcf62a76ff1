/*
 * Copies pixels between Texture2D objects on the CPU: nearest-neighbour resizing of a whole image,
 * and placing a source image at an offset, clipped to the destination, with optional alpha
 * blending. The Texture2D overloads read the source's Color32 pixels and forward to the array
 * overloads, which do the work. Each method writes back with SetPixels32 and Apply and returns the
 * destination it was given.
 */
using UnityEngine;

public class TextureBlitter 
{
	public static Texture2D PointResize(Texture2D destination, Texture2D source)
	{
		return PointResize(destination, source.GetPixels32 (), source.width, source.height);
	}
	
	public static Texture2D PointResize(Texture2D destination, Color32[] sourcePixels, int sourceWidth, int sourceHeight)
	{
		Color32[] destPixels = destination.GetPixels32();
		
		// Source-to-destination size ratio; e.g. a 64-wide source resized to 16 wide gives 4, so
		// destination column 3 samples source column 12.
		float convX = (float)sourceWidth / destination.width;
		float convY = (float)sourceHeight / destination.height;
		
		for(int y = 0; y < destination.height; y ++)
		{
			int cY = Mathf.FloorToInt(y * convY);
			for(int x = 0; x < destination.width; x ++)
			{
				int cX = Mathf.FloorToInt(x * convX);
				destPixels[x + (y * destination.width)] = sourcePixels[cX + (cY * sourceWidth)];
			}
		}
		
		destination.SetPixels32(destPixels);
		destination.Apply();
		
		return destination;
	}
	
	public static Texture2D Blit(Texture2D destination, Texture2D source, int destinationX, int destinationY, bool useAlpha = true)
	{
		 return Blit (destination, source.GetPixels32 (), source.width, source.height, destinationX, destinationY, useAlpha);
	}
	
	public static Texture2D Blit(Texture2D destination, Color32[] sourcePixels, int sourceWidth, int sourceHeight, int destinationX, int destinationY, bool useAlpha = true)
	{
		int pixelsXBegin = 0;
		int pixelsYBegin = 0;
		int pixelsXEnd = sourceWidth;
		int pixelsYEnd = sourceHeight;
		
		// Clip the source rectangle to the destination: a negative offset skips that many leading
		// source columns, and overhang past the right edge trims the end; e.g. width 10 at
		// destinationX -3 reads source columns 3 to 9.
		pixelsXBegin 	= (destinationX < 0) ? -destinationX : pixelsXBegin;
		pixelsXEnd 		= (destinationX + pixelsXEnd > destination.width) ? pixelsXEnd - (destinationX + pixelsXEnd - destination.width) : pixelsXEnd;
		
		pixelsYBegin 	= (destinationY < 0) ? -destinationY : pixelsYBegin;
		pixelsYEnd 		= (destinationY + pixelsYEnd > destination.height) ? pixelsYEnd - (destinationY + pixelsYEnd - destination.height) : pixelsYEnd;
		
		// Clamped only after the begin offsets above were taken from the original negative values.
		destinationX = (destinationX < 0) ? 0 : destinationX;
		destinationY = (destinationY < 0) ? 0 : destinationY;
		
		// Returns the destination unchanged when the clipped rectangle starts past the source or
		// lands outside the destination.
		if(pixelsXBegin >= sourceWidth ||
			pixelsYBegin >= sourceHeight ||
			destinationX + pixelsXEnd - pixelsXBegin > destination.width ||
			destinationY + pixelsYEnd - pixelsYBegin > destination.height ||
			pixelsXEnd < 0 || pixelsYEnd < 0) return destination;
		
		int xCount = pixelsXEnd - pixelsXBegin;
		int yCount = pixelsYEnd - pixelsYBegin;
		
		Color32[] blitPixels = new Color32[xCount * yCount];
		
		if(useAlpha)
		{
			Color32[] destinationPixels = destination.GetPixels32();
			
			for(int y = pixelsYBegin; y < pixelsYEnd; y ++)
			{
				for(int x = pixelsXBegin; x < pixelsXEnd; x ++)
				{
					int sourceIndex = (y * sourceWidth) + x;
					int localIndex = ((y - pixelsYBegin) * xCount) + (x - pixelsXBegin);
					int destinationIndex = ((destinationY + y - pixelsYBegin) * destination.width) + (destinationX + x - pixelsXBegin);
					
					// Blends each channel by source alpha; e.g. alpha 128 is about 0.5, so red 200
					// over 100 gives 150. The result's alpha is always 255.
					float sAlpha = sourcePixels[sourceIndex].a/255f;
					
					int blitredR = (int)(sourcePixels[sourceIndex].r * sAlpha + destinationPixels[destinationIndex].r * (1.0f - sAlpha));
					int blitredG = (int)(sourcePixels[sourceIndex].g * sAlpha + destinationPixels[destinationIndex].g * (1.0f - sAlpha));
					int blitredB = (int)(sourcePixels[sourceIndex].b * sAlpha + destinationPixels[destinationIndex].b * (1.0f - sAlpha));
					
					byte r = (byte)Mathf.Clamp(blitredR, 0, 255);
					byte g = (byte)Mathf.Clamp(blitredG, 0, 255);
					byte b = (byte)Mathf.Clamp(blitredB, 0, 255);
					
					Color32 newCol = new Color32(r, g, b, 255);
					
					blitPixels[localIndex] = newCol;
				}	
			}
		}
		else
		{
			// Without blending, source pixels replace the destination's outright, alpha included.
			for(int y = pixelsYBegin; y < pixelsYEnd; y ++)
			{
				for(int x = pixelsXBegin; x < pixelsXEnd; x ++)
				{
					int sourceIndex = (y * sourceWidth) + x;
					int localIndex = ((y - pixelsYBegin) * xCount) + (x - pixelsXBegin);

					
					blitPixels[localIndex] = sourcePixels[sourceIndex];
				}	
			}
		}
		
		// Writes only the clipped rectangle, leaving the rest of the destination as it was.
		destination.SetPixels32(destinationX, destinationY, xCount, yCount, blitPixels);
		destination.Apply();
		
		return destination;
	}
}
