/*
 * Holds a score label plus the left and right team names and logos.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelKnockoutNode : MonoBehaviour
{
	public Text labelScore;
	public Text labelTeamLeft;
	public Text labelTeamRight;
	public Image logoTeamLeft;
	public Image logoTeamRight;
}
