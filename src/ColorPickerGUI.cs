/*
 * Turns a two-row grid of twelve gradient columns into sampled colors. Init must run first, so the
 * rainbow section replaces the slot at its own row and column. SampleColorAt then picks the row's
 * array and the column's section, and blends that section's gradients at the given time and
 * vertical position. GetStartingColor returns a preset cell or, if none are set, a random one.
 */
using System;
using UnityEngine;

public class ColorPickerGUI : MonoBehaviour
{
    public ColorPickerRainbowSection rainbowSection;
    public ColorPickerStartingColor[] startingColors;

    public ColorPickerSection[] colorSectionsTop = new ColorPickerSection[12];
    public ColorPickerSection[] colorSectionsBottom = new ColorPickerSection[12];

    public void Init()
    {
        // Row 0 selects the top array; any other row value goes to the bottom array.
        ColorPickerSection[] sections = rainbowSection.rowPos == 0 ? colorSectionsTop : colorSectionsBottom;
        sections[rainbowSection.columnPos] = rainbowSection;
    }

    public Color SampleColorAt(int columnPos, int rowPos, float topToBottomPercentage, float time)
    {
        ColorPickerSection[] sections = rowPos == 0 ? colorSectionsTop : colorSectionsBottom;

        return sections[columnPos].SampleAt(topToBottomPercentage, time);
    }

    public ColorPickerStartingColor GetStartingColor()
    {
        ColorPickerStartingColor startingColor;

        if (startingColors.Length > 0)
        {
            startingColor = startingColors[UnityEngine.Random.Range(0, startingColors.Length)];
        }
        else
        {
            // Integer Random.Range excludes its maximum, so the row is 0 or 1 and the column is 0
            // to 11, one of the twelve slots.
            startingColor = new ColorPickerStartingColor
            {
                rowPos = UnityEngine.Random.Range(0, 2),
                columnPos = UnityEngine.Random.Range(0, 12),
                topToBottomPercentage = UnityEngine.Random.Range(0f, 1f)
            };
        }

        return startingColor;
    }
}

[Serializable]
public class ColorPickerStartingColor
{
    [Range(0, 1)]
    public int rowPos;

    [Range(0, 11)]
    public int columnPos;

    [Range(0, 1)]
    public float topToBottomPercentage;
}

[Serializable]
public class ColorPickerSection
{
    public Gradient gradientTop;
    public Gradient gradientBottom;

    public virtual Color SampleAt(float topToBottomLerp, float time)
    {
        return Color.Lerp(gradientTop.Evaluate(time), gradientBottom.Evaluate(time), topToBottomLerp);
    }
}

[Serializable]
public sealed class ColorPickerRainbowSection : ColorPickerSection
{
    public int rowPos;
    public int columnPos;

    public Gradient[] topToBottomGradients;

    public override Color SampleAt(float topToBottomLerp, float time)
    {
        // Splits 0..1 into equal bands between adjacent gradients: with 3 gradients, sectionSize
        // is 0.5, and 0.75 gives i = 1 and subLerp = 0.5.
        float sectionSize = 1f / (topToBottomGradients.Length - 1);

        int i = Mathf.FloorToInt(topToBottomLerp / sectionSize);

        float subLerp = (topToBottomLerp - i * sectionSize) / sectionSize;

        // An input of exactly 1 puts i on the last gradient, which has no successor, so it steps
        // back one and takes the end of the last band.
        if (i >= topToBottomGradients.Length - 1)
        {
            i--;
            subLerp = 1;
        }

        return Color.Lerp(
            topToBottomGradients[i].Evaluate(time),
            topToBottomGradients[i + 1].Evaluate(time),
            subLerp);
    }
}
