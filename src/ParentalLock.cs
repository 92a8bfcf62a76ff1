/*
 * Shows a modal parental gate that asks for a two-finger swipe in a random direction and reports
 * through a callback whether the last swipe matched. Show instantiates the prefab, and Awake then
 * picks the direction, loads size-specific art and the localization table for the device language.
 * OnEnable hooks the gesture events and OnGUI draws the panel. Lifting every finger or pressing
 * Escape starts Hide, which stops drawing and then destroys the object. OnDestroy clears the
 * static visible flag and invokes the callback with the result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AKFingerGestures;
using MelreDor;
using Newtonsoft.Json;

public class ParentalLock : MonoBehaviour
{
	public delegate void ParentalLockDelegate(bool success);

	Font titleFont, messageFont;
	int fontPadding;
	bool guiActive = true;
	Texture2D background;
	DisplayMetricsUtil.ResolutionType resolution;

	protected ParentalLockDelegate OnComplete;
	protected AKFingerGestures.AKFingerGestures.SwipeDirection direction;

	/// <summary>
	/// Every two-finger swipe overwrites this, so only the last swipe counts; it stays false if
	/// none matched.
	/// </summary>
	bool result = false;

	/// <summary>
	/// Shared by all instances: Show creates a lock only while this is false, and input handlers
	/// ignore events when it is false.
	/// </summary>
	public static bool visible = false;

	Dictionary<string, string> language;

	float startTime = 0f;

	enum ParentalLockSize
	{
		Small,
		Medium,
		Large
	}

	public static void Show(ParentalLockDelegate onComplete)
	{
		GameObject gesturesPrefab = Resources.Load<GameObject>("AndroidGestures/AK Finger Gestures Initializer");
		GameObject gesturesInstance = Instantiate(gesturesPrefab) as GameObject;
		if (!visible)
		{
			visible = true;
			GameObject go = Instantiate(Resources.Load("ParentalLock")) as GameObject;
			// Unity runs Awake and OnEnable inside Instantiate, so the callback is assigned after
			// setup but before any destruction can occur.
			go.GetComponent<ParentalLock>().OnComplete = onComplete;
			go.GetComponent<ParentalLock>().guiActive = true;
		}
	}

	public void Awake()
	{
		resolution = DisplayMetricsUtil.GetResolutionType();

		transform.localScale = Vector3.zero;
		transform.position = new Vector3(0.5f, 0.5f, 0f);

		FullscreenOverlay overlay = gameObject.AddComponent<FullscreenOverlay>();
		overlay.Color = new Color(0f, 0f, 0f, 0.5f);
		overlay.GUIDepth = 1;

		// Range with int arguments excludes the maximum, so this yields 1, 2, 4 or 8, one
		// single-bit flag value.
		this.direction = (AKFingerGestures.AKFingerGestures.SwipeDirection)(1 << UnityEngine.Random.Range(0, 4));

		// For example, a Medium screen loads "parental_lock-hd".
		string path = "parental_lock" + AssetSuffix();

		background = Resources.Load(path) as Texture2D;

		TextAsset asset = Resources.Load("localization") as TextAsset;
		string deviceLanguage = Facade.DeviceInfo()["Language"] as string;
		// The table maps a language code to a table of text keys and their strings.
		var dictionary = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string> > >(asset.text);


		if (dictionary.ContainsKey(deviceLanguage))
		{
			this.language = dictionary[deviceLanguage];
		}
		else
		{
			Debug.Log("No language found for " + deviceLanguage);
			// The "default" entry must exist, or this lookup throws KeyNotFoundException.
			this.language = dictionary["default"]; // default fallback language
		}

		string titleFontName = language["parental-lock-font"];
		string messageFontName = language["parental-lock-font"];
		titleFont = Resources.Load(titleFontName) as Font;
		messageFont = Resources.Load(messageFontName) as Font;

		// int.Parse throws FormatException if the entry is not an integer.
		fontPadding = int.Parse(language["parental-lock-font-padding"]);
	}

	void OnDestroy()
	{
		visible = false;
		// Every way the object is destroyed reports the current result here.
		OnComplete(result);
	}

	public void OnEnable()
	{
		startTime = Time.time; // prevent instant close

		AKFingerGestures.AKFingerGestures.OnTwoFingerSwipe += OnTwoFingerSwipe;
		AKFingerGestures.AKFingerGestures.OnFingerUp += OnFingerUp;
		AKFingerGestures.AKFingerGestures.OnFingerDown += OnFingerDown;

	}
	
	public void OnDisable()
	{
		AKFingerGestures.AKFingerGestures.OnTwoFingerSwipe -= OnTwoFingerSwipe;
		AKFingerGestures.AKFingerGestures.OnFingerUp -= OnFingerUp;
		AKFingerGestures.AKFingerGestures.OnFingerDown -= OnFingerDown;

	}

	void OnGUI()
	{
		if (!guiActive) { return; }

		GUI.depth = 0;

		float scale = ContentScale();

		// The background is centered at its own pixel size, because the texture itself is chosen
		// per size class.
		Rect r = new Rect(Screen.width / 2f - background.width / 2f, Screen.height / 2f - background.height / 2f, background.width, background.height);
		GUI.DrawTexture(r, background);

		string titleText = language["parental-lock-title"];
		FancyLabel.DrawTextWithSize(new Rect(Screen.width / 2f - background.width / 2f, Screen.height / 2f - background.height * 0.32f, background.width, 20 * scale), titleText, titleFont, null, null, TitleFontSize(), TextAlignment.Center, fontPadding * scale);
		
		string swipeText = LocalizedMessage();
		FancyLabel.DrawTextWithSize(new Rect(Screen.width / 2f - background.width / 2f, Screen.height / 2f + 6 * scale, background.width, 40 * scale), swipeText, messageFont, null, null, MessageFontSize(), TextAlignment.Center, fontPadding * scale);

	}

	void OnTwoFingerSwipe(Vector2 startPos, AKFingerGestures.AKFingerGestures.SwipeDirection dir, float velocity)
	{
		// Only an exact flag match counts as success.
		result = (direction == dir);
	}

	void EditorSwipe(int fingerIndex, Vector2 startPos, AKFingerGestures.AKFingerGestures.SwipeDirection dir, float velocity)
	{
		OnTwoFingerSwipe(startPos, dir, velocity);
	}

	int fingersDown = 0;

	void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		if (fingersDown == 0)
		{
			Debug.Log("Finger up without being down");
			return; // this happens on fast two finger swipes
		}

		Debug.Log("OnFingerUp -> Fingers down: " + fingersDown);
		fingersDown--;

		// Ignores touches that began before the lock was enabled. For example, if the lock is
		// enabled at 10.0 s and a finger held for 2 s lifts at 10.5 s, then 0.5 < 2 and nothing
		// happens.
		if (!visible || Time.time - startTime < timeHeldDown) { return ; } // prevent instant close

		// Hiding waits until no touch remains, so a two-finger swipe finishes before the lock
		// closes.
		if (AKFingerGestures.AKFingerGestures.Touches.Count == 0)
		{
			StartCoroutine(Hide());
		}
	}

	void OnFingerDown(int fingerIndex, Vector2 fingerPos)
	{
		fingersDown++;
		Debug.Log("OnFingerDown -> Fingers down: " + fingersDown);
	}

	void Update()
	{
		if (!guiActive) { return; }

		if (!visible)
		{
			return;
		}

		// Unity maps the Android back button to Escape, so Back closes the lock with whatever
		// result is current.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			StartCoroutine(Hide());
		}

	}

	/// <summary>
	/// GUI drawing stops after 0.1 s and the object is destroyed 0.3 s later, and OnDestroy then
	/// fires the callback.
	/// </summary>
	IEnumerator Hide()
	{
		yield return new WaitForSeconds(0.1f);
		guiActive = false;
		yield return new WaitForSeconds(0.3f);
		visible = false;

		Destroy(gameObject);
	}

	string LocalizedMessage()
	{
		string defaultColor = "#000000ff";
		string highlightColor = "#05c805ff";

		switch (direction)
		{
			case AKFingerGestures.AKFingerGestures.SwipeDirection.Up:
				// In the localized string, placeholder {0} receives the default color and {1} the
				// highlight color.
				return string.Format(language["parental-lock-direction-up"], defaultColor, highlightColor);
			case AKFingerGestures.AKFingerGestures.SwipeDirection.Down:
				return string.Format(language["parental-lock-direction-down"], defaultColor, highlightColor);
			case AKFingerGestures.AKFingerGestures.SwipeDirection.Left:
				return string.Format(language["parental-lock-direction-left"], defaultColor, highlightColor);
			case AKFingerGestures.AKFingerGestures.SwipeDirection.Right:
				return string.Format(language["parental-lock-direction-right"], defaultColor, highlightColor);
			default:
				return string.Empty;
		}

	}

	/// <summary>
	/// For example, an xhdpi screen at 1280x900 is Large. An xhdpi screen at or below 800 on either
	/// side falls to the second test, and any screen wider than 600 is at least Medium.
	/// </summary>
	ParentalLockSize Size
	{
		get
		{
			if (resolution == DisplayMetricsUtil.ResolutionType.xhdpi 
			    && Screen.width > 800 
			    && Screen.height > 800) 
			{
				return ParentalLockSize.Large;
			}
			else if (resolution >= DisplayMetricsUtil.ResolutionType.hdpi 
			         || Screen.width > 600) 
			{
				return ParentalLockSize.Medium;
			}
			
			return ParentalLockSize.Small;
		}
	}

	string AssetSuffix()
	{
		if (Size == ParentalLockSize.Large) { return "-hd2"; }
		if (Size == ParentalLockSize.Medium) { return "-hd"; }
		return string.Empty;
	}

	/// <summary>
	/// The title and message font sizes below are this scale times 20 and 13, for example 4 × 20 =
	/// 80 and 4 × 13 = 52 for Large.
	/// </summary>
	float ContentScale()
	{
		if (Size == ParentalLockSize.Large) { return 4f; }
		if (Size == ParentalLockSize.Medium) { return 2f; }
		return 1f;
	}
	
	int TitleFontSize()
	{
		if (Size == ParentalLockSize.Large) { return 80; }
		if (Size == ParentalLockSize.Medium) { return 40; }
		return 20;
	}
	
	int MessageFontSize()
	{
		if (Size == ParentalLockSize.Large) { return 52; }
		if (Size == ParentalLockSize.Medium) { return 26; }
		return 13;
	}
}
