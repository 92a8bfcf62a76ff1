/*
 * Holds a hair's root colour and per-vertex colours. Clone either copies a hair's current vertex
 * colours out of the shared hair renderer (serialize) or writes stored colours, or else the
 * root-to-tip gradient, back into that renderer while returning a copy. A hair's vertices occupy a
 * range starting at its line renderer's indexOffset, two per line point.
 * SerializedGradientColorKey is a plain serializable copy of a gradient colour key that can be
 * turned back into one.
 */
using UnityEngine;

[System.Serializable]
public class HairColor
{
    public Gradient rootToTipGradient;
    public GradientColorKey[] rootToTipColorKeys;
    public SerializedGradientColorKey[] serializedRootToTipColorKeys;
    public Color32 rootColor;
    public Color32[] meshColors;

    public HairColor() { }

    public HairColor(Color32 hairRootColor, Gradient rootToTipGradient, float hairVariance)
    {
        rootColor = hairRootColor;

    }

    public HairColor Clone(Hair hair, bool serialize = false)
    {
        HairColor hairColor = new HairColor();

        int indexOffset = hair.customLineRenderer.indexOffset;
        // Two vertices per line point: a hair with 10 points and indexOffset 40 spans entries 40
        // to 59, so endIndex is 60.
        int endIndex = indexOffset + hair.customLineRenderer.vertexCount * 2;

        if (serialize)
        {
            hairColor.meshColors = new Color32[endIndex - indexOffset];
            for (int i = 0; i < hairColor.meshColors.Length; i++)
            {
                hairColor.meshColors[i] = hair.customLineRenderer.hairRenderer.colors[indexOffset + i];
            }
        }
        else
        {
            if (meshColors != null && meshColors.Length > 0)
            {
                // The clone shares this array rather than copying it. The first vertex pair takes
                // the colours of the second pair before writing, so the array needs at least four
                // entries.
                hairColor.meshColors = meshColors;
                meshColors[0] = meshColors[2];
                meshColors[1] = meshColors[3];
                for (int i = 0; i < meshColors.Length; i++)
                {
                    hair.customLineRenderer.hairRenderer.colors[indexOffset + i] = meshColors[i];
                }

            }
            else
            {
                hairColor.rootToTipGradient = new Gradient();
                hairColor.rootToTipGradient.SetKeys(rootToTipGradient.colorKeys,rootToTipGradient.alphaKeys);

                int length = endIndex - indexOffset;
                for (int i = 0; i < length; i++)
                {
                    // Colour is sampled at i / length, so with 20 vertices the last one samples
                    // 0.95.
                    hair.customLineRenderer.hairRenderer.colors[indexOffset + i] = rootToTipGradient.Evaluate((float)i / length);
                }
            }
        }
        hairColor.rootColor = rootColor;

        return hairColor;
    }
    
}

[System.Serializable]
public class SerializedGradientColorKey
{
    public Color color;
    public float time;

    public SerializedGradientColorKey(Color color, float time)
    {
        this.color = color;
        this.time = time;
    }

    public SerializedGradientColorKey(GradientColorKey gradientColorKey)
    {
        color = gradientColorKey.color;
        time = gradientColorKey.time;
    }

    public SerializedGradientColorKey Clone()
    {
        return new SerializedGradientColorKey(color, time);
    }

    public GradientColorKey CloneAsGradientColorKey()
    {
        return new GradientColorKey(color, time);
    }
}
