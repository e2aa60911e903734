using UnityEngine;

/// <summary>
/// A message box with a title, a text and one or two buttons. OnComplete tells which was tapped.
/// </summary>
public class Dialog : MonoBehaviour
{
	public delegate void DialogCompleteEventHandler(bool result);
	public event DialogCompleteEventHandler OnComplete = delegate {};

	public string title, text, acceptText, cancelText;

	public static Dialog Create(string title, string text)
	{
		return Create(title, text, "OK", string.Empty);
	}

	public static Dialog Create(string title, string text, string acceptText, string cancelText)
	{
		Dialog dialog = new GameObject("Dialog").AddComponent<Dialog>();
		dialog.title = title;
		dialog.text = text;
		dialog.acceptText = acceptText;
		dialog.cancelText = cancelText;
		Debug.Log("[" + title + "] " + text + " (" + acceptText + (string.IsNullOrEmpty(cancelText) ? "" : " / " + cancelText) + ")");
		return dialog;
	}

	public void OnClickAccept()
	{
		Close(true);
	}

	public void OnClickCancel()
	{
		Close(false);
	}

	private void Close(bool result)
	{
		Destroy(gameObject);
		OnComplete(result);
	}
}
