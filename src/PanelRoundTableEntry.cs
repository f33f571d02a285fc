/*
 * Holds a team logo and name, labels for games, wins, draws, losses and points, a highlight and a
 * rank image.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelRoundTableEntry : MonoBehaviour
{
	public Image imageLogo;
	public Text labelTeam;
	public Text labelGames;
	public Text labelWin;
	public Text labelDraw;
	public Text labelLoss;
	public Text labelPoints;
	public Image panelHighlight;
	
	public Image imageRank;
}
