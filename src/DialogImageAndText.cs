/*
 * Shows a dialog with an image, text and up to two buttons. A click plays a sound, pops the menu
 * if the matching close flag is set, and then runs the delegate. Closing destroys the GameObject,
 * so each instance is used once.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogImageAndText : Menu {

	private MenuManager menuManager;

	// Button panels
	public GameObject panelButtonLeft;
	public GameObject panelButtonRight;
	public GameObject panelSubHeader;
	public GameObject panelImage;
	public GameObject panelText;
	
	// Labels
	public Text labelImageText;
	public Text labelText;
	public Text labelSubHeader;
	public Text labelTitle;
	public Text labelButtonLeft;
	public Text labelButtonRight;
	
	// buttons
	public Image buttonImageLeft;
	public Image buttonImageRight;
	
	// image
	public Image image;
	public Image bigImage;
	
	// delegates
	public delegate void onLeftButtonDelegate();
	public onLeftButtonDelegate onLeftButton;
	
	public delegate void onRightButtonDelegate();
	public onRightButtonDelegate onRightButton;

	public bool closeOnLeftButtonClicked = true;
	public bool closeOnRightButtonClicked = true;

	public override void Awake() {
		base.Awake ();
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		
		labelButtonLeft.text = string.Empty;
		labelButtonRight.text = string.Empty;

		// The big image starts hidden, and a caller must enable it to show it.
		bigImage.gameObject.SetActive(false);
	}
	
	public void OnLeftButtonClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
	
		// With the flag off, the dialog stays open but the delegate still runs.
		if (closeOnLeftButtonClicked)
			menuManager.PopMenu();
		
		if (onLeftButton != null)
			onLeftButton();
	}

	public void OnRightButtonClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
	
		if (closeOnRightButtonClicked)
			menuManager.PopMenu();
		
		if (onRightButton != null)
			onRightButton();
	}
	
	public override void OnMenuOpen() {
  		base.OnMenuOpen();
	}
	
	public override void OnMenuClosed() {
			Destroy(gameObject);
	}
}
