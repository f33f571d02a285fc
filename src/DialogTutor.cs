/*
 * A Dialog that pauses the game when opened; the other overrides only defer to Dialog.
 */
using UnityEngine;

public class DialogTutor : Dialog {

	public override void OnMenuOpened () {
		base.OnMenuOpened();
		
		Game.SetPause(true);
		
	
	}
	
	public override void OnLeftButtonClicked ()
	{
		base.OnLeftButtonClicked ();
		
	}

	public override void OnMenuClosed ()
	{
		base.OnMenuClosed ();
	}

}
