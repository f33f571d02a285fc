/*
 * Fills a team card when teamDefinition is assigned. The setter shows the logo, name and offense,
 * defense and goal values, then fetches up to three trophies from SeasonManager. Because it reads
 * season and gameMode, those fields must be set before the team. UpdateWatchVideo shows a
 * watch-video panel with the remaining video count, only for teams that need videos to unlock in
 * the given mode; the panel's button forwards to the optional onWatchVideoClicked callback.
 * HideTrophies shows or hides all three trophy images together.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelTeamNode : MonoBehaviour
{
	public Image imageLogo;
	public Text labelTeamName;
	
	public Text labelTeamValueOff;
	public Text labelTeamValueDef;
	public Text labelTeamValueGoal;
	
	public Image imageTrophy1;
	public Image imageTrophy2;
	public Image imageTrophy3;
	public Sprite spriteGold;
	public Sprite spriteSilver;
	public Sprite spriteBronze;

	// watch videos stuff
	public RectTransform panelWatchVideo;
	public System.Action onWatchVideoClicked = null;
	public Text labelWatchVideosLeft;
	public Button buttonWatchVideo;
	public GameModeDefinition gameMode;
	public SeasonDefinition season;
	private TeamDefinition teamDefinition_;
	public TeamDefinition teamDefinition
	{
		get
		{
			return teamDefinition_;
		}
		set
		{
			teamDefinition_ = value;

			if(teamDefinition_.logo != null)
			{
				imageLogo.sprite = teamDefinition_.logo;
			}
			
			labelTeamValueDef.text = "" + teamDefinition_.defense;
			labelTeamValueOff.text = "" + teamDefinition_.offense;
			labelTeamValueGoal.text = "" + teamDefinition_.goal;
			labelTeamName.text = teamDefinition_.nameTeam;
			
			// Trophies come from the season when one is set, otherwise from the game mode.
			SeasonManager.Trophy t1=SeasonManager.Trophy.None,t2=SeasonManager.Trophy.None,t3=SeasonManager.Trophy.None;
			if(season != null)
			{
				GameEngineSingleton<SeasonManager>.Instance.getTrophies(season, teamDefinition_,ref t1,ref t2,ref t3);
			}
			else
			{
				GameEngineSingleton<SeasonManager>.Instance.getTrophies(gameMode, teamDefinition_,ref t1,ref t2,ref t3);
			}
			// Trophy values are used as indexes: 1 picks bronze, 2 silver, 3 gold, and slot 0 is
			// null. A None trophy is skipped, so that image keeps its current sprite.
			Sprite[] trophiSprites = new Sprite[]{null, spriteBronze, spriteSilver, spriteGold};
			
			
			if(t1 != SeasonManager.Trophy.None)
			{
				imageTrophy1.sprite = trophiSprites[(int)t1];
				
			}
			
			
			if(t2 != SeasonManager.Trophy.None)
			{
				imageTrophy2.sprite = trophiSprites[(int)t2];
				
			}
			
			
			if(t3 != SeasonManager.Trophy.None)
			{
				imageTrophy3.sprite = trophiSprites[(int)t3];
				
			}
		}
	}

	public void Awake()
	{

	}

	public void OnWatchVideoClicked()
	{
		if(onWatchVideoClicked != null)
		{
			onWatchVideoClicked();
		}
	}

	public void UpdateWatchVideo(bool seasonMode, bool quickGameMode)
	{
		// The panel is hidden first, so every early return leaves it hidden.
		panelWatchVideo.gameObject.SetActive(false);
		
		if(teamDefinition_ == null)
		{
			return;
		}
		
		if(!teamDefinition_.RequiresVideoWatchToUnlock(seasonMode, quickGameMode))
		{
			return;
		}
		
		panelWatchVideo.gameObject.SetActive(true);
		
		int unlockCount = teamDefinition_.GetVideosToWatchLeft();
		
		// A count of 1 gives "WATCH 1 VIDEO TO UNLOCK THIS TEAM", and a count of 3 gives "WATCH 3
		// VIDEOS TO UNLOCK THIS TEAM".
		labelWatchVideosLeft.text = "WATCH " + unlockCount + " VIDEO" + (unlockCount == 1 ? string.Empty : "S") +" TO UNLOCK THIS TEAM";
	}
	
	public void HideTrophies(bool hide)
	{
		imageTrophy1.gameObject.SetActive(!hide);
		imageTrophy2.gameObject.SetActive(!hide);
		imageTrophy3.gameObject.SetActive(!hide);
	}

}
