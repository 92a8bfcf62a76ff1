/*
 * Cycles the photo background through the meshes from backgroundMeshesSelector, keeping the photo
 * mesh filter and both BackgroundMeshPools on the same mesh. A press stores the touch.
 * OnStationUpdate then tracks whether the held finger is over this GUI, cross-fading the
 * calendar's touch-in and touch-out animations with sounds, and calls ChangeBackground on release
 * over it. ChangeBackground throttles itself: a call within 0.2 seconds of the last change is
 * queued and retried on each station update. OnStationEnd hides the background and drops any
 * queued press and touch.
 */
using UnityEngine;
using System;
using System.Collections;

public partial class ToolGUIPhotoBackgroundSelector : ToolGUI {

	#region Constants
	const float TempScaleCludgeScalar = 12.0f;
	const string animationChangeBackground = "changeBackground";
	const string animationOnTouchIn = "OnTouchInCalendar";
	const string animationOnTouchOut = "OnTouchOutCalendar";
	#endregion

	#region Animation Properties
	[SerializeField] Animation _backgroundMachine;
	[SerializeField] Animation _backgroundCalendar;
	#endregion

	#region Variables and properties
	/// <summary>
	/// Whether the held touch was over this GUI at the last check; reset on each new press.
	/// </summary>
	private bool _touchIn = false;


	public BackgroundMeshPool background;
	public BackgroundMeshPool backgroundGUI;
	int _backgroundIndex = 0;

	float _lastPressTime = 0;
	//The only reason for the delay is so that we don't double play the change background animation.
	float _pressPenalization = 0.2f;
	bool _pendingPress = false;
	float _lastPendingPressTime = 0;

	[System.NonSerialized] STTouch _touch;
	ToolPhotoBackgroundSelector _backgroundSelectorTool;
	
	public AppContentSelector backgroundMeshesSelector;
	private Mesh[] _backgrounds;
	private Int32 _currentIndex = 0;
	[SerializeField] MeshFilter _backgroundOnPhotoMesh;

	private Int32 CurrentBackgroundIndex
	{
		get
		{
			return _currentIndex;
		}

	}

	private Int32 PreviousBackgroundIndex
	{
		get
		{
			// Wraps backwards: index 0 gives the last mesh.
			return _currentIndex == 0 ? _backgrounds.Length - 1 : _currentIndex - 1;
		}
	}

	private void IncrementCurrentIndex()
	{
		// Wraps forwards: with 4 meshes, index 3 goes back to 0.
		_currentIndex = _currentIndex == _backgrounds.Length - 1 ? 0 : _currentIndex + 1;
	}
	#endregion
	
	#region Initialization
	public override void Setup () {
		base.Setup ();

		if(backgroundMeshesSelector != null)
			_backgrounds = backgroundMeshesSelector.content<MeshListContent>().meshes;
		
		_backgroundSelectorTool = Game.Instance.toolManager.ToolTypeToTool(ToolType.PhotoBackgroundSelector) as ToolPhotoBackgroundSelector;

		Mesh currentBackgroundMesh = _backgrounds[CurrentBackgroundIndex];

		background.Setup(currentBackgroundMesh);
		backgroundGUI.Setup(currentBackgroundMesh);
		
		
		// The world background starts hidden and is shown from OnStationStart.
		background.Hide();

		_backgroundOnPhotoMesh.mesh = currentBackgroundMesh;
        
	}
	#endregion

	#region Update

	
	public override void Press(STTouch touch)
	{
		if (touch != null) {
			_touch = touch;
			// Each new press starts as not over the GUI, so the first update with the finger over
			// it plays touch-in.
			_touchIn = false;
		}
		base.Press(touch);
	}
	
	public override void OnStationStart() {
		base.OnStationStart();
		background.Show();

		AnimateMachineChangeBackground();
	}

	public override void OnStationUpdate() {
		base.OnStationUpdate();	
		
		// Retries a queued press each update; ChangeBackground keeps it queued until 0.2 seconds
		// have passed since the last change.
		if(_pendingPress)
			ChangeBackground();

		if (_touch != null)
		{
			bool touchIn = InterestedInTouchRay(_touch.ToRay());

			if (_touch.State == STTouchState.Release) {

				if (touchIn)
					ChangeBackground();
				

				//Play touch out animation if neccesary
				{
					//Play this animation method unless the change background animation is playing 
					if (!_backgroundCalendar.IsPlaying(animationChangeBackground))
					{
						// On release, touch-out plays only when the finger's over-state differs
						// from the last one recorded.
						if(touchIn != _touchIn)
							_backgroundCalendar.Play(animationOnTouchOut);
					}
				}

				_touch = null;
			}
			else
			{	
				//Play this animation method unless the change background animation is playing 
				if (!_backgroundCalendar.IsPlaying(animationChangeBackground))
				{
					//Update touch states
					if(touchIn != _touchIn)
					{
						_touchIn = touchIn;
						// The 0.1-second cross-fade and its sound fire only when the over-state
						// changes, not on every update.
						_backgroundCalendar.CrossFade(_touchIn ? animationOnTouchIn : animationOnTouchOut, .1f);
                        AudioManager.PlayEffect(_touchIn ? _backgroundSelectorTool.touchInSound : _backgroundSelectorTool.touchOutSound);
					}
				}
				
			}
			
			
		}
		
	}
	
	
	public override void OnStationEnd() {
		base.OnStationEnd();

		background.Hide();
		AnimateMachineChangeBackground(false);
		_pendingPress = false;

		if (_touch != null)
		{
			//Play touch out animation if neccesary
			{

				// At station end, touch-out is played only if touch-in is still playing.
				if (_backgroundCalendar.IsPlaying(animationOnTouchIn))
				{
					_backgroundCalendar.CrossFade(animationOnTouchOut, .1f);
					AudioManager.PlayEffect(_backgroundSelectorTool.touchOutSound);
				}
			}

			_touch = null;
		}
	}

	void AnimateMachineChangeBackground(bool playMachineAnimation = true)
	{
		if(playMachineAnimation)
			_backgroundMachine.Play(animationChangeBackground, PlayMode.StopAll);

		AudioManager.PlayEffect(_backgroundSelectorTool.changeBackgroundSound);
	}
	
	public void ChangeBackground()
	{
		//Queue this press to be executed after a short delay
		if (Time.time - _lastPressTime < _pressPenalization)
		{
			if (!_pendingPress)
			{
				_pendingPress = true;
				_lastPendingPressTime = Time.time;
			}
			return;
		}

		//Change background
		//Update state
		_pendingPress = false;
		_lastPressTime = Time.time;

		// The index advances before the mesh is read, so the first change shows mesh 1.
		IncrementCurrentIndex();
		
		_backgroundCalendar.CrossFade(animationChangeBackground);
		AnimateMachineChangeBackground();
		
		Mesh currentMesh = _backgrounds[CurrentBackgroundIndex];
			
		//Update meshes

        _backgroundOnPhotoMesh.mesh = currentMesh;

        backgroundGUI.Load(currentMesh);

        background.Load(currentMesh);
    }

	#endregion
	
}
