using UnityEngine;
using UnityEngine.UI;

// A row of the party overview; index is its place in MenuGameModePartyMode.players and picks the
// profile's party player.
public class PartyModePlayer : MonoBehaviour
{
	public int index;
	public InputField inputName;
	public Text labelRank;
	public Text labelRankRound;
	public Text labelGoals;
	public Text labelGoalsRound;
	public Text labelEnable;
	public Text labelNext;
	public Text labelTrophy;
	public Text labelTrophyLoser;
	public Image imageBackground;
	public CanvasGroup canvasGroupContent;
	public Button buttonState;
	public Button buttonNext;
	public Image imageTrophy;
	public Image imageTrophyLoser;
	public Image imageLoserRound;
	public Image imageWinnerRound;

	public PartyPlayer player
	{
		get { return GameEngineSingleton<PlayerProfile>.Instance.partyPlayers[index]; }
	}

	// The end of editing inputName: its text is the party player's name.
	public void OnNameEdited(string name)
	{
		player.playerName = name;
		inputName.text = player.playerName;
	}
}
