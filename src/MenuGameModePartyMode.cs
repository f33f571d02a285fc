/*
 * Runs a party mode in which enabled players take turns, each playing one match per round with the
 * left and right teams and seasons kept in the storage plist. Opening the menu reloads the round
 * number and last player from the plist. SelectNextPlayer then picks who plays next and, once
 * every enabled player has played, closes the round by awarding won and lost rounds and raising
 * the round counter. The shared fields currentRound, activePlayer and clearRoundOnStart drive both
 * the row display in UpdatePlayers and the start checks in Validate. Starting a game marks the
 * active player as played and saves before handing over to the menu manager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class MenuGameModePartyMode : Menu {

	//PRIVATE

	private MenuManager menuManager;

	//PUBLIC

	public MenuGameModeQuickGame menuQuickGameMode;
	public Menu menuGameModeSelect;
	public Menu menuSelectSide;

	[HideInInspector]
	public TeamDefinition leftTeamSelected;
	[HideInInspector]
	public TeamDefinition rightTeamSelected;
	[HideInInspector]
	public SeasonDefinition leftSeasonSelected;
	[HideInInspector]
	public SeasonDefinition rightSeasonSelected;
	public GameObject panelInfo;
	public GameObject panelOverview;
	public Button buttonConfigure;
	public Button buttonNext;
	public Text buttonNextLabel;
	public PartyModePlayer[] players;
	public Text labelNotConfigured;
	public GameObject panelConfiguration;
	public Text leftTeamName;
	public Text rightTeamName;
	public Image leftTeamLogo;
	public Image rightTeamLogo;
	public Text buttonConfigureLabel;
	public Button buttonReset;
	public Text labelGamesPlayed;
	public Text labelLeader;
	public Text labelLoser;
	/// <summary>
	/// Round counter loaded from PartyMode_CurrentRound (default 1). A player counts as done for
	/// the round when lastRoundPlayed equals it.
	/// </summary>
	private int currentRound;
	/// <summary>
	/// Index into players of the last player who started a game, or -1 when none is stored.
	/// </summary>
	private int lastPlayedPlayer;
	public PartyModePlayer activePlayer;
	/// <summary>
	/// Set when a round closes. The next start then zeros every player's round goals, and until
	/// then UpdatePlayers keeps showing the finished round's ranks and winner or loser marks.
	/// </summary>
	public bool clearRoundOnStart;
	public Dialog prefabDialog;

	public override void Awake() {
		base.Awake();
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
	}

        // Load all data about round and rankings
	private void InitializeStorage() {
		activePlayer = null;

		// Defaults give round 1 and no last player, which is also the state after OnResetConfirm
		// removes both keys.
		currentRound = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("PartyMode_CurrentRound", 1);
		lastPlayedPlayer = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("PartyMode_LastPlayedPlayer", -1);

		if (lastPlayedPlayer != -1) {
			// The stored index must be within players. The last player is set as active so
			// SelectNextPlayer can move past them, or close the round.
			activePlayer = players[lastPlayedPlayer];
			SelectNextPlayer();
		} else {
			SelectFirstPlayer();
		}
	}

	// Not active players not taken into account
	private int FindNextPlayer(int index) {
		// Scans circularly from the slot after index. For example, with 4 players and index 2, it
		// checks 3, 0 and 1, then reaches 2 and returns -1; the starting slot itself is never
		// returned.
		int indexFirst = index;
		while (true) {
			index++;
			if (index >= players.Length) {
				index = 0;
			}
			if (index == indexFirst) {
				return -1;
			}

			if (players[index].player.isEnabled && players[index].player.lastRoundPlayed < currentRound) {
				return index;
			}
		}
	}

	// Check if there is any enabled player non played yet in the round.
	// --> Round is complete: no enabled player non played yet
	private bool IsRoundComplete() {
		// With no enabled players, or all of them done, this returns true.
		foreach (PartyModePlayer p in players) {
			if (p.player.isEnabled && p.player.lastRoundPlayed < currentRound) {
				return false;
			}
		}
		return true;
	}

	// Search for 1st enabled player non played yet in the round
	private void SelectFirstPlayer() {
		// Picks the lowest-index enabled player who has not played this round, or null when there
		// is none.
		foreach (PartyModePlayer p in players) {
			if (p.player.isEnabled && p.player.lastRoundPlayed < currentRound) {
				activePlayer = p;
				return;
			}
		}
		activePlayer = null;
		return;
	}

	private int CountPlayersActive() {
		int count = 0;
		foreach (PartyModePlayer p in players) {
			if (p.player.isEnabled) {
				count++;
			}
		}
		return count;
	}

	private void SelectNextPlayer() {
		// The active player only changes when more than one player is enabled and the current one
		// has played this round or was disabled.
		if (activePlayer != null && CountPlayersActive() > 1) {
			if (activePlayer.player.lastRoundPlayed == currentRound || !activePlayer.player.isEnabled) {
				int next = FindNextPlayer(activePlayer.index);
				if (next == -1) {
					// no other player left to play in this round
					if (IsRoundComplete()) {
						currentRound++;
						GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("PartyMode_CurrentRound", currentRound);

						// The worst rank is taken before any awards so every player is compared
						// against the same finished round.
						int worstRank = GetWorstRankInRound();

						// clear what is relevant for the previous round
						foreach (PartyModePlayer p in players) {
							if (GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingRound(p.player) == 1) {
								p.player.wonRounds++;
							}
							// When worstRank is 1, every player tied on rank 1. Nobody then gets a
							// lost round, while each rank-1 player still gets a won round.
							if (worstRank != 1 && GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingRound(p.player) == worstRank) {
								p.player.lostRounds++;
							}
							// Assigned inside the loop, so an empty players array leaves the flag
							// unchanged.
							clearRoundOnStart = true;
						}

						UpdateStats();
						// Every player's lastRoundPlayed is now below the new round, so this picks
						// the first enabled player.
						SelectFirstPlayer();
					}
				} else {
					activePlayer = players[next];
				}
			}
		}
		if (activePlayer == null) {
			// reset will fail, so set to 1st player in round
			SelectFirstPlayer();
		}

		// With fewer than two enabled players, no one is active, which keeps Validate and
		// OnStartClicked from starting a game.
		if (CountPlayersActive() < 2) {
			activePlayer = null;
		}
	}

	override public void OnMenuOpen() {
		base.OnMenuOpen();
		// Storage must be loaded first, because the panel choice and Validate both read the active
		// player and round.
		InitializeStorage();
		if (!IsConfigurationValid()) {
			ShowPanelInfo();
		} else {
			ShowPanelOverview();
		}
		Validate();
	}

	override public void OnMenuOpened() {
		base.OnMenuOpened();
		if (panelInfo.activeSelf) {
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
		} else {
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonConfigure.gameObject;
		}
		// An interactable Next button takes focus over the panel-based choice above.
		if (buttonNext.interactable) {
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
		}
	}

	public bool IsConfigurationValid() {
		// All four selections are reloaded from storage on every call, overwriting the fields, so
		// other methods may rely on them right after calling this.
		leftSeasonSelected = GameEngineSingleton<PlayerProfile>.Instance.GetSeasonByName(GameEngineSingleton<GameEngineStorage>.Instance.plist.getString("PartyMode_LeftSeason", null));
		rightSeasonSelected = GameEngineSingleton<PlayerProfile>.Instance.GetSeasonByName(GameEngineSingleton<GameEngineStorage>.Instance.plist.getString("PartyMode_RightSeason", null));
		leftTeamSelected = GameEngineSingleton<PlayerProfile>.Instance.GetTeamByUniqueId(GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("PartyMode_LeftTeam", -1));
		rightTeamSelected = GameEngineSingleton<PlayerProfile>.Instance.GetTeamByUniqueId(GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("PartyMode_RightTeam", -1));
		// A team that still needs a video watch to unlock is treated as not selected, which makes
		// the configuration invalid.
		if (leftTeamSelected != null && leftTeamSelected.RequiresVideoWatchToUnlock(false, true)) {
			leftTeamSelected = null;
		}
		if (rightTeamSelected != null && rightTeamSelected.RequiresVideoWatchToUnlock(false, true)) {
			rightTeamSelected = null;
		}

		if (leftSeasonSelected == null || rightSeasonSelected == null || leftTeamSelected == null || rightTeamSelected == null) {
			return false;
		}
		return true;
	}

	public bool IsPlayerConfigurationValid() {
		// minimum 2 player activated in order to be able to play in the group
		if (CountPlayersActive() >= 2) {
			return true;
		}
		return false;
	}

	public void ShowPanelInfo() {
		panelInfo.SetActive(true);
		panelOverview.SetActive(false);
		buttonNext.gameObject.SetActive(true);
		buttonNextLabel.text = "START";
		GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
	}

	public int GetWorstRankInRound() {
		// Starts at 1, so with no enabled players, or all tied, the result is 1. Otherwise it is
		// the largest round rank among enabled players.
		int worstRank = 1;
		foreach (PartyModePlayer p in players) {
			if (!p.player.isEnabled) {
				continue;
			}
			if (GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingRound(p.player) > worstRank) {
				worstRank = GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingRound(p.player);
			}
		}
		return worstRank;
	}

	public void UpdatePlayers() {
		// Every row is first reset to a dimmed, non-interactive state; only a valid configuration
		// brings rows back below.
		foreach (PartyModePlayer p in players) {
			p.inputName.text = p.player.playerName;
			p.labelRank.text = string.Empty;
			p.labelRankRound.text = string.Empty;
			p.labelGoals.text = string.Empty;
			p.labelGoalsRound.text = string.Empty;
			p.labelEnable.text = string.Empty;
			p.imageBackground.color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
			p.canvasGroupContent.alpha = 0.5f;
			p.buttonState.interactable = false;
			p.buttonNext.gameObject.SetActive(false);
			p.imageTrophy.gameObject.SetActive(false);
			p.imageTrophyLoser.gameObject.SetActive(false);
		}

		if (IsConfigurationValid()) {
			foreach (PartyModePlayer p in players) {
				p.buttonState.interactable = true;
				if (p.player.isEnabled) {
					p.imageBackground.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
					p.canvasGroupContent.alpha = 1.0f;
					p.labelEnable.text = "DISABLE";
					p.labelGoalsRound.gameObject.SetActive(true);
					int rank = GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingTotal(p.player);
					// Only ranks 1 to 4 get a label; any other rank leaves the empty text set in
					// the reset loop.
					switch (rank)
					{
					case 1 :
						p.labelRank.text = "1st";
						break;
					case 2:
						p.labelRank.text = "2nd";
						break;
					case 3:
						p.labelRank.text = "3rd";
						break;
					case 4:
						p.labelRank.text = "4th";
						break;
					}
					// A player who has never played shows no total rank.
					if (p.player.lastRoundPlayed == 0) {
						p.labelRank.text = string.Empty;
					}
					rank = GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingRound(p.player);
					switch (rank)
					{
					case 1 :
						p.labelRankRound.text = "1st";
						break;
					case 2:
						p.labelRankRound.text = "2nd";
						break;
					case 3:
						p.labelRankRound.text = "3rd";
						break;
					case 4:
						p.labelRankRound.text = "4th";
						break;
					}
					// Players still to play this round hide their round rank and goals, except
					// right after a round closed, when the finished round stays visible.
					if (p.player.lastRoundPlayed < currentRound && !clearRoundOnStart) {
						p.labelRankRound.text = string.Empty;
						p.labelGoalsRound.gameObject.SetActive(false);
					}
					p.imageLoserRound.gameObject.SetActive(false);
					p.imageWinnerRound.gameObject.SetActive(false);
					if (clearRoundOnStart) {
						// Rank 1 first, so when everyone ties at 1 every row shows the winner mark,
						// as each gained a won round and no lost round.
						if (rank == 1) {
							p.imageWinnerRound.gameObject.SetActive(true);
						} else if (rank == GetWorstRankInRound()) {
							p.imageLoserRound.gameObject.SetActive(true);
						}
					}
					p.labelGoals.text = "Total  " + p.player.goalsSelfTotal + " : " + p.player.goalsOtherTotal;
					p.labelGoalsRound.text = string.Empty + p.player.goalsSelfRound + " : " + p.player.goalsOtherRound + string.Empty;
					// Players who already played read WAITING, any other enabled player can be
					// picked with SELECT, and the active one reads NEXT on a green background.
					if (p.player.lastRoundPlayed == currentRound) {
						p.buttonNext.gameObject.SetActive(true);
						p.labelNext.text = "WAITING";
					} else if (p != activePlayer) {
						p.buttonNext.gameObject.SetActive(true);
						p.labelNext.text = "SELECT";
					} else if (p == activePlayer) {
						p.buttonNext.gameObject.SetActive(true);
						p.labelNext.text = "NEXT";
						p.imageBackground.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);
					}
					if (p.player.wonRounds > 0) {
						p.imageTrophy.gameObject.SetActive(true);
						p.labelTrophy.text = "" + p.player.wonRounds;
					}
					if (p.player.lostRounds > 0) {
						p.imageTrophyLoser.gameObject.SetActive(true);
						p.labelTrophyLoser.text = "" + p.player.lostRounds;
					}
				} else {
					p.labelEnable.text = "ENABLE";
				}
			}
		}
	}

	public void OnPlayerStateChanged(int index) {
		GameObject selected = GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject;

		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		// Enabling or disabling a player changes the active-player count, which SelectNextPlayer
		// and Validate both depend on.
		players[index].player.isEnabled = !players[index].player.isEnabled;

		// If the active player was just disabled, play moves to the next eligible player.
		if (players[index] == activePlayer && !players[index].player.isEnabled) {
			SelectNextPlayer();
		}

		// Covers enabling a second player when none was active, since fewer than two enabled
		// players leaves activePlayer null.
		if (activePlayer == null) {
			SelectNextPlayer();
		}

		UpdatePlayers();
		Validate();

		// The selection captured on entry is put back after the refresh.
		GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = selected;
	}

	public void OnPlayerNextClicked(int index) {
		GameObject selected = GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject;

		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		// Only an enabled player who has not played this round can become active; otherwise the
		// click only refreshes the rows.
		if (players[index].player.isEnabled && players[index].player.lastRoundPlayed < currentRound) {
			activePlayer = players[index];
		}

		UpdatePlayers();
		Validate();

		GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = selected;
	}

	public void UpdateConfiguration() {
		if (!IsConfigurationValid()) {
			labelNotConfigured.gameObject.SetActive(true);
			panelConfiguration.SetActive(false);
			buttonConfigureLabel.text = "CONFIGURE";
			buttonReset.gameObject.SetActive(false);
		} else {
			labelNotConfigured.gameObject.SetActive(false);
			// The team fields read below are non-null here because IsConfigurationValid has just
			// loaded and checked them.
			panelConfiguration.SetActive(true);
			buttonConfigureLabel.text = "CHANGE";
			buttonReset.gameObject.SetActive(true);
			leftTeamName.text = leftTeamSelected.nameTeam;
			rightTeamName.text = rightTeamSelected.nameTeam;
			leftTeamLogo.sprite = leftTeamSelected.logo;
			rightTeamLogo.sprite = rightTeamSelected.logo;
		}
	}

	public void UpdateStats() {
		labelGamesPlayed.text = "Round " + currentRound;
		labelLeader.text = string.Empty;
		labelLoser.text = string.Empty;
	}

	public void ShowPanelOverview() {
		panelInfo.SetActive(false);
		panelOverview.SetActive(true);
		buttonNextLabel.text = "START";
		UpdateConfiguration();
		UpdateStats();
		UpdatePlayers();
		GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonConfigure.gameObject;
	}

	public void OnConfigureClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuManager.ShowMenu(menuQuickGameMode, true, -1f);
	}

	public void OnResetClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		Dialog dlg = GameObject.Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();
		dlg.labelHeader.text = "RESET STATS";
		dlg.labelButtonLeft.text = "Cancel";
		dlg.labelButtonRight.text = "Reset";
		dlg.labelTitle.text = "Please confirm that you want to reset the stats!";
		dlg.labelText.text = string.Empty;
		// Only the right button is wired, so Cancel leaves all stats untouched.
		dlg.onRightButton = OnResetConfirm;
		dlg.initialSelectedGameObject = dlg.panelButtonRight;
		menuManager.PushMenu(dlg);
	}

	public void OnResetConfirm() {
		// Removing the keys makes InitializeStorage fall back to round 1 with no last player. Team
		// and season keys are kept, so the configuration survives a reset.
		GameEngineSingleton<GameEngineStorage>.Instance.plist.Remove("PartyMode_CurrentRound");
		GameEngineSingleton<GameEngineStorage>.Instance.plist.Remove("PartyMode_LastPlayedPlayer");

		foreach (PartyModePlayer p in players) {
			p.player.Reset();
		}
		// Cleared so the reset rows show no leftover winner or loser marks.
		clearRoundOnStart = false;
		InitializeStorage();
		ShowPanelOverview();
		Validate();
	}

	public void OnBackClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuManager.ShowMenu(menuGameModeSelect, true, -1f);
	}

	public void OnStartClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		// The first press from the info panel only switches to the overview. Later presses need
		// the same three conditions Validate checks.
		if (panelInfo.activeSelf) {
			ShowPanelOverview();
		} else if (IsConfigurationValid() && IsPlayerConfigurationValid() && activePlayer != null) {
			GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 = leftTeamSelected;
			GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2 = rightTeamSelected;
			GameEngineSingleton<PlayerProfile>.Instance.demo = false;
			GameEngineSingleton<PlayerProfile>.Instance.returnToMenuAfterGame = name;
			GameEngineSingleton<PlayerProfile>.Instance.homeMatch = true;

			GameEngineSingleton<PlayerProfile>.Instance.partyPlayer = activePlayer.player;
			GameEngineSingleton<PlayerProfile>.Instance.LoadGameOptionsForCurrentGameMode();

			// The player is marked as played, and their index saved, before the game starts. On
			// return, InitializeStorage then moves on to the next player or closes the round.
			activePlayer.player.lastRoundPlayed = currentRound;

			GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("PartyMode_LastPlayedPlayer", activePlayer.index);

			// The first game of a new round zeros every player's round goals and sets all to play
			// before the save.
			if (clearRoundOnStart) {
				foreach (PartyModePlayer p in players) {
					p.player.goalsSelfRound = 0;
					p.player.goalsOtherRound = 0;
					p.player.toPlay = true;
				}
			}
			clearRoundOnStart = false;
			GameEngineSingleton<GameEngineStorage>.Instance.Save();

			// Set after the loop above, which would otherwise mark this player as still to play.
			activePlayer.player.toPlay = false;

			GameEngineSingleton<PlayerProfile>.Instance.players = 1;
			GameEngineSingleton<PlayerProfile>.Instance.playersTeam[0] = Game.Team.Team1;
			GameEngineSingleton<PlayerProfile>.Instance.playersTeam[1] = Game.Team.NotSet;
			GameEngineSingleton<PlayerProfile>.Instance.playersTeam[2] = Game.Team.NotSet;
			GameEngineSingleton<PlayerProfile>.Instance.playersTeam[3] = Game.Team.NotSet;

			// Two or more connected controllers send the player to side selection first; otherwise
			// the game starts directly.
			if (GameEngineSingleton<GameEngineInput>.Instance.ConnectedControllersCount() >= 2) {
				menuManager.ShowMenu(menuSelectSide, true, -1f);
			} else {
				menuManager.StartGame(menuManager.CurrentMenu);    
			}
		}
	}

	public void Validate() {
		// Next is usable on the info panel; on the overview it needs a valid configuration, two or
		// more enabled players and an active player.
		buttonNext.interactable = false;
		if (panelInfo.activeSelf) {
			buttonNext.interactable = true;
			return;
		}
		if (IsConfigurationValid() && IsPlayerConfigurationValid() && activePlayer != null) {
			buttonNext.interactable = true;
			return;
		}
	}

	/// <summary>
	/// Records a random result for the active player using the same bookkeeping as OnStartClicked,
	/// then reloads and redraws the menu.
	/// </summary>
	public void SimulateWin() {
		if (activePlayer == null) {
			return;
		}
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        if (clearRoundOnStart) {
			foreach (PartyModePlayer p in players) {
				p.player.goalsSelfRound = 0;
				p.player.goalsOtherRound = 0;
				p.player.toPlay = true;
			}
		}
		clearRoundOnStart = false;
		activePlayer.player.toPlay = false;

		activePlayer.player.lastRoundPlayed = currentRound;
		// The upper bound of the integer Random.Range is exclusive, so each score is 0 to 4. For
		// example, 3 and 1 add 3 to the player's own goals and 1 to the other side's, in both the
		// round and total counts.
		int scoreTeam1 = Random.Range(0, 5);
		int scoreTeam2 = Random.Range(0, 5);

		activePlayer.player.goalsSelfRound += scoreTeam1;
		activePlayer.player.goalsOtherRound += scoreTeam2;

		activePlayer.player.goalsSelfTotal += scoreTeam1;
		activePlayer.player.goalsOtherTotal += scoreTeam2;

		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("PartyMode_LastPlayedPlayer", activePlayer.index);

		GameEngineSingleton<GameEngineStorage>.Instance.Save();

		// Reloading storage runs SelectNextPlayer from the saved last player, which moves play on
		// or closes the round when everyone is done.
		InitializeStorage();
		if (!IsConfigurationValid()) {
			ShowPanelInfo();
		} else {
			ShowPanelOverview();
		}
		Validate();
	}
}
