using UnityEngine;

// Picks, among the AppContent components under it, the one made for this app's content type.
// The type comes from an EditorContentSelector in the scene (editor choice), else from the GlobalAppContent.
public class AppContentSelector : MonoBehaviour
{
	public static AppContentSelectorEnum GetAppContentType()
	{
		EditorContentSelector editorSelector = FindObjectOfType<EditorContentSelector>();
		if (editorSelector != null)
		{
			return editorSelector.appType;
		}

		GlobalAppContent globalContent = FindObjectOfType<GlobalAppContent>();
		if (globalContent != null)
		{
			return globalContent.contentType;
		}

		Debug.LogWarning("No EditorContentSelector or GlobalAppContent in the scene.");
		return default(AppContentSelectorEnum);
	}

	public T content<T>() where T : AppContent
	{
		int appType = (int)GetAppContentType();
		T[] contents = GetComponentsInChildren<T>();
		for (int i = 0; i < contents.Length; i++)
		{
			if (((int)contents[i].contentType & appType) != 0)
			{
				return contents[i];
			}
		}
		return contents.Length > 0 ? contents[0] : null;
	}
}
