/*
 * Test harness for the snap scroll view. It fills the content with 0 to 16 team panels labeled by
 * count, rebuilds the view and jumps to page 0. Each page change then increments a counter shown
 * with the selected panel's label.
 */
using UnityEngine;
using UnityEngine.UI;

public class scrolltest : MonoBehaviour
{
	public PanelTeamNode prefabTeamNode;
	public GameEngineSnapScrollView scrollViewSnap;
	public RectTransform content;
	public Text labelActivePage;
	
	public int pageChangeCount;
	
	// objects must be active for awake to get called!
	public void Awake()
	{
		this.FillRandom();
		
		this.scrollViewSnap.onPageChange += this.OnPageChanged;
	}
	
	
	public void Fill(int count)
	{
		// Existing children are destroyed first, so each fill replaces the previous one instead of
		// appending to it.
		GameEngineMisc.DestroyChildGameObjects(content, true, true);
		
		for(int n = 0; n < count; n++)
		{
			PanelTeamNode obj = Instantiate(this.prefabTeamNode.gameObject).GetComponent<PanelTeamNode>();
			obj.labelTeamName.text = "Count " + (n+1) + "/" + count;
			obj.transform.SetParent(content, false);
		}
	}
	
	
	
	public void FillRandom()
	{
		// The integer Range excludes its maximum, so the count runs from 0 to 16; the view must
		// rebuild before scrolling to page 0.
		this.Fill( UnityEngine.Random.Range(0, 17) );
		this.scrollViewSnap.RebuildContent();
		this.scrollViewSnap.ScrollTo(0, false);
	}
	
	
	public void ScrollToPage(int index)
	{
		this.scrollViewSnap.ScrollTo(index, true);
	}
	
	public void ScrollToPageSlow(int index)
	{
		this.scrollViewSnap.ScrollTo(index, false);
	}
	
	
	public void OnPageChanged(int index, Transform selectedPage)
	{
		this.pageChangeCount++;
		
		this.labelActivePage.text = "" + this.pageChangeCount + ": " + selectedPage.GetComponent<PanelTeamNode>().labelTeamName.text;
	}
}
