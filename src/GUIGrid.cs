using UnityEngine;

/// <summary>
/// A scrolling grid of shop items; a swipe moves the focus to the next or previous item.
/// </summary>
public class GUIGrid : MonoBehaviour
{
	public int count = 1;
	private int focused = 0;

	public int GetFocusedElement()
	{
		return focused;
	}

	public void OnSwipe(int direction)
	{
		focused = Mathf.Clamp(focused + direction, 0, count - 1);
	}
}
