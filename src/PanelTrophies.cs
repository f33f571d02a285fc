/*
 * Holds the set of trophy images for a season display.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelTrophies : MonoBehaviour
{
	public Image[] imageTrophies;


	public void SetTrophiesForSeason(SeasonDefinition seasonDefinition)
	{
		foreach(Image i in imageTrophies)
		{

		}
	}
}
