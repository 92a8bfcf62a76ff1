/*
 * Spray-paints hair with colours from the active colour gradient. For each hair, Action calls
 * Paint, which colours attached particles near the touch and blends the renderer's vertex colours
 * toward a gradient colour. The brush starts at 0.06 and widens during a stroke up to 0.4, while
 * per-pair blend progress in _colorLerpVals builds up to 1; ActionEnd resets both. SetPaintSize
 * picks a PaintSizeConfig, which supplies the spray size, sounds and particle system; it must run
 * before ActionMainThread or ActionEnd, which use that config. Init creates each config's particle
 * system.
 */
using System;
using UnityEngine;

public class ToolPaint : Tool
{
	[Header("Extra")]
	public PaintSizeConfig[] paintSizes;

	private PaintSizeConfig _currentPaintSize;

	private SAEffect _paintActionStartSound;

	private SAEffect _paintActionEndSound;

	private float _paintCurrentSize;

	private readonly float _paintStartSize = 0.06f;

	private readonly float _paintMaxSize = 0.4f;

	/// <summary>
	/// Blend progress per vertex pair, from 0 to 1. A pair stops being painted once it reaches 1,
	/// until ActionEnd clears it.
	/// </summary>
	private float[] _colorLerpVals;

	/// <summary>
	/// Phase through the gradient for the spray particle colour, wrapping back below 1.
	/// </summary>
	private float _sprayTime;

	public PaintSizeType paintSize
	{
		get;
		private set;
	}

	public override void Init()
	{
		base.Init();
		for (int i = 0; i < paintSizes.Length; i++)
		{
			PaintSizeConfig paintSizeConfig = paintSizes[i];
			paintSizeConfig.particleSystem = _particleEffectsManager.InstantiateToolParticles(paintSizeConfig.particleSystemPrefab);
		}
	}

	public override void ActionStart(STTouch touch, float deltaTime)
	{
		AudioManager.PlayEffect(_paintActionStartSound, AudioManager.GetPan(touch.Position.x));
	}

	public override void Action(ToolAction action)
	{
		Vector3 touchWorldPos = action.touchWorldPos;
		float deltaTime = action.deltaTime;
		for (int i = 0; i < character.characterHairs.hairCount; i++)
		{
			Paint(touchWorldPos, character.characterHairs.hairs[i], deltaTime);
		}
		if (_didAffectHair)
		{
			_triggerCharacterAnimationType = CharacterAnimationTriggerType.Loop;
		}
		_triggerActionSound = true;
	}

	public override void ActionMainThread(ToolAction action)
	{
		base.ActionMainThread(action);
		Debug.DrawRay(action.touchWorldPos, Vector3.up, Color.red);
		PositionParticleSystems(action.touchWorldPos);
	}

	public override void ActionEnd(STTouch touch, float deltaTime)
	{
		AudioManager.PlayEffect(_paintActionEndSound, AudioManager.GetPan(touch.Position.x));
		_triggerActionSound = false;
		// The next stroke starts with the small brush and fresh blend progress.
		_paintCurrentSize = _paintStartSize;
		if (_colorLerpVals != null)
		{
			for (int i = 0; i < _colorLerpVals.Length; i++)
			{
				_colorLerpVals[i] = 0f;
			}
		}
		character.characterAnimation.ToolReactionLoop(ToolType.None);
		if (_currentPaintSize.particleSystem.isPlaying)
		{
			_currentPaintSize.particleSystem.Stop();
		}
		if (_didAffectHair)
		{
			TriggerCharacterReactionExpression(0.3f);
		}
	}

	private void Paint(Vector3 touchWorldPos, Hair hair, float dt)
	{
		Vector3 localTouchPos = hair.trans.InverseTransformPoint(touchWorldPos);
		// Attached particles within 0.2 of the touch take the gradient's middle colour.
		Color32 color = SharedGameState.Instance.activeColorGradient.Evaluate(0.5f);
		for (int i = 0; i < hair.attachedParticles.Count; i++)
		{
			HairAttachedParticle hairAttachedParticle = hair.attachedParticles[i];
			if (Vector2.Distance(hairAttachedParticle.position, touchWorldPos) < 0.2f)
			{
				hair.attachedParticles[i].Paint(color);
			}
		}
		if (hair.customLineRenderer.isInvisible)
		{
			return;
		}
		// The array holds half the colour count, one value per vertex pair, and a size change also
		// resets the brush.
		if (_colorLerpVals == null || _colorLerpVals.Length != Mathf.CeilToInt(hair.customLineRenderer.hairRenderer.colors.Length / 2))
		{
			_colorLerpVals = new float[Mathf.CeilToInt(hair.customLineRenderer.hairRenderer.colors.Length / 2)];
			_paintCurrentSize = _paintStartSize;
		}
		int firstPaintedIndex = int.MaxValue;
		// Only hair points within the maximum size of 0.4 count, and each point closer than the
		// best so far triggers a scan of this hair's vertices.
		float closestDist = _paintMaxSize;
		int closestPointIndex = -1;
		int lastPaintedIndex = -1;
		int indexOffset = hair.customLineRenderer.indexOffset;
		// This hair's vertices run from indexOffset up to indexOffset + 2 * vertexCount in the
		// shared renderer, two per point sharing one colour, hence the step of 2.
		int endIndex = indexOffset + hair.customLineRenderer.vertexCount * 2;
		for (int j = 0; j < hair.hairPointsCount; j++)
		{
			float pointDist = Vector2.Distance(hair.p[j], localTouchPos);
			if (pointDist < closestDist)
			{
				closestDist = pointDist;
				closestPointIndex = j;
				for (int k = indexOffset; k < endIndex; k += 2)
				{
					float vertexDist = Vector2.Distance(character.characterHairs.hairRenderer.vertices[k], localTouchPos);
					if (vertexDist >= _paintCurrentSize)
					{
						continue;
					}
					int lerpIndex = Mathf.Max(k / 2 - 2, 0);
					if (_colorLerpVals[lerpIndex] < 1f)
					{
						// The gradient position runs from 0 at the root pair to 1 at the tip. With
						// vertexCount 10 the span is 20, and offsets 0 to 18 are divided by 18.
						Color gradientColor = SharedGameState.Instance.activeColorGradient.Evaluate((float)(k - indexOffset) / (endIndex - indexOffset - 2));
						// Dividing by 1 + (hairId % 4) * 0.02 darkens hairs by up to a divisor of
						// 1.06, so neighbouring hairs differ slightly.
						gradientColor /= 1f + (hair.hairId % 4) * 0.02f;
						float affectance = Game.Instance.curveManager.sprayColorAffectanceCurve.Evaluate(vertexDist / _currentPaintSize.spraySize);
						// Progress grows by 0.5 * dt, is scaled by the affectance curve at the
						// vertex distance relative to spray size, and is capped at 1.
						_colorLerpVals[lerpIndex] = Mathf.Min((_colorLerpVals[lerpIndex] + 0.5f * dt) * affectance, 1f);
						// Both vertices of the pair get the same colour.
						Color32 paintedColor = Color32.Lerp(character.characterHairs.hairRenderer.colors[k], gradientColor, _colorLerpVals[lerpIndex] / _currentPaintSize.spraySize);
						character.characterHairs.hairRenderer.colors[k] = paintedColor;
						character.characterHairs.hairRenderer.colors[k + 1] = paintedColor;
						if (firstPaintedIndex > k)
						{
							firstPaintedIndex = k;
						}
						lastPaintedIndex = k;
						_didAffectHair = true;
					}
				}
			}
		}
		// This runs once per hair per Action call, so the brush widens by 0.003 * dt for each
		// hair, up to 0.4.
		_paintCurrentSize = Mathf.Min(_paintCurrentSize + 0.003f * dt, _paintMaxSize);
		if (lastPaintedIndex >= 0)
		{
			hair.isPainted = true;
			// This is the fraction of the hair from the root to the first painted pair; for
			// example, offset 10 with 20 points per hair gives 10 / 40 = 0.25 of the length.
			float percentageOnHair = Mathf.Clamp01((float)(firstPaintedIndex - hair.customLineRenderer.indexOffset) / (2 * SharedGameState.numberOfPointsPerHair));
			hair.minLengthToRootPainted = Mathf.Min(hair.minLengthToRootPainted, percentageOnHair * hair.length);
		}
		if (closestPointIndex < 0 || lastPaintedIndex < 0)
		{
			return;
		}
		if (!hair.isBackHair)
		{
			// The root colour blend follows the root segment's direction: (1 - y) / 2 is 0 for a
			// root pointing straight up and 1 for one pointing straight down.
			Vector2 rootDirection = hair.p[1].normalized;
			float positiveLerpVal = (-rootDirection.y + 1f) * 0.5f;
			hair.UpdateRootColor(positiveLerpVal);
		}
		hair.UpdateColors();
	}

	public void SetPaintSize(PaintSizeType paintSize)
	{
		// The previous size's particles are stopped only when the size actually changes.
		if (_currentPaintSize != null && _currentPaintSize.paintSize != paintSize && _currentPaintSize.particleSystem != null)
		{
			_currentPaintSize.particleSystem.Stop();
		}
		// When no config matches, the previously selected config stays.
		for (int i = 0; i < paintSizes.Length; i++)
		{
			if (paintSizes[i].paintSize == paintSize)
			{
				_currentPaintSize = paintSizes[i];
				break;
			}
		}
		this.paintSize = _currentPaintSize.paintSize;
		_paintActionStartSound = _currentPaintSize.paintActionStartSound;
		_paintActionEndSound = _currentPaintSize.paintActionEndSound;
		toolSelectSound = _currentPaintSize.canSelectSound;
		toolActionLoopSound = _currentPaintSize.paintActionLoop;
		_selectSoundPan = _currentPaintSize.canSelectSoundPan;
	}

	private void PositionParticleSystems(Vector3 touchWorldPos)
	{
		// The phase cycles through the gradient ten times a second; at deltaTime 0.016 it moves
		// 0.16 per frame.
		_sprayTime += Game.deltaTime * 10f;
		if (_sprayTime > 1f)
		{
			_sprayTime %= 1f;
		}
		_currentPaintSize.particleSystem.SetPosition(_particleEffectsManager.WorldPositionToParticlePlane(touchWorldPos));
		if (!_currentPaintSize.particleSystem.isPlaying)
		{
			_currentPaintSize.particleSystem.Play();
		}
		// The colour is brightened by 10% before it is applied.
		Color color = SharedGameState.Instance.activeColorGradient.Evaluate(_sprayTime) * 1.1f;
		_currentPaintSize.particleSystem.SetColor(color);
	}
}

[Serializable]
public class PaintSizeConfig
{
	public PaintSizeType paintSize;

	public float spraySize;

	public SAEffect canSelectSound;

	public float canSelectSoundPan;

	public SALoop paintActionLoop;

	public SAEffect paintActionStartSound;

	public SAEffect paintActionEndSound;

	public ParticleSystem particleSystemPrefab;

	/// <summary>
	/// Created at runtime by Init and not serialized.
	/// </summary>
	[NonSerialized]
	public ToolParticleSystem particleSystem;
}
