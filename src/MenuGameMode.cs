/*
 * Game-mode selection menu. On open it clears any pending return-to-menu target and makes sure the
 * standard background music is playing. Back returns to the main menu; Options only plays the
 * click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuGameMode : Menu {

	public MenuGameModeSeason menuGameModeSeason;
	public Transform panelGameModes;
	public GameModeNode perfabGameModeNode;
	public Text labelNoVideo;
	public Menu menuMain;
	//PRIVATE
	private MenuManager menuManager;
	private float timeBeforeHideNoVideo;
	private bool purchaseInProgress;
	public UnityEngine.AudioClip audioClipStandard;

	public override void Awake() {
	    base.Awake();
	    // The MenuManager is looked up once in Awake and reused by OnBackClicked.
	    menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
	}

	public override void OnMenuOpen() {
	    base.OnMenuOpen();
	    // Clearing this means a later game started without setting it again has no menu name to
	    // return to.
	    GameEngineSingleton<PlayerProfile>.Instance.returnToMenuAfterGame = null;

	    // The music is only swapped and restarted when a different clip is loaded, so reopening
	    // this menu does not restart a track already playing.
	    if (GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip!=audioClipStandard) {
	        GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip = audioClipStandard;
	        GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.Play();
	    }
	}

	public void OnBackClicked() {
	    GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
	    menuManager.ShowMenu(menuMain, true, -1f);
	}

	public void OnOptionsClicked() {
	    GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
	}
}
