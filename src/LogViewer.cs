/*
 * Shows Unity log messages as an in-game scrollable list. While enabled, LogViewer subscribes to
 * the threaded log callback, and HandleLog, which may run off the main thread, appends message,
 * stack trace and type to three parallel lists under a static lock. Each Update turns entries not
 * yet shown into LogEntry prefab instances, picks an icon by type, selects the newest entry so its
 * bulleted stack trace fills the shared text, moves the content's anchored y past its height, and
 * opens the panel if an error arrived. LogEntry keeps the single selected entry in a static field
 * and shows selection through its Outline alpha.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class LogEntry : MonoBehaviour {
	public Color errorColor;

	public Image background;
	public Image image;
	public Text text;

	private Text stackTraceText;
	private string stackTraceString;

	private Outline selectionOutline;

	public static LogEntry selectedLogEntry;

	private static string bulletPrefix = '•' + " ";

	void Awake()
	{
		selectionOutline = GetComponent<Outline>();
	}

	public void Setup(string text, Sprite sprite, bool error, Text stackTraceText, string newStackTraceString)
	{
		this.text.text = text;
		image.sprite = sprite;
		if (error)
			background.color = errorColor;
	
		this.stackTraceText = stackTraceText;
		// Trailing newlines are trimmed first so the replacement leaves no empty bullet at the
		// end; e.g. "a\nb\n" becomes "• a\n• b".
		newStackTraceString = newStackTraceString.TrimEnd(new char[] { '\r', '\n' });
		stackTraceString = bulletPrefix + newStackTraceString.Replace("\n", "\n" + bulletPrefix);
	}

	public void SetStackTraceText()
	{
		if (selectedLogEntry != null)
		{
			selectedLogEntry.Deselect();
		}

		selectedLogEntry = this;
		stackTraceText.text = stackTraceString;

		Color c = selectionOutline.effectColor;
		c.a = 0.5f;
		selectionOutline.effectColor = c;
	}

	public void Deselect()
	{
		Color c = selectionOutline.effectColor;
		c.a = 0;
		selectionOutline.effectColor = c;
	}
}
public class LogViewer : MonoBehaviour {

	public GameObject canvas;
	public RectTransform Content;

	public Sprite Log;
	public Sprite Warning;
	public Sprite Error;

	public GameObject LogEntryPrefab;

	public Text StackTraceText;
	private ContentSizeFitter sizeFitter;

	private int entries = 0;
	public Toggle toggleOpen;
	public GameObject contentGroup;

	public static bool isEnabled = false;

	private void Awake()
	{
		sizeFitter = Content.GetComponent<ContentSizeFitter>();
	}

	private void Update () {
		bool atleastOneError = false;
		lock (_lockObject)
		{
			// entries counts list items already turned into objects; the lists are only appended
			// to, so this index only moves forward.
			while (entries < logList.Count)
			{
				GameObject entryObject = GameObject.Instantiate(LogEntryPrefab);
				LogEntry entry = entryObject.GetComponent<LogEntry>();
				bool isError = false;
				Sprite sprite = null;
				switch (typeList[entries])
				{
					case LogType.Log:
						sprite = Log;
						break;
					case LogType.Warning:
						sprite = Warning;
						break;
					// Error, Assert and Exception all land here, mark the entry red and later open
					// the panel.
					default:
						sprite = Error;
						atleastOneError = true;
						isError = true;
						break;
				}
				entry.Setup(logList[entries], sprite, isError, StackTraceText, stackList[entries]);
				entryObject.transform.SetParent(Content, false);
				entries++;
				if (entries == logList.Count)
				{
					entry.SetStackTraceText();
					sizeFitter.SetLayoutVertical();
					Content.anchoredPosition = new Vector2(Content.anchoredPosition.x, Content.sizeDelta.y + 100);

					if (atleastOneError)
					{
						toggleOpen.isOn = true;
						contentGroup.SetActive(true);
					}
				}
			}
		}

		isEnabled = contentGroup.activeSelf;
	}

	static readonly object _lockObject = new object();
	List<string> logList = new List<string>();
	List<string> stackList = new List<string>();
	List<LogType> typeList = new List<LogType>();

	void OnEnable()
	{
		Application.logMessageReceivedThreaded += HandleLog;
	}

	void OnDisable()
	{
		Application.logMessageReceivedThreaded -= HandleLog;
	}

	void HandleLog(string logString, string stackTrace, LogType type)
	{
		lock (_lockObject)
		{
			logList.Add(logString);
			stackList.Add(stackTrace);
			typeList.Add(type);
		}
    }
}
