using UnityEngine;

// The page dots under a paged view: which page of how many is shown.
public class GameEngineScrollIndicators : MonoBehaviour
{
	public int page;
	public int count;

	public void SetPage(int page, int count)
	{
		this.page = page;
		this.count = count;
	}
}
