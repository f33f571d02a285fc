using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A paged scroll view: the pages are the active children of content and one page, centred in
/// the view, is current. onPageChange tells the current page (-1 and null when there is none).
/// </summary>
public class GameEngineSnapScrollView : MonoBehaviour
{
	public Transform content;
	public event System.Action<int, Transform> onPageChange;

	private int page = -1;
	private Transform currentPage;

	private List<Transform> Pages()
	{
		List<Transform> pages = new List<Transform>();
		foreach(Transform child in content)
		{
			if(child.gameObject.activeSelf)
			{
				pages.Add(child);
			}
		}
		return pages;
	}

	/// <summary>
	/// Scrolls to the page with the given index (kept within the pages) and reports it. immediate
	/// is not used: the view is not drawn, so it always arrives at once.
	/// </summary>
	public void ScrollTo(int index, bool immediate = true)
	{
		List<Transform> pages = Pages();
		page = pages.Count == 0 ? -1 : Mathf.Clamp(index, 0, pages.Count - 1);
		currentPage = page < 0 ? null : pages[page];
		if(onPageChange != null)
		{
			onPageChange(page, currentPage);
		}
	}

	public void ScrollToNode(Transform node, bool immediate)
	{
		ScrollTo(Pages().IndexOf(node), immediate);
	}

	public void EnsureVisible(Transform node, bool immediate, bool center)
	{
		ScrollToNode(node, immediate);
	}

	// Called after the pages were changed; the view keeps its position, LateUpdate reports the
	// page that is now under it.
	public void RebuildContent()
	{
	}

	void LateUpdate()
	{
		// Pages switched on or off, added or removed move another page under the view.
		List<Transform> pages = Pages();
		int index = pages.Count == 0 ? -1 : Mathf.Clamp(page, 0, pages.Count - 1);
		if((index < 0 ? null : pages[index]) != currentPage)
		{
			ScrollTo(index);
		}
	}
}
