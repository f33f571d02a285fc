/*
 * Fills a season card when seasonDefinition is assigned. The setter copies the logo, upper-cases
 * the season name and info, and asks SeasonManager for the gold, silver and bronze trophy counts.
 * Each count is written to its label, and its trophy image is dimmed unless that count is
 * non-zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelSeasonNode : MonoBehaviour
{
	public Image imageLogo;
	public Text labelSeasonName;
	public Text labelSeasonInfo;
	
	public Text trophyGold, trophySilver, trophyBronze;
	public Image imageTrophyGold, imageTrophySilver, imageTrophyBronze;
	
	private SeasonDefinition seasonDefinition_;
	public SeasonDefinition seasonDefinition
	{
		get
		{
			return seasonDefinition_;
		}
		set
		{
			seasonDefinition_ = value;
			// A null logo keeps whatever sprite the image already had.
			if(seasonDefinition_.spriteLogo != null)
			{
				imageLogo.sprite = seasonDefinition_.spriteLogo;
			}
			
			labelSeasonName.text = seasonDefinition_.seasonName.ToUpper();
			labelSeasonInfo.text = seasonDefinition_.info.ToUpper();
			
			int gold = 0, silver = 0, bronze = 0;
			GameEngineSingleton<SeasonManager>.Instance.getTrophiesCount(seasonDefinition_, ref gold, ref silver, ref bronze);
			
			// All three images start dimmed. Each one with a count above zero is then set to
			// opaque white, so 0 gold leaves gold dimmed while 2 silver lights silver.
			imageTrophyGold.color = new Color(1.0f, 1.0f, 1.0f, 0.23529411764705882352941176470588f);
			imageTrophySilver.color = new Color(1.0f, 1.0f, 1.0f, 0.23529411764705882352941176470588f);
			imageTrophyBronze.color = new Color(1.0f, 1.0f, 1.0f, 0.23529411764705882352941176470588f);
			trophyGold.text = gold.ToString();
			trophySilver.text = silver.ToString();
			trophyBronze.text = bronze.ToString();
			
			if(gold != 0)
			{
				imageTrophyGold.color = Color.white;
			}
			
			if(silver != 0)
			{
				imageTrophySilver.color = Color.white;
			}
			
			if(bronze != 0)
			{
				imageTrophyBronze.color = Color.white;
			}
		}
	}
	
	public void Awake()
	{

	}
}
