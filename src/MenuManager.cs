/*
 * Extends the engine menu manager with scene switching. StartGame closes and hides the calling
 * menu, shows the optional loading canvas, and loads the Game scene. PlayButtonClickSound falls
 * back to the inherited ButtonClickSound when given a null clip.
 */
using UnityEngine;

public class MenuManager : GameEngineMenuManager
{
	public GameObject canvasLoading;

	public override void Awake ()
	{
		base.Awake ();

		// The loading canvas starts hidden so that it appears only while StartGame loads the
		// scene.
		if(canvasLoading != null)
		{
			canvasLoading.gameObject.SetActive(false);
		}
	}
	
	public void StartGame(GameEngineMenu caller)
	{
		caller.OnMenuClose();
		caller.gameObject.SetActive(false);

		if(canvasLoading != null)
		{
			canvasLoading.gameObject.SetActive(true);
		}

		Application.LoadLevel("Game");
	}
	
	public void PlayButtonClickSound(AudioClip clip)
	{
		if(clip == null)
		{
			clip = ButtonClickSound;
		}
		
		GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(clip);
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		if(!pauseStatus && CurrentMenu != null)
		{
		}
	}
}
