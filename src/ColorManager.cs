using UnityEngine;
using System;

[Serializable]
public class ColorManager : SubComponent {

	/// <summary>
	/// Color Paint struct. Just a data container to be able to organize it in the inspector.
	/// </summary>
	[Serializable]
	public class ColorPaint {
		/// <summary>
		/// The name of the color, for debugging/organizational purposes only.
		/// </summary>
		public string name = "NAME_OF_COLOR";
		/// <summary>
		/// The root-to-tip gradient.
		/// </summary>
		public Gradient rootToTipGradient;
	}


	public ColorManager.ColorPaint[] colorPaints;

	[NonSerialized]
	public int selectedColorPaintIndex;
	public ColorManager.ColorPaint selectedColor {
		// Has no bounds check. colorPaints needs at least one entry, because the index starts at
		// 0.
		get {return colorPaints[selectedColorPaintIndex];}
	}

	// Use this for initialization
	public override void Setup () {
		// Seeds the shared gradient from the selected paint. SelectColor later replaces it without
		// changing selectedColorPaintIndex.
		SharedGameState.Instance.activeColorGradient = selectedColor.rootToTipGradient;
	}

	//external api called by UI

	/// <summary>
	/// Selects the color function called by UI.
	/// </summary>
	/// <param name="gradient">Gradient.</param>
	public void SelectColor(Gradient gradient) {
		SharedGameState.Instance.activeColorGradient = gradient;
	}
}
