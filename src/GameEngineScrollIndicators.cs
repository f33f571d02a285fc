using UnityEngine;

// The page dots under a paged view: which page is shown.
public class GameEngineScrollIndicators : MonoBehaviour
{
	public int page;

	public void SetPage(int page, int count)
	{
		this.page = page;
	}
}
