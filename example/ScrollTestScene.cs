using UnityEngine;

// The "scrolltest" scene: the snap scroll view's test component with its view, its pages' content, the
// team page prefab and the page label.
static class ScrollTestScene
{
	public static void Build()
	{
		Kit.Begin();
		scrolltest test = Kit.Add<scrolltest>("scrolltest", null, true);
		Kit.Fill(test);
		test.scrollViewSnap.content = test.content;
		Kit.Wire();
	}
}
