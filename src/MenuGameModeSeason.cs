/*
 * Shows the seasons of the game mode chosen in the player profile and, for the season in focus,
 * one of three views: a panel for unlocking it by watching videos, the info of a running season
 * (round table, knockout board, completion result), or a team picker for starting it. Awake wires
 * the page-change events of the season, team and info scroll views to OnSeasonSelected,
 * OnTeamSelected and OnSeasonInfoPanelSelected. Selecting a season runs RebuildSeason, which
 * switches panels and fills them through BuildSeasonInfo or BuildTeamNodes. The selected season
 * and team live in fields here and are mirrored into the PlayerProfile and SeasonManager
 * singletons. VerifySelection runs after each change to gate the Next button, whose first press
 * starts a season and whose later presses open the game settings menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class MenuGameModeSeason : Menu {

    /// <summary>
    /// Menu that OnBackClicked returns to.
    /// </summary>
    public Menu menuGameModeSelect;
    /// <summary>
    /// Looked up by name in Awake and used for every menu switch and for pushing the reset dialog.
    /// </summary>
    private MenuManager menuManager;
    public Text menuHeaderText;

    public PanelSeasonNode prefabSeasonNode;
    public PanelTeamNode prefabTeamNode;
    /// <summary>
    /// Set from the season scroll view page; RebuildSeason, BuildRoundTable and BuildKnockout
    /// dereference it without a null check, so a season page must have been reported before they
    /// run.
    /// </summary>
    [HideInInspector]
    public SeasonDefinition selectedSeason;
    /// <summary>
    /// Set by the team scroll view page, but BuildSeasonInfo overwrites it with the team stored for
    /// a running season.
    /// </summary>
    [HideInInspector]
    public TeamDefinition selectedTeam;
    [HideInInspector]
    public PanelSeasonNode selectedSeasonNode;
    [HideInInspector]
    public PanelTeamNode selectedTeamNode;

    /// <summary>
    /// Page changes of these three scroll views drive the selection handlers hooked up in Awake.
    /// </summary>
    public GameEngineSnapScrollView scrollViewSeasons;
    public GameEngineSnapScrollView scrollViewTeams;
    public GameEngineSnapScrollView scrollViewSeasonInfo;
    public Button buttonNext;
    public Text buttonLabelNext;
    public Text labelTeamOrStatsBig;
    public Text labelTeamOrStatsSmall;
    public Menu menuGameSettings;
    public Transform panelTeamSelect;
    public Transform panelSeasonInfo;
    /// <summary>
    /// Shown only for running seasons that have round-robin play, per
    /// SeasonManager.hasSeasonGotRoundRobin.
    /// </summary>
    public Transform pabelRoundTable;
    public Transform pabelSeasonStat;
    public Transform panelSeasonOptions;
    /// <summary>
    /// Compared by transform in OnSeasonInfoSubmit to decide which button receives a submit.
    /// </summary>
    public Transform panelUnlockByVideo;
    public Transform panelKnockOut;
    public Transform panelSeasonComplete;
    public Text labelSeasonInfoStat;
    public Text labelSeasonInfoTeamLeftStat;
    public Text labelSeasonInfoTeamRightStat;
    public Text labelSeasonInfoTeamLeftName;
    public Text labelSeasonInfoTeamRightName;
    public Image imageSeasonInfoTeamLeftLogo;
    public Image imageSeasonInfoTeamRightLogo;
    public Text labelSeasonCompleteResult;
    public Image imageSeasonCompleteTrophy;
    public Image imageSeasonCompleteTeamLogo;
    public Text labelSeasonCompleteTeamName;
    public Sprite spriteTrophyGold;
    public Sprite spriteTrophySilver;
    public Sprite spriteTrophyBronze;
    public Sprite spriteRankUp;
    public Sprite spriteRankDown;
    public Text labelWatchVideosLeft;
    public Transform panelRoundTableContent;
    public PanelRoundTableEntry prefabRoundTableEntry;
    public Button panelSeasonUnlockByVideoButton;
    public Button panelSeasonResetButton;
    /// <summary>
    /// Last page reported by scrollViewSeasonInfo; OnSeasonInfoSubmit routes input based on it.
    /// </summary>
    public Transform selectedSeasonInfoPanel;
    /// <summary>
    /// Optional; BuildKnockout sets its sprite only when it is assigned.
    /// </summary>
    public Image panelKnockoutNodeFinalLogo;
    public Dialog prefabDialog;

    public override void Awake()
    {
        base.Awake();
        // Requires an active object named "MenuManager" in the scene at Awake, otherwise
        // GetComponent is called on null and Awake throws.
        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
        // Subscribed once here and never removed, so the handlers stay attached for the life of
        // this component.
        scrollViewSeasons.onPageChange += OnSeasonSelected;
        scrollViewTeams.onPageChange += OnTeamSelected;
        scrollViewSeasonInfo.onPageChange += OnSeasonInfoPanelSelected;
    }

    public override void OnMenuShow()
    {
        // Page to scroll to; stays 0, the first listed season, when the last played season is not
        // among the listed nodes.
        int idx = 0;

        base.OnMenuShow();

        // Set menu header text.
        menuHeaderText.text = GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonsMenuTitle.ToUpper();

        // Remove old season nodes.
        GameEngineMisc.DestroyChildGameObjects(scrollViewSeasons.content, true);

        // Sort season list.
        List<SeasonDefinition> seasons = GameEngineSingleton<PlayerProfile>.Instance.seasonDefinitions;
        // Sorts the profile's own list in place with culture-sensitive String.Compare, so its
        // order changes for every other reader of seasonDefinitions too.
        seasons.Sort((x, y) => String.Compare(x.seasonName, y.seasonName));

        int count = 0;
        foreach (SeasonDefinition seasonDefinition in seasons)
        {
            // Do we need to filter the seasons list.
            if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.filterSeasons != null)
            {
                bool found = false;

                foreach (SeasonDefinition sd in GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.filterSeasons)
                {
                    // Matched by seasonName rather than by reference, so a filter entry only needs
                    // the same name.
                    if (sd.seasonName == seasonDefinition.seasonName)
                    {
                        found = true;
                        break;
                    }
                }

                // Skip to next season if not in the filtered list.
                if (!found)
                {
                    continue;
                }
            }

            PanelSeasonNode seasonNode = Instantiate(prefabSeasonNode.gameObject).GetComponent<PanelSeasonNode>();
            seasonNode.seasonDefinition = seasonDefinition;
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position under the new parent.
            seasonNode.transform.SetParent(scrollViewSeasons.content, false);

            // count only advances for nodes actually added, so idx is the page index inside the
            // scroll view; for sorted seasons A, B, C with A filtered out and C last played, idx
            // becomes 1.
            if (seasonDefinition.seasonName == GameEngineSingleton<PlayerProfile>.Instance.GetLastPlayedSeason(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition))
            {
                idx = count;
            }
            count++;
        }

        // Content must be rebuilt from the new children before ScrollTo can address a page by
        // index.
        scrollViewSeasons.RebuildContent();
        scrollViewSeasons.ScrollTo(idx);

        // Refreshes the Next button for whatever season and team are selected at this point.
        VerifySelection();
    }

    public override void OnMenuOpened()
    {
        base.OnMenuOpened();

        // Gives the Next button input focus only when it can be pressed; otherwise the base menu's
        // focus is left alone.
        if (buttonNext.interactable)
        {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
        }
    }

    public void BuildTeamNodes()
    {
        // Remove old teams nodes.
        GameEngineMisc.DestroyChildGameObjects(scrollViewTeams.content, true);

        // Old nodes are destroyed before this check, so with no season the team list ends up
        // empty.
        if (selectedSeason == null)
        {
            return;
        }

        // Sort team list.
        List<TeamDefinition> teams = selectedSeason.teams;
        // Sorts the season's own team list in place by name, which also fixes the page order used
        // by OnTeamSelected.
        teams.Sort((x, y) => String.Compare(x.nameTeam, y.nameTeam));

        foreach (TeamDefinition teamDefinition in teams)
        {
            PanelTeamNode teamNode = Instantiate(prefabTeamNode.gameObject).GetComponent<PanelTeamNode>();
            teamNode.gameMode = GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition;
            teamNode.season = selectedSeason;
            teamNode.teamDefinition = teamDefinition;
            teamNode.transform.SetParent(scrollViewTeams.content, false);
            // Uses the same (true, false) flags as the RequiresVideoWatchToUnlock check in
            // VerifySelection, so the node's video button and the Next button agree on whether the
            // team is locked.
            teamNode.UpdateWatchVideo(true, false);
            // The node's video button starts the ad flow that ends in
            // OnRewardedInterstitialCompleteUnlockTeam.
            teamNode.onWatchVideoClicked = OnWatchVideoUnlockTeam;
        }

        scrollViewTeams.RebuildContent();
        // Each rebuild starts the picker at the first team alphabetically.
        scrollViewTeams.ScrollTo(0);
    }

	public void BuildRoundTable()
	{
        // Remove old round table.
        GameEngineMisc.DestroyChildGameObjects(panelRoundTableContent, true);

        List<TeamDefinition> sorted;
        // Filled by sortSeasonEM through ref; its value is not read again in this method.
        int index = -1;
        bool isEM = selectedSeason.isEM;

        if (isEM)
        {
            // For isEM seasons the returned list is consumed in blocks of four, one block per
            // group.
            sorted = GameEngineSingleton<SeasonManager>.Instance.sortSeasonEM(selectedSeason, selectedTeam, ref index);
        }
        else
        {
            sorted = GameEngineSingleton<SeasonManager>.Instance.sortSeason(selectedSeason, selectedTeam);
        }

        int seasonRound = GameEngineSingleton<SeasonManager>.Instance.loadSeasonValue(selectedSeason, SeasonManager.StorageKey.SeasonRound);
        // Rise and fall arrows appear only from stored round 3 on; at round 2 every arrow stays
        // hidden.
        bool showRank = seasonRound > 2;
        int rank = 1;

        int cout = 0;
        int groupId = 1;
        // Construct entries.
        foreach (TeamDefinition team in sorted)
        {
            if (isEM)
            {
                // Post-increment makes entries 0, 4, 8 and so on open a new block: the first team
                // gets "GROUP 1", the fifth "GROUP 2", and rank restarts at 1 so ranks run 1 to 4
                // inside each group.
                if (cout++ % 4 == 0)
                {
                    PanelRoundTableEntry groupHeaderEntry = Instantiate(prefabRoundTableEntry.gameObject).GetComponent<PanelRoundTableEntry>();
                    // The header reuses the team entry prefab, stripped to a 30-unit row with no
                    // background sprite, no logo, no rank arrow and only the group title.
                    groupHeaderEntry.GetComponent<Image>().sprite = null;
                    groupHeaderEntry.GetComponent<LayoutElement>().minHeight = 30;
                    groupHeaderEntry.GetComponent<LayoutElement>().preferredHeight = 30;
                    groupHeaderEntry.imageLogo.enabled = false;
                    groupHeaderEntry.labelTeam.text = "GROUP "+ (groupId++);
                    groupHeaderEntry.labelGames.text = string.Empty;
                    groupHeaderEntry.labelWin.text = string.Empty;
                    groupHeaderEntry.labelLoss.text = string.Empty;
                    groupHeaderEntry.labelDraw.text = string.Empty;
                    groupHeaderEntry.labelPoints.text = string.Empty;
                    groupHeaderEntry.transform.SetParent(panelRoundTableContent, false);

                    groupHeaderEntry.imageRank.enabled = false;

                    rank = 1;
                }
            }
            PanelRoundTableEntry teamEntry = Instantiate(prefabRoundTableEntry.gameObject).GetComponent<PanelRoundTableEntry>();
            teamEntry.imageLogo.sprite = team.logo;
            // Pads single-digit ranks with two spaces so names line up with two-digit ranks: rank
            // 3 gives "  3. " and rank 12 gives "12. ".
            teamEntry.labelTeam.text = ((rank <= 9) ? "  " : string.Empty) + rank + ". " + team.nameTeam;
            rank++;
            teamEntry.labelGames.text = team.games.ToString();
            teamEntry.labelWin.text = team.won.ToString();
            teamEntry.labelLoss.text = team.lost.ToString();
            teamEntry.labelDraw.text = team.draws.ToString();
            teamEntry.labelPoints.text = team.points.ToString();
            // The sign of rankRelative picks the arrow: positive shows a green up arrow, negative
            // a red down arrow, and zero or an early round hides the image.
            if (showRank && (team.rankRelative > 0))
            {
                teamEntry.imageRank.enabled = true;
                teamEntry.imageRank.sprite = spriteRankUp;
                teamEntry.imageRank.color = new Color(0, 1, 0, 1);
            }
            else if (showRank && (team.rankRelative < 0))
            {
                teamEntry.imageRank.enabled = true;
                teamEntry.imageRank.sprite = spriteRankDown;
                teamEntry.imageRank.color = new Color(1, 0, 0, 1);
            }
            else
            {
                teamEntry.imageRank.enabled = false;
                teamEntry.imageRank.sprite = null;
            }
            teamEntry.transform.SetParent(panelRoundTableContent, false);

            // Highlight players team in the round table.
            if (team.nameTeam == GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.nameTeam)
            {
                teamEntry.panelHighlight.gameObject.SetActive(true);
                teamEntry.panelHighlight.GetComponent<Image>().color = new Color(200f / 255, 200f / 255, 88f / 255, 100f / 255);
            }

            // Highlight ais team in the round table.
            if ((GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2 != null) && (team.nameTeam == GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.nameTeam) && !GameEngineSingleton<SeasonManager>.Instance.isKOPhase(selectedSeason, selectedTeam))
            {
                teamEntry.panelHighlight.gameObject.SetActive(true);
                teamEntry.panelHighlight.GetComponent<Image>().color = new Color(206f / 255, 88f / 255, 90f / 255, 100f / 255);
            }
        }
	}

    // Method to update the scores in the knockout table.
    public void BuildKnockout()
    {
        // Uses the profile's team 1, while the round table's knockout check uses the selectedTeam
        // field; BuildSeasonInfo sets both to the same team before either builder runs.
        bool inKOPhase = GameEngineSingleton<SeasonManager>.Instance.isKOPhase(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1);
        TeamDefinition teamL = null;
        TeamDefinition teamR = null;
        int scoreL = 0;
        int scoreR = 0;
        string matchScores = string.Empty;
        SeasonManager sm = GameEngineSingleton<SeasonManager>.Instance;

        // Number of bracket nodes per column for the seven columns: 4, 2, 1 on one side, one
        // middle node, then 1, 2, 4; nodes are found by the name "PanelKnockoutNode.<col>.<row>".
        int[] cols = { 4, 2, 1, 1, 1, 2, 4 };

        for (int col = 0; col < 7; col++)
        {
            for (int row = 0; row < cols[col]; row++)
            {
                GameObject go;

                go = GameObject.Find("PanelKnockoutNode."+col+"."+row);

                // Nodes absent from the scene are skipped, so a layout may leave out any of these
                // names.
                if (go == null)
                    continue;

                PanelKnockoutNode node = go.GetComponent<PanelKnockoutNode>();

                // Cleared for every node so a node outside the knockout phase shows no teams
                // instead of the previous node's pair.
                teamR = null;
                teamL = null;
                if (inKOPhase)
                {
                    // Loads the pairing and aggregate score for this bracket slot plus the
                    // per-match score text.
                    sm.loadSeasonKO(selectedSeason, col, row, out teamL, out teamR, out scoreL, out scoreR);
                    matchScores = sm.loadSeasonKOscores(selectedSeason, col, row);
                }
                node.logoTeamLeft.enabled = false;
                node.labelTeamLeft.enabled = false;

                node.logoTeamRight.enabled = false;
                node.labelTeamRight.enabled = false;

                if (teamL != null)
                {
                    node.logoTeamLeft.enabled = true;
                    node.labelTeamLeft.enabled = true;

                    node.logoTeamLeft.sprite = teamL.logo;
                    node.labelTeamLeft.text = teamL.nameShort;
                }

                if (teamR != null)
                {
                    node.logoTeamRight.enabled = true;
                    node.labelTeamRight.enabled = true;

                    node.logoTeamRight.sprite = teamR.logo;
                    node.labelTeamRight.text = teamR.nameShort;
                }

                bool updateOpacity = false;
                // Score.
                if ((teamL == null) && (teamR == null))
                {
                    node.labelScore.text = string.Empty;
                    updateOpacity = true;
                }
                else if ((scoreL == 0) && (scoreR == 0))
                {
                    node.labelScore.text = "upcoming...";
                }
                else if (selectedSeason.KoBestof == 1)
                {
                    node.labelScore.text = string.Empty + matchScores;
                }
                else
                {
                    node.labelScore.text = string.Empty + scoreL + " : " + scoreR + "(" + matchScores + ")";
                }

                // Highlight team.
                if ((teamL == selectedTeam) || (teamR == selectedTeam))
                {
                    node.GetComponent<Image>().color = new Color(1, 1, 160f/255, 1);
                }
                else if (updateOpacity) {
                    node.GetComponent<Image>().color = new Color(160f / 255, 160f / 255, 160f / 255, 200f / 255);
                }
                else
                {
                    node.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                }
            }
        }

        if (panelKnockoutNodeFinalLogo != null)
        {
            panelKnockoutNodeFinalLogo.sprite = selectedSeason.spriteLogo;
        }
    }

    public void BuildSeasonInfo()
    {
        // Find the right team for player 1.
        bool home = true;
        // Replaces the picked team with the one stored for this season and game mode, looked up by
        // unique id, so a running season always shows the team it was started with.
        selectedTeam = GameEngineSingleton<PlayerProfile>.Instance.GetTeamByUniqueId(
            GameEngineSingleton<PlayerProfile>.Instance.GetSeasonTeam(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition)
        );
        GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 = this.selectedTeam;

        // Stores the opponent and the home flag in the profile; BuildRoundTable reads these right
        // after, so this order must stay.
        GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2 = GameEngineSingleton<SeasonManager>.Instance.getOpponent(selectedSeason, selectedTeam, out home);
        GameEngineSingleton<PlayerProfile>.Instance.homeMatch = home;

        // Round Table.
        BuildRoundTable();

        // Knockout Board.
        BuildKnockout();

        // Season Info.
        if (!GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(selectedSeason))
        {
            // Needs a non-null opponent from getOpponent whenever the season is not finished.
            imageSeasonInfoTeamLeftLogo.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo;
            imageSeasonInfoTeamRightLogo.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.logo;
            labelSeasonInfoTeamLeftName.text = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.nameTeam;
            labelSeasonInfoTeamRightName.text = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.nameTeam;

            if (GameEngineSingleton<SeasonManager>.Instance.isKOPhase(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1))
            {
                labelSeasonInfoStat.text = "Knock Out Phase";
                labelSeasonInfoTeamLeftStat.gameObject.SetActive(false);
                labelSeasonInfoTeamRightStat.gameObject.SetActive(false);
            }
            else
            {
                // Shows the stored round against the season's total, e.g. "Round 3 / 10".
                labelSeasonInfoStat.text = "Round " + GameEngineSingleton<SeasonManager>.Instance.loadSeasonValue(selectedSeason, SeasonManager.StorageKey.SeasonRound) + " / " + selectedSeason.rounds;
                // Rank and points come from per-team stored values, e.g. "Rank 2 , 15 points".
                labelSeasonInfoTeamLeftStat.text = "Rank " + GameEngineSingleton<SeasonManager>.Instance.loadSeasonTeamValue(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1, SeasonManager.StorageKey.SeasonRankCurrent)+" , "+ GameEngineSingleton<SeasonManager>.Instance.loadSeasonTeamValue(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1, SeasonManager.StorageKey.SeasonPoints) + " points";
                labelSeasonInfoTeamRightStat.text = "Rank " + GameEngineSingleton<SeasonManager>.Instance.loadSeasonTeamValue(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2, SeasonManager.StorageKey.SeasonRankCurrent) + " , " + GameEngineSingleton<SeasonManager>.Instance.loadSeasonTeamValue(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2, SeasonManager.StorageKey.SeasonPoints) + " points";
                labelSeasonInfoTeamLeftStat.gameObject.SetActive(true);
                labelSeasonInfoTeamRightStat.gameObject.SetActive(true);
            }
        }
    }

    public void OnTeamSelected(int index, Transform selectedPage)
    {
        // Takes the node from the page transform so OnTeamSelectSubmit can reach its watch-video
        // button.
        selectedTeamNode = selectedPage.GetComponent<PanelTeamNode>();
        selectedTeam = selectedPage.GetComponent<PanelTeamNode>().teamDefinition;

        VerifySelection();
    }

    public void OnSeasonSelected(int index, Transform selectedPage)
    {
        selectedSeasonNode = selectedPage.GetComponent<PanelSeasonNode>();
        // Any season change rebuilds all panels below, even when the same season is reported
        // again.
        selectedSeason = selectedPage.GetComponent<PanelSeasonNode>().seasonDefinition;

        RebuildSeason();
    }

    public void RebuildSeason()
    {
        // Fix 'left' from team scrollview when season is locked and message is thown to the right.
        UnityEngine.UI.Navigation nav = scrollViewSeasons.GetComponent<UnityEngine.UI.Selectable>().navigation;
        nav.selectOnRight = scrollViewSeasonInfo.GetComponent<UnityEngine.UI.Selectable>();
        scrollViewSeasons.GetComponent<UnityEngine.UI.Selectable>().navigation = nav;

        nav = buttonNext.GetComponent<UnityEngine.UI.Selectable>().navigation;
        nav.selectOnDown = scrollViewSeasonInfo.GetComponent<UnityEngine.UI.Selectable>();
        buttonNext.GetComponent<UnityEngine.UI.Selectable>().navigation = nav;

        // A season that still needs video views shows only the unlock panel, ahead of any running
        // or finished state.
        if (selectedSeason.RequiresVideoWatchToUnlock())
        {
            panelSeasonInfo.gameObject.SetActive(true);
            panelTeamSelect.gameObject.SetActive(false);
            panelUnlockByVideo.gameObject.SetActive(true);

            pabelSeasonStat.gameObject.SetActive(false);
            pabelRoundTable.gameObject.SetActive(false);
            panelKnockOut.gameObject.SetActive(false);
            panelSeasonComplete.gameObject.SetActive(false);
            panelSeasonOptions.gameObject.SetActive(false);
            buttonLabelNext.text = "CONTINUE";

            labelTeamOrStatsBig.text = "VIDEO";
            labelTeamOrStatsSmall.text = "WATCH";

            int videosLeft = selectedSeason.GetVideosToWatchLeft();
            // Pluralises by count: 1 gives "WATCH 1 VIDEO TO UNLOCK THIS SEASON", 3 gives "WATCH 3
            // VIDEOS TO UNLOCK THIS SEASON".
            labelWatchVideosLeft.text = "WATCH " + videosLeft + " VIDEO" + (videosLeft == 1 ? "" : "S") + " TO UNLOCK THIS SEASON";

            scrollViewSeasonInfo.RebuildContent();
            scrollViewSeasonInfo.ScrollTo(0);

        }
        else if (GameEngineSingleton<PlayerProfile>.Instance.IsSeasonRunning(selectedSeason))
        {
            panelSeasonInfo.gameObject.SetActive(true);
            panelTeamSelect.gameObject.SetActive(false);
            panelUnlockByVideo.gameObject.SetActive(false);

            // Round table and knockout board are shown per season format, so a season may show one
            // or both.
            pabelRoundTable.gameObject.SetActive(GameEngineSingleton<SeasonManager>.Instance.hasSeasonGotRoundRobin(selectedSeason));
            panelKnockOut.gameObject.SetActive(GameEngineSingleton<SeasonManager>.Instance.hasSeasonGotKOphase(selectedSeason));

            panelSeasonOptions.gameObject.SetActive(true);
            // Must run before the finished check below, since it sets the profile teams used for
            // the completion panel.
            BuildSeasonInfo();

            if (GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(selectedSeason))
            {
                panelSeasonComplete.gameObject.SetActive(true);
                pabelSeasonStat.gameObject.SetActive(false);
                buttonLabelNext.text = "FINISHED";

                string text = string.Empty;
                // result is a placing; 1, 2 and 3 choose the gold, silver and bronze trophy, and
                // any other value hides the trophy.
                int result = GameEngineSingleton<SeasonManager>.Instance.GetSeasonResult(selectedSeason, out text);

                labelSeasonCompleteResult.text = text;

                // Update selected season definition, this is normally done when selecting a new season but here we must force this due to the reorginization after the season complete.
                if (selectedSeasonNode != null)
                {
                    selectedSeasonNode.seasonDefinition = selectedSeason;
                }

                if (GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 != null)
                {
                    imageSeasonCompleteTeamLogo.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo;
                    labelSeasonCompleteTeamName.text = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.nameTeam;
                }

                if ((result >= 1) && (result <= 3))
                {
                    imageSeasonCompleteTrophy.gameObject.SetActive(true);
                    switch (result)
                    {
                        case 1:
                            imageSeasonCompleteTrophy.sprite = spriteTrophyGold;
                            break;

                        case 2:
                            imageSeasonCompleteTrophy.sprite = spriteTrophySilver;
                            break;

                        case 3:
                            imageSeasonCompleteTrophy.sprite = spriteTrophyBronze;
                            break;
                    }
                }
                else
                {
                    imageSeasonCompleteTrophy.gameObject.SetActive(false);
                }

                scrollViewSeasonInfo.RebuildContent();
                scrollViewSeasonInfo.ScrollTo(0);
            }
            else
            {
                scrollViewSeasonInfo.RebuildContent();

                // In the knockout phase a season with league rounds jumps to info page 2,
                // otherwise page 1; during the league phase it opens page 1.
                if (GameEngineSingleton<SeasonManager>.Instance.isKOPhase(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1))
                {
                    if (selectedSeason.rounds > 0)
                        scrollViewSeasonInfo.ScrollTo(2);
                    else
                        scrollViewSeasonInfo.ScrollTo(1);
                }
                else
                {
                    scrollViewSeasonInfo.ScrollTo(1);
                }

                panelSeasonComplete.gameObject.SetActive(false);
                buttonLabelNext.text = "CONTINUE";
                pabelSeasonStat.gameObject.SetActive(true);
            }

            labelTeamOrStatsBig.text = "ACTIVE SEASON";
            labelTeamOrStatsSmall.text = string.Empty;
        }
        else
        {
            // Season not started: show the team picker with navigation aimed at the team list.
            buttonLabelNext.text = "START SEASON";

            // Remove erlier navigation vayes required to allign season info panels with ui.
            nav = scrollViewSeasons.GetComponent<UnityEngine.UI.Selectable>().navigation;
            nav.selectOnRight = scrollViewTeams.GetComponent<UnityEngine.UI.Selectable>();
            scrollViewSeasons.GetComponent<UnityEngine.UI.Selectable>().navigation = nav;

            nav = buttonNext.GetComponent<UnityEngine.UI.Selectable>().navigation;
            nav.selectOnDown = scrollViewTeams.GetComponent<UnityEngine.UI.Selectable>();
            buttonNext.GetComponent<UnityEngine.UI.Selectable>().navigation = nav;

            panelSeasonInfo.gameObject.SetActive(false);
            panelTeamSelect.gameObject.SetActive(true);
            panelUnlockByVideo.gameObject.SetActive(false);

            pabelSeasonStat.gameObject.SetActive(false);
            pabelRoundTable.gameObject.SetActive(false);
            panelKnockOut.gameObject.SetActive(false);
            panelSeasonOptions.gameObject.SetActive(false);
            panelSeasonComplete.gameObject.SetActive(false);

            labelTeamOrStatsBig.text = "TEAM";
            labelTeamOrStatsSmall.text = "SELECT";
            // Builds team pages last so the picker's first page reflects the panels just switched
            // on.
            BuildTeamNodes();
        }

        // Runs after every branch because each one may have changed selectedSeason or
        // selectedTeam.
        VerifySelection();
    }

    private void VerifySelection()
    {
        // Disabled when either selection is missing, the season is locked, or the team still needs
        // video views; selectedTeam can still hold a team from the previously viewed season here.
        if ((selectedTeam == null) || (selectedSeason == null) || selectedSeason.IsLocked() || selectedTeam.RequiresVideoWatchToUnlock(true, false))
        {
            buttonNext.interactable = false;
        }
        else if (GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(selectedSeason))
        {
            buttonNext.interactable = false;
        }
        else
        {
            buttonNext.interactable = true;
        }
    }

    public void OnNextClicked()
    {
        // A finished season ignores the press entirely, before even the click sound.
        if (GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(selectedSeason))
            return;

        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // Read before SetSeasonRunning so the first press on a new season can be told apart from
        // later presses.
        bool seasonRunning = GameEngineSingleton<PlayerProfile>.Instance.IsSeasonRunning(selectedSeason);
        GameEngineSingleton<PlayerProfile>.Instance.SetSeasonRunning(selectedSeason, true);
        GameEngineSingleton<PlayerProfile>.Instance.SetLastPlayedSeason(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition);
        // Stores the chosen team for this season and mode; BuildSeasonInfo later reads it back via
        // GetSeasonTeam.
        GameEngineSingleton<PlayerProfile>.Instance.SetSeasonTeam(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition, this.selectedTeam);

        // First press only starts the season: RebuildSeason now takes the running branch, and
        // focus moves to the info pages, which are scrolled to page 0.
        if (!seasonRunning)
        {
            RebuildSeason();
            SaveSelection();
            scrollViewSeasonInfo.RebuildContent();
            scrollViewSeasonInfo.ScrollTo(0, true);
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewSeasonInfo.gameObject;
            return;
        }

        GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 = this.selectedTeam;
        GameEngineSingleton<PlayerProfile>.Instance.demo = false;
        // The menu's GameObject name is stored so play can come back to this menu afterwards.
        GameEngineSingleton<PlayerProfile>.Instance.returnToMenuAfterGame = this.name;
        GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition = selectedSeason;

        // Profile fields are set before switching so the settings menu sees this season and team.
        SaveSelection();

        menuManager.ShowMenu(menuGameSettings, true);
    }

    public void OnBackClicked()
    {
        // Called before the click and the switch back to the mode select menu.
        SaveSelection();
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        menuManager.ShowMenu(menuGameModeSelect, true);
    }

    public void OnOptionsClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
    }

    public void SaveSelection()
    {

    }

    public void OnResetSeason()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // The dialog's right button confirms and its left cancels; focus starts on the Reset
        // button.
        Dialog dialog = Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();
        dialog.labelHeader.text = "RESET SEASON";
        dialog.labelButtonLeft.text = "Cancel";
        dialog.labelButtonRight.text = "Reset";
        dialog.labelTitle.text = "Please confirm that you want to reset this season!";
        dialog.labelText.text = string.Empty;
        dialog.onRightButton = this.OnResetSeasonConfirm;
        dialog.onLeftButton = this.OnResetSeasonCancel;
        dialog.initialSelectedGameObject = dialog.panelButtonRight;
        menuManager.PushMenu(dialog);
    }

    public void OnResetSeasonConfirm()
    {
        // The reset is saved to storage before the rebuild, which then redraws the season from its
        // stored state.
        GameEngineSingleton<PlayerProfile>.Instance.ResetSeason(selectedSeason);
        GameEngineSingleton<GameEngineStorage>.Instance.Save();

        RebuildSeason();

        // Focus goes to whichever view the rebuild left active: the info pages, or the team list
        // when the season is no longer running.
        if (scrollViewSeasonInfo.gameObject.active)
        {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewSeasonInfo.gameObject;
        }
        else
        {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewTeams.gameObject;
        }
    }

    public void OnResetSeasonCancel()
    {
    }

    public void OnRewardedInterstitialComplete()
    {
        // Ad callbacks can arrive at any time, so a missing season is ignored.
        if (selectedSeason == null)
        {
            return;
        }

        // Counts one more watched video; RebuildSeason then either shows the lower remaining count
        // or unlocks the season.
        selectedSeason.IncWatchedVideos();

        RebuildSeason();
        if (scrollViewSeasonInfo.gameObject.active)
        {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewSeasonInfo.gameObject;
        }
        else
        {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewTeams.gameObject;
        }
    }

    public void OnRewardedInterstitialCompleteUnlockTeam()
    {
        if (selectedSeason == null)
        {
            return;
        }

        if (selectedTeam == null)
        {
            return;
        }

        // Counts the view on the currently selected team, whichever page is shown when the
        // callback arrives.
        selectedTeam.IncWatchedVideos();

        // Update the watch video button of the team.
        foreach (Transform trans in scrollViewTeams.content)
        {
            // Matches the node by short name and refreshes only the first match.
            if (trans.GetComponent<PanelTeamNode>().teamDefinition.nameShort == selectedTeam.nameShort)
            {
                trans.GetComponent<PanelTeamNode>().UpdateWatchVideo(true, false);
                break;
            }
        }
        // The team may now be unlocked, so the Next button is re-evaluated.
        VerifySelection();
    }

    public void OnWatchVideoUnlockTeam()
    {
        Debug.Log("+++ OnWatchVideoUnlockTeam");
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        
        // Starts the ad, then registers the team-unlock handler as the callback to run when the ad
        // reports completion.
        Adunion4Unity.Instance.ShowVideoAd("20");
        AdVedioCallBack.Instance.SetCallback(this.OnRewardedInterstitialCompleteUnlockTeam);
    }
    
    public void OnWatchVideoClicked()
    {
        Debug.Log("+++ OnWatchVideoClicked");
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // Same ad flow as the team unlock, but the callback counts the view on the season.
        Adunion4Unity.Instance.ShowVideoAd("20");
        AdVedioCallBack.Instance.SetCallback(this.OnRewardedInterstitialComplete);
    }

    public void Simulate(int index)
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // index is cast to Game.Team and selects the scores passed to simuRound: 1 passes 3 and 0,
        // 2 passes 0 and 3, and any other value passes 0 and 0.
        GameEngineSingleton<SeasonManager>.Instance.simuRound(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2, (Game.Team)index, (index == 1) ? 3 : 0, (index == 2) ? 3 : 0);
        RebuildSeason();
        GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewSeasonInfo.gameObject;
    }

    public void OnSeasonInfoPanelSelected(int index, Transform selectedPage)
    {
        // Only records the page; submit handling happens in OnSeasonInfoSubmit.
        selectedSeasonInfoPanel = selectedPage;
    }

    public void OnSeasonInfoSubmit()
    {
        // Sends a submit event to the button of the shown page, as if it were pressed; pages other
        // than the unlock and options panels ignore submit.
        if (selectedSeasonInfoPanel == panelUnlockByVideo.transform)
        {
            Button seasonButton = panelSeasonUnlockByVideoButton;
            PointerEventData p = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(seasonButton.gameObject, p, ExecuteEvents.submitHandler);                
        } 
        else if (selectedSeasonInfoPanel == panelSeasonOptions.transform)
        {
            Button seasonButton = panelSeasonResetButton;
            PointerEventData p = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(seasonButton.gameObject, p, ExecuteEvents.submitHandler);
        }
    }

    public void OnTeamSelectSubmit()
    {
        // Both the team and its node must come from a team page before a submit can be forwarded.
        if ((selectedTeam == null) || (selectedTeamNode == null)) {
            return;
        }
        
        // Submit only opens the video flow for a locked team; an unlocked team ignores it.
        if (selectedTeam.RequiresVideoWatchToUnlock(true, false)) {
            Button seasonButton = selectedTeamNode.buttonWatchVideo;
            PointerEventData p = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(seasonButton.gameObject, p, ExecuteEvents.submitHandler);
        }
    }
}
