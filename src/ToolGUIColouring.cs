/*
 * Gives one spray-can button its paint size. Pressing the button, or animating it as selected,
 * pushes that size into the paint tool that Setup looks up. The button counts as selected only
 * while the paint tool's size matches its own.
 */
using UnityEngine;

public class ToolGUIColouring : ToolGUI {
	#region Variables and properties

	public PaintSizeType paintSize;
	public SAEffect canSelectSound;
	public SAEffect canUnselectSound;

	[System.NonSerialized] ToolPaint _toolPaint;
    float _lastTimePlayedUnselectSound;

    #endregion

    public override void Setup () {
		base.Setup ();

		// this is so the innactive can knows where to spray paint
		_toolPaint = (_toolManager.ToolTypeToTool(ToolType.Paint) as ToolPaint);
	}

	public override void Press (STTouch touch) {
		// The select sound plays only when the press actually changes the size.
		if(touch != null && _toolPaint.paintSize != paintSize) {
			AudioManager.PlayEffect(canSelectSound, AudioManager.GetPan(touch.Position.x));
		}
		SetSpraySize();
		base.Press (touch);
	}

    protected override void AnimateSelectGUI() {
        SetSpraySize();
        base.AnimateSelectGUI();
    }

    protected override void AnimateUnselectGUI() {
        // Limits the unselect sound to once per 0.4 seconds, panned left for the small can and
        // right otherwise.
        if (UnityEngine.Time.time > _lastTimePlayedUnselectSound + 0.4f)
        {
            AudioManager.PlayEffect(canUnselectSound, paintSize == PaintSizeType.Small ? -0.4f : 0.4f);
            _lastTimePlayedUnselectSound = UnityEngine.Time.time;
        }
        base.AnimateUnselectGUI();
    }

    public override bool IsSelectedTool(ToolType type) {
		return type == tool && (_toolPaint.paintSize == paintSize);
	}

    void SetSpraySize()
    {
        _toolPaint.SetPaintSize(paintSize);
    }
}
