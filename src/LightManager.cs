/*
 * Sets two global shader vectors every tick from the station drag position: a shadow offset and a
 * light position pushed sideways. Setup must run before Tick because it caches the shader property
 * IDs, the two offset curves and the character instance.
 */
using UnityEngine;
using System;

[Serializable]
public class LightManager : SubComponent
{
	public Transform lightTrans;
	public Vector3 shadowOffset;
	
	private Character _character;
	private int _lightPosID;
	private int _shadowOffsetID;
	private AnimationCurve _lightOffsetCurve;
	private AnimationCurve _highlightOffsetCurve;
	private bool _applyShadowOffsetFix = true;
	
	public override void Setup()
	{
		_lightPosID = UnityEngine.Shader.PropertyToID("hs3_lightPosition");
		_shadowOffsetID = UnityEngine.Shader.PropertyToID("hs3_shadowOffset");
		_lightOffsetCurve = Game.Instance.curveManager.lightOffset;
		_highlightOffsetCurve = Game.Instance.curveManager.hairHighlightOffset;

		_character = Game.Instance.characterManager.characterInstance;

		// Apply the fix if time is passed 2 seconds
		_applyShadowOffsetFix = true;
	}
	
	public override void Tick()
	{
		float t = Game.Instance.stationManager.stationDragging.GetRelativePosition();
		float xpositionDif = _character.transform.position.x - _character.characterRootPos.x;

		// Remove the fix if it is 0
		if(_applyShadowOffsetFix && Time.time > 2f && Mathf.Approximately(xpositionDif,0f))
			_applyShadowOffsetFix = false;
		
		if(!_applyShadowOffsetFix)
			xpositionDif = 0;

		float lightOffset = _lightOffsetCurve.Evaluate(t);
		
		// The curve value is mapped from -1..1 to 0..1, so a value of 1 gives x = -0.06, -1 gives
		// 0.06 and 0 gives 0.
		shadowOffset.x = Mathf.LerpUnclamped(0.06f,-0.06f, lightOffset*0.5f + 0.5f);
		// y depends on the magnitude only: 0 gives -0.09 and ±1 gives 0.
		shadowOffset.y = Mathf.LerpUnclamped(-0.09f,0f, Mathf.Abs(lightOffset));
		// Lerp clamps its input, so a difference of 0 or less gives 1, 0.05 gives 0.5, and 0.1 or
		// more gives 0.
		shadowOffset.z = Mathf.Lerp(1,0, xpositionDif*10);
		UnityEngine.Shader.SetGlobalVector(_shadowOffsetID, shadowOffset);

		float highlightOffset = _highlightOffsetCurve.Evaluate(t);
		Vector3 offpos = lightTrans.position;
		// Same -1..1 to 0..1 mapping: a highlight value of -1 moves the light 5 units left and 1
		// moves it 5 units right of lightTrans.
		offpos.x += Mathf.LerpUnclamped(-5f,5, highlightOffset*0.5f + 0.5f);
		UnityEngine.Shader.SetGlobalVector(_lightPosID, offpos);		
	}
}
