/*
 * Shows a dialog with up to three buttons. Callers set label texts and delegates after Awake, and
 * OnMenuOpen shows only the buttons whose label is non-empty. A click plays a sound, pops the menu
 * unless dontCloseOnButtonClick is set, and then runs the delegate. Closing destroys the
 * GameObject, so each instance is used once.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dialog : Menu {

	private MenuManager menuManager;

	// Button panels
	public GameObject panelButtonLeft;
	public GameObject panelButtonRight;
	public GameObject panelButtonMiddle;
	
	// buttons
	public Image buttonImageLeft;
	public Image buttonImageRight;
	public Image buttonImageMiddle;

	// Labels
	public Text labelHeader;
	public Text labelTitle;
	public Text labelText;
	public Text labelButtonLeft;
	public Text labelButtonRight;
	public Text labelButtonMiddle;

	// delegates
	public delegate void onLeftButtonDelegate();
	public onLeftButtonDelegate onLeftButton;
	
	public delegate void onRightButtonDelegate();
	public onRightButtonDelegate onRightButton;

	public delegate void onMiddleButtonDelegate();
	public onMiddleButtonDelegate onMiddleButton;

	public bool dontCloseOnButtonClick;

	public override void Awake() {
		base.Awake ();
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		
		// Cleared labels keep every button hidden unless the caller sets text before the dialog
		// opens.
		labelButtonLeft.text = string.Empty;
		labelButtonRight.text = string.Empty;
		labelButtonMiddle.text = string.Empty;

		panelButtonMiddle.gameObject.SetActive(false);
	}
	
	public virtual void OnLeftButtonClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

		// The pop happens before the callback, so a callback that opens another menu runs after
		// this one is removed.
		if (!dontCloseOnButtonClick)
			menuManager.PopMenu ();

		if (onLeftButton != null)
			onLeftButton();
	}

	public void OnRightButtonClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

		if (!dontCloseOnButtonClick)
			menuManager.PopMenu();
		
		if (onRightButton != null)
			onRightButton();
	}
	
	public void OnMiddleButtonClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		
		if (!dontCloseOnButtonClick)
			menuManager.PopMenu ();

		if (onMiddleButton != null)
			onMiddleButton();
	}

	/// <summary>
	/// Button visibility is decided at open time from the label text, so text changed later does
	/// not show or hide a panel.
	/// </summary>
	public override void OnMenuOpen() {
		if (labelButtonLeft.text != string.Empty)
			panelButtonLeft.SetActive(true);
		else
			panelButtonLeft.SetActive(false);

		
		if (labelButtonRight.text != string.Empty)
			panelButtonRight.SetActive(true);
		else
			panelButtonRight.SetActive(false);


		if (labelButtonMiddle.text != string.Empty)
			panelButtonMiddle.SetActive(true);
		else
			panelButtonMiddle.SetActive(false);
	

  		base.OnMenuOpen();
	}
	
	/// <summary>
	/// Destroys the dialog instead of calling the base close handling.
	/// </summary>
	public override void OnMenuClosed() {
			Destroy(gameObject);
	}
}
