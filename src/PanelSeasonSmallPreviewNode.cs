/*
 * Season selector button whose logo is the Image on the same object. Awake caches the Button and
 * the Image and starts the node unselected. The selected setter keeps the RGB values and sets
 * alpha to 1.0 when selected or 0.2 otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelSeasonSmallPreviewNode : MonoBehaviour
{
	[HideInInspector]
	public Button button;
	
	private Image imageLogo;
	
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
			// The setter writes through imageLogo, so it needs Awake to have run first.
			imageLogo.sprite = seasonDefinition_.spriteLogo;
		}
	}
	
	private bool selected_;
	public bool selected
	{
		get
		{
			return selected_;
		}
		set
		{
			selected_ = value;
			imageLogo.color = new Color(imageLogo.color.r, imageLogo.color.g, imageLogo.color.b, selected_ ? 1.0f : 0.2f);
		}
	}
	
	public void Awake()
	{
		button = this.GetComponent<Button>();
		imageLogo = GetComponent<Image>();
		
		selected = false;
	}
}
