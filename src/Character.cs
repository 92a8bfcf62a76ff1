/*
 * Runs one character's per-frame work. Setup hands this character to the renderer, accessories,
 * clothes, hair and animation. Tick updates hair. LateTick follows animation to skin hair, reorder
 * layers and move accessories and particles. HideCharacter jumps the character off the right of
 * the screen, and ShowCharacter starts a timed slide back that LateTick plays out.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class Character : MasterBehaviour
{	
	//--------------------------------------------------------------------------
	//------------------------------------------------------------- Public Vars
	//--------------------------------------------------------------------------
	[FormerlySerializedAs("loadSetup")]
	public SerializedCharacter hairVariation;
	public CharacterAnimationVariation animationVariation;
	public CharacterVoice voiceVariation;
	public Vector3 polaroidOffset;
	public GameObject characterGameObject;
	public Collider headCollider;
	
	public CharacterHairs characterHairs = new CharacterHairs();
	public CharacterAccessories characterAccessories = new CharacterAccessories();
	public CharacterAnimationSystem characterAnimation;
	public CharacterClothes characterClothes;
	public CharacterLayeredRenderer layeredRenderer = new CharacterLayeredRenderer();
	[NonSerialized]
	public Chair chair;
	//--------------------------------------------------------------------------
	//-------------------------------------------------------- Private Variables
	//--------------------------------------------------------------------------
	private HairAttachedParticlesManager _hairAttachedParticlesManager;
	
	[NonSerialized]
	public Vector3 characterRootPos;
	//--------------------------------------------------------------------------
	//-------------------------------------------------------- Internal Variables
	//--------------------------------------------------------------------------
	[NonSerialized]
	private float _showTime = -1;
	[NonSerialized]
	private Vector3 _showPosition;
	[NonSerialized]
	private Vector3 _hidePosition;
	//--------------------------------------------------------------------------
	//------------------------------------------------------------ Unity Methodz
	//--------------------------------------------------------------------------
	public override void Setup()
	{
		layeredRenderer.Init( this );

		characterAccessories.Init(this);
		characterClothes.Init(this);
		characterHairs.SetupHair(this);
		characterAnimation.Initialize( this );
		_hairAttachedParticlesManager = HairAttachedParticlesManager.Instance;
		
		if( headCollider != null )
		{
			headCollider.isTrigger = false;
		}
	}
	
	public override void Tick()
	{
		characterHairs.Update();
	}
	
	public override void LateTick()
	{
		characterAnimation.LateUpdateAfterAnimation();
		if( chair != null )
			chair.LateTick();
		
		// Sampled after the post-animation update and the chair tick, so it holds this frame's
		// adjusted root position.
		characterRootPos = characterAnimation.root.position;
		characterHairs.ApplyHairSkinning();
		
		// Hair is rasterized only when a Game exists and its tool manager reports a touch.
		if( Game.Instance != null && Game.Instance.toolManager.HasTouch() )
			characterHairs.hairRenderer.RasterizeHair(CharacterHairs.hairRasterizationDeltaTime);
		
		layeredRenderer.UpdateLayerOrder ();

		characterAccessories.UpdatePositions();
		if( _hairAttachedParticlesManager != null )
		{
			_hairAttachedParticlesManager.UpdatePositions();
		}

		
		
		// _showTime is -1 when idle and 0 after HideCharacter while waiting for ShowCharacter.
		// Once the slide back begins, it holds the slide's start time.
		if( _showTime >= 0 )
		{
			if( _showTime >0 )
			{
				// The factor 4 makes the slide last a quarter second: 0.1 s in, progress is 0.4.
				// Lerp clamps progress above 1, and the state then resets to -1.
				float progress = ( Time.time - _showTime ) * 4;
			
				transform.localPosition = Vector3.Lerp( _hidePosition, _showPosition, progress );
						if( progress > 1 )
							_showTime = -1;
			}
		}
	}
	//--------------------------------------------------------------------------
	//----------------------------------------------------------- Public Methodz
	//--------------------------------------------------------------------------
	public void HideCharacter()
	{
		_showPosition = transform.localPosition;
		Vector3 worldPoint = transform.position;
		// The screen point (Screen.width, 0) is the bottom-right corner. The z-facing plane
		// through the character turns it into the right screen edge at the character's depth.
		Ray ray = Game.Instance.cameraManager.mainCamera.ScreenPointToRay(Vector3.right * Screen.width);
		Plane plane = new Plane( Vector3.forward, worldPoint );
		float distance;
		plane.Raycast(ray, out distance);

		Vector3 rimmedPoint = ray.GetPoint(distance);
		// Scaling x by 1.5 pushes the point further from the world x origin. Keeping the
		// character's y avoids vertical movement.
		rimmedPoint.x *= 1.5f;
		rimmedPoint.y = worldPoint.y;

		// Stored in parent space because LateTick lerps localPosition. This requires the transform
		// to have a parent.
		_hidePosition = transform.parent.InverseTransformPoint(rimmedPoint);
		transform.localPosition = _hidePosition;
		_showTime = 0;
	}

	public void ShowCharacter()
	{
		_showTime = Time.time;
		characterAnimation.PlayEnter();
	}
	
	
	public override void Unsetup()
	{
		base.Unsetup ();
		if (characterAccessories != null) {
			characterAccessories.OnDestroy();
		}
	}
}
