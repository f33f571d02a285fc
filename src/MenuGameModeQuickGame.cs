/*
 * Drives a two-sided team picker for a quick or party match, where each side first chooses a
 * season and then a team from that season. OnMenuShow rebuilds both season lists and restores the
 * last saved seasons and teams. Season clicks rebuild that side's team nodes through SelectSeason
 * and BuildTeamNodes. Page-change events from the team scroll views then set the selected team,
 * and VerifySelection gates the Next button on both picks. Next and Back store the picks under
 * keys prefixed by storageKey, so party mode and quick game each keep their own memory.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class MenuGameModeQuickGame : Menu
{
    /// <summary>
    /// Menu shown by OnBackClicked.
    /// </summary>
    public Menu menuGameModeSelect;

    private MenuManager menuManager;

    public Transform panelSeasonNodesLeft;
    public Transform panelSeasonNodesRight;
    public GameEngineSnapScrollView scrollViewSeasonsLeft;
    public GameEngineSnapScrollView scrollViewSeasonsRight;

    public GameEngineSnapScrollView scrollViewTeamsLeft;
    public GameEngineSnapScrollView scrollViewTeamsRight;
    public Transform panelTeamNodesLeft;
    public Transform panelTeamNodesRight;

    public PanelSeasonSmallPreviewNode prefabPanelSeasonNode;
    public PanelTeamNode prefabPanelTeamNode;

    /// <summary>
    /// Set by the team scroll views' page-change handlers, cleared on season change, and read by
    /// VerifySelection, SaveSelection and OnNextClicked.
    /// </summary>
    public TeamDefinition leftTeamSelected;
    public TeamDefinition rightTeamSelected;
    /// <summary>
    /// Restored from storage in OnMenuShow and changed by season clicks; SelectSeasonLeft and
    /// SelectSeasonRight step from it.
    /// </summary>
    public SeasonDefinition leftSeasonSelected;
    public SeasonDefinition rightSeasonSelected;

    public Button buttonNext;

    public Transform teamSelectBackgroundLeft;
    public Transform teamSelectBackgroundRight;

    public Text labelQuickGame;

    /// <summary>
    /// Menu shown by OnNextClicked once both teams are chosen.
    /// </summary>
    public Menu  menuGameSettings;

    /// <summary>
    /// Prefix for every stored selection key, set in OnMenuShow from the selected game mode, so
    /// each mode keeps its own saved seasons and teams.
    /// </summary>
    public string storageKey;

    public override void Awake()
    {     
        base.Awake();

        // Looks the manager up by scene object name, so a MenuManager object with exactly that
        // name must exist.
        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();

        // Subscribed once here rather than on each show, so repeated visits do not stack duplicate
        // handlers.
        scrollViewTeamsLeft.onPageChange += OnLeftTeamChanged;
        scrollViewTeamsRight.onPageChange += OnRightTeamChanged;
    }

    public override void OnMenuShow()
    {
        if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.partyMode)
        {
            this.labelQuickGame.text = "PARTY MODE";
            this.storageKey = "PartyMode";
        }
        else
        {
            this.labelQuickGame.text = "QUICK GAME";
            this.storageKey = "QuickGame";
        }

        // Both backgrounds start visible and are hidden only when a team page is reported for that
        // side.
        teamSelectBackgroundLeft.gameObject.SetActive(true);
        teamSelectBackgroundRight.gameObject.SetActive(true);

        leftTeamSelected = null;
        rightTeamSelected = null;

        // An empty or unknown stored name leaves the season null, which makes the loop below pick
        // the first eligible season instead.
        leftSeasonSelected  = GameEngineSingleton<PlayerProfile>.Instance.GetSeasonByName(GameEngineSingleton<GameEngineStorage>.Instance.plist.getString(storageKey+"_LeftSeason", null));
        rightSeasonSelected = GameEngineSingleton<PlayerProfile>.Instance.GetSeasonByName(GameEngineSingleton<GameEngineStorage>.Instance.plist.getString(storageKey + "_RightSeason", null));

        // Old nodes are cleared so repeated shows do not append a second set of season nodes.
        GameEngineMisc.DestroyChildGameObjects(panelSeasonNodesLeft, true, true);
        GameEngineMisc.DestroyChildGameObjects(panelSeasonNodesRight, true, true);

        // This is the profile's own list, so the sort below reorders it in place for every other
        // reader as well.
        List<SeasonDefinition> seasons = GameEngineSingleton<PlayerProfile>.Instance.seasonDefinitions;

        // sort by name

        seasons.Sort((x, y) => string.Compare(x.seasonName, y.seasonName));

        // move champions to 0-th index

        SeasonDefinition seasonChampions = null;

        // There is no break, so if several seasons match the name, the last one found is moved to
        // the front.
        foreach (SeasonDefinition season in seasons)
        {
            if (season.name == "Seasonnationalteam")
            {
                seasonChampions = season;
            } 
        }

        if (seasonChampions != null)
        {
            seasons.Remove(seasonChampions);
            seasons.Insert(0, seasonChampions);
        }

        PanelSeasonSmallPreviewNode selectedSeasonNodeLeft  = null;
        PanelSeasonSmallPreviewNode selectedSeasonNodeRight = null;

        foreach (SeasonDefinition season in seasons)
        {
            // Ineligible seasons get no node, so a stored season that is not eligible matches no
            // node and leaves that side's team panel empty.
            if (!season.isQuickGameEligible)
            {
                continue;
            }

            //
            // make season menu choice
            //

            PanelSeasonSmallPreviewNode seasonNodeLeft = Instantiate(prefabPanelSeasonNode.gameObject).GetComponent<PanelSeasonSmallPreviewNode>();
            // Each side gets its own node, because a node can have only one parent and one
            // selected state.
            PanelSeasonSmallPreviewNode seasonNodeRight = Instantiate(prefabPanelSeasonNode.gameObject).GetComponent<PanelSeasonSmallPreviewNode>();

            seasonNodeLeft.seasonDefinition = season;
            seasonNodeLeft.transform.SetParent(panelSeasonNodesLeft, false);

            // The lambda captures the loop-local node, so each listener reports the node it was
            // created with.
            seasonNodeLeft.button.onClick.AddListener(() => {
                OnLeftSeasonSelected(seasonNodeLeft);
            });

            // When nothing was stored, the first eligible season takes the selection, and after
            // that only an exact match can replace it.
            if (season == leftSeasonSelected || leftSeasonSelected == null)
            {
                leftSeasonSelected   = season;
                selectedSeasonNodeLeft  = seasonNodeLeft;
            }

            seasonNodeRight.seasonDefinition = season;
            seasonNodeRight.transform.SetParent(panelSeasonNodesRight, false);

            seasonNodeRight.button.onClick.AddListener(()=> {
                OnRightSeasonSelected(seasonNodeRight);
            });

            if (season == rightSeasonSelected || rightSeasonSelected == null)
            {
                rightSeasonSelected   = season;
                selectedSeasonNodeRight  = seasonNodeRight;
            }
        }

        // Builds each side's team nodes for the chosen season before the views are scrolled, so
        // the scroll calls below find pages to land on.
        SelectSeason(scrollViewTeamsLeft, panelSeasonNodesLeft, panelTeamNodesLeft, selectedSeasonNodeLeft);
        SelectSeason(scrollViewTeamsRight, panelSeasonNodesRight, panelTeamNodesRight, selectedSeasonNodeRight);

        scrollViewTeamsLeft.ScrollTo(0, false);
        // The right side defaults to page 1 and the left to page 0, so with no saved teams the two
        // sides start on different teams in sorted order.
        scrollViewTeamsRight.ScrollTo(1, false);

        // Content is rebuilt before ScrollToNode, so the new season nodes are laid out when the
        // view looks for them.
        scrollViewSeasonsLeft.RebuildContent();

        if (selectedSeasonNodeLeft != null)
        {
            scrollViewSeasonsLeft.ScrollToNode(selectedSeasonNodeLeft.transform, false);
        }

        scrollViewSeasonsRight.RebuildContent();

        if (selectedSeasonNodeRight != null)
        {
            scrollViewSeasonsRight.ScrollToNode(selectedSeasonNodeRight.transform, false);
        }

        //
        // deal with restoring team selections from previous time screen was accessed
        //

        TeamDefinition teamDefinitionLeft  = GameEngineSingleton<PlayerProfile>.Instance.GetTeamByUniqueId(GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(storageKey + "_LeftTeam", -1));
        TeamDefinition teamDefinitionRight = GameEngineSingleton<PlayerProfile>.Instance.GetTeamByUniqueId(GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(storageKey + "_RightTeam", -1));

        // A stored team id of -1, or one no longer found, leaves the view's default page and the
        // team it reported as the selection.

        // Counts the position among the team nodes, which sit in the sorted order built by
        // BuildTeamNodes; a team from another season finds no match and leaves the default page.
        // ScrollTo reports the page, which selects the node's team.
        int iTeam = 0;

        // setup left page centering

        if (teamDefinitionLeft != null)
        {
            foreach (Transform transformTeamNode in panelTeamNodesLeft)
            {
                PanelTeamNode teamNode = transformTeamNode.GetComponent<PanelTeamNode>();

                if (teamNode.teamDefinition.nameTeam == teamDefinitionLeft.nameTeam)
                {
                    scrollViewTeamsLeft.ScrollTo(iTeam, false);
                    break;
                }

                iTeam++;
            }
        }

        // setup right page centering

        if (teamDefinitionRight != null)
        {
            // Reset because the left loop left the counter at the left match or at the left
            // panel's size.
            iTeam = 0;

            foreach (Transform transformTeamNode in panelTeamNodesRight)
            {
                PanelTeamNode teamNode = transformTeamNode.GetComponent<PanelTeamNode>();

                if (teamNode.teamDefinition.nameTeam == teamDefinitionRight.nameTeam)
                {
                    scrollViewTeamsRight.ScrollTo(iTeam, false);
                    break;
                }

                iTeam++;
            }
        }

        // Re-checked after all scrolling, because each ScrollTo may have changed a selected team.
        VerifySelection();
    }

    /// <summary>
    /// Next is enabled only when both sides have a team and neither team reports that a video must
    /// still be watched to unlock it.
    /// </summary>
    private void VerifySelection()
    {
        if (leftTeamSelected == null || rightTeamSelected == null ||
            leftTeamSelected.RequiresVideoWatchToUnlock(false, true) || rightTeamSelected.RequiresVideoWatchToUnlock(false, true))
        {
            this.buttonNext.interactable = false;
        }
        else
        {
            this.buttonNext.interactable = true;
        }
    }

    public void BuildTeamNodes(GameEngineSnapScrollView scrollView, Transform panelTeamNodes, PanelSeasonSmallPreviewNode seasonNode)
    {
        // An empty panel is still rebuilt when seasonNode is null, so the view ends up with no
        // pages.
        GameEngineMisc.DestroyChildGameObjects(panelTeamNodes, true, true);

        if (seasonNode != null)
        {
            List<TeamDefinition> teams = seasonNode.seasonDefinition.teams;

            // sort by team name

            teams.Sort((x, y) => string.Compare(x.nameTeam, y.nameTeam));

            foreach (TeamDefinition teamDefinition in teams)
            {
                PanelTeamNode teamNode = Instantiate(prefabPanelTeamNode.gameObject).GetComponent<PanelTeamNode>();

                teamNode.gameMode = GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition;
                // Nodes here are built with a null season and the current game mode.
                teamNode.season = null;
                teamNode.teamDefinition = teamDefinition;

                teamNode.transform.SetParent(panelTeamNodes, false);

                // The side is told apart by the panel reference, which picks the side's video
                // handler; right-side nodes also hide trophies.
                if (panelTeamNodesLeft == panelTeamNodes)
                {
                    teamNode.onWatchVideoClicked = new Action(this.OnWatchVideoClickedLeft);
                }
                else
                {
                    teamNode.onWatchVideoClicked = new Action(this.OnWatchVideoClickedRight);
                    teamNode.HideTrophies(true);
                }

                // Sets the node's watch-video state as soon as it is built.
                teamNode.UpdateWatchVideo(false, true);
            }
        }

        // Called on every path, so the view's pages always match the panel's current children.
        scrollView.RebuildContent();
    }

    public override void OnMenuOpened()
    {
        base.OnMenuOpened();

        // setup focus

        if (buttonNext.interactable)
        {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
        }
    }

    /// <summary>
    /// Refreshes the watch-video state of the first node on each side whose short name matches,
    /// since the same team can show on both sides when they share a season.
    /// </summary>
    public void UpdateWatchVideo(TeamDefinition teamDefinition)
    {
        // update left panel

        foreach (Transform transformTeamNode in panelTeamNodesLeft)
        {
            PanelTeamNode teamNode = transformTeamNode.GetComponent<PanelTeamNode>();

            if (teamNode.teamDefinition.nameShort == teamDefinition.nameShort)
            {
                teamNode.UpdateWatchVideo(false, true);
                break;
            }
        }

        // reupdate right panel

        foreach (Transform transformTeamNode in panelTeamNodesRight)
        {
            PanelTeamNode teamNode = transformTeamNode.GetComponent<PanelTeamNode>();

            if (teamNode.teamDefinition.nameShort == teamDefinition.nameShort)
            {
                teamNode.UpdateWatchVideo(false, true);
                break;
            }
        }
    }

    public void OnRewardedInterstitialCompleteLeft()
    {
        // Whichever team is selected on that side when the callback runs gets credit for the
        // watched video.
        if (this.leftTeamSelected == null)
        {
            return;
        }

        // After the count goes up, the nodes and the Next button are refreshed so an unlocked team
        // can be used right away.
        leftTeamSelected.IncWatchedVideos();

        UpdateWatchVideo(leftTeamSelected);
        VerifySelection();
    }

    public void OnRewardedInterstitialCompleteRight()
    {
        if (this.rightTeamSelected == null)
        {
            return;
        }

        rightTeamSelected.IncWatchedVideos();

        UpdateWatchVideo(rightTeamSelected);
        VerifySelection();
    }

    public void OnWatchVideoClickedLeft()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        // Starts a video ad and registers the left-side completion handler for it; the right-side
        // version differs only in its handler.
        Adunion4Unity.Instance.ShowVideoAd("20");
        AdVedioCallBack.Instance.SetCallback(OnRewardedInterstitialCompleteLeft);
    }

    public void OnWatchVideoClickedRight()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        Adunion4Unity.Instance.ShowVideoAd("20");
        AdVedioCallBack.Instance.SetCallback(OnRewardedInterstitialCompleteRight);
    }

    public void SelectSeason(GameEngineSnapScrollView scrollView, Transform panelSeasonNodes, Transform panelTeamNodes, PanelSeasonSmallPreviewNode  seasonNode)
    {
        // Every node on the side is cleared first, so at most one season node is marked selected.
        foreach (Transform transformSeasonNode in panelSeasonNodes)
        {
            PanelSeasonSmallPreviewNode teamsSeasonNode = transformSeasonNode.GetComponent<PanelSeasonSmallPreviewNode>();
            teamsSeasonNode.selected = false;
        }

        if (seasonNode != null)
        {
            seasonNode.selected = true;
        }

        BuildTeamNodes(scrollView, panelTeamNodes, seasonNode);
    }

    public void OnLeftSeasonSelected(PanelSeasonSmallPreviewNode  seasonNode)
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        leftSeasonSelected = seasonNode.seasonDefinition;

        SelectSeason(scrollViewTeamsLeft, panelSeasonNodesLeft, panelTeamNodesLeft, seasonNode);
        // The team is cleared here and set again by ScrollTo, whose page report selects the new
        // season's first team or null on an empty panel.
        leftTeamSelected = null;

        scrollViewTeamsLeft.ScrollTo(0, false);
    }

    public void OnRightSeasonSelected(PanelSeasonSmallPreviewNode seasonNode)
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        rightSeasonSelected = seasonNode.seasonDefinition;

        SelectSeason(scrollViewTeamsRight, panelSeasonNodesRight, panelTeamNodesRight, seasonNode);
        rightTeamSelected = null;

        // The right side lands on page 0 here, unlike the page 1 default that OnMenuShow uses.
        scrollViewTeamsRight.ScrollTo(0, false);
    }

    /// <summary>
    /// A null selectedPage means no page is centered, for example on an empty panel; the background
    /// then covers the team area and Next is turned off.
    /// </summary>
    public void OnLeftTeamChanged(int index, Transform selectedPage)
    {
        if (selectedPage == null)
        {
            leftTeamSelected = null;

            teamSelectBackgroundLeft.gameObject.SetActive(true);
        }
        else
        {
            // The page is assumed to carry a PanelTeamNode, and its team becomes the selection.
            PanelTeamNode teamNode = selectedPage.GetComponent<PanelTeamNode>();

            leftTeamSelected = teamNode.teamDefinition;

            teamSelectBackgroundLeft.gameObject.SetActive(false);
        }

        VerifySelection();
    }

    public void OnRightTeamChanged(int index, Transform selectedPage)
    {
        if (selectedPage == null)
        {
            rightTeamSelected = null;

            teamSelectBackgroundRight.gameObject.SetActive(true);
        }
        else
        {
            PanelTeamNode teamNode = selectedPage.GetComponent<PanelTeamNode>();

            rightTeamSelected = teamNode.teamDefinition;

            teamSelectBackgroundRight.gameObject.SetActive(false);
        }

        VerifySelection();
    }

    public void OnNextClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        // Hands both teams to the profile for the match, with this menu's name as the one to
        // return to afterwards.
        GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1      = leftTeamSelected;
        GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2      = rightTeamSelected;
        GameEngineSingleton<PlayerProfile>.Instance.demo               = false;
        GameEngineSingleton<PlayerProfile>.Instance.returnToMenuAfterGame = this.name;
        GameEngineSingleton<PlayerProfile>.Instance.homeMatch          = true;

        // Saved before leaving, so the next OnMenuShow restores these picks.
        SaveSelection();

        menuManager.ShowMenu(menuGameSettings, true, -1f);
    }

    public void OnBackClicked()
    {
        // Back also saves, so picks made before backing out are restored on the next visit.
        SaveSelection();

        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        menuManager.ShowMenu(menuGameModeSelect, true, -1f);
    }

    public void OnOptionsClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
    }

    public void SaveSelection()
    {
        // A null season is stored as an empty string, which OnMenuShow treats like no stored
        // season.
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setString(storageKey + "_LeftSeason", leftSeasonSelected == null ? string.Empty : leftSeasonSelected.seasonName);
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setString(storageKey + "_RightSeason", rightSeasonSelected == null ? string.Empty : rightSeasonSelected.seasonName);

        // Teams are stored by their no value and read back through GetTeamByUniqueId; -1 means
        // none and is also the default OnMenuShow reads.
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(storageKey + "_LeftTeam", leftTeamSelected == null ? -1 : leftTeamSelected.no);
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(storageKey + "_RightTeam", rightTeamSelected == null ? -1 : rightTeamSelected.no);
    }

    public void SelectSeasonLeft(int delta)
    {
        SelectDeltaSeason(delta, this.leftSeasonSelected, this.panelSeasonNodesLeft, this.scrollViewSeasonsLeft);
    }

    public void SelectSeasonRight(int delta)
    {
        SelectDeltaSeason(delta, rightSeasonSelected, panelSeasonNodesRight, scrollViewSeasonsRight);
    }

    /// <summary>
    /// Steps the season selection by delta positions among the panel's nodes, without wrapping.
    /// </summary>
    public void SelectDeltaSeason(int delta, SeasonDefinition seasonSelected, Transform panelSeasonNodes, GameEngineSnapScrollView scrollView)
    {
        // find the currently selected season

        Transform seasonNodeFound = null;

        if (seasonSelected != null)
        {
            foreach (Transform transformSeasonNode in panelSeasonNodes)
            {
                PanelSeasonSmallPreviewNode seasonTeamsNode = transformSeasonNode.GetComponent<PanelSeasonSmallPreviewNode>();

                // Nodes are matched by name, so a season with no node on the panel ends the step
                // with no change.
                if (seasonTeamsNode.seasonDefinition.name == seasonSelected.name)
                {
                    seasonNodeFound = transformSeasonNode;
                    break;
                }
            }
        }

        if (seasonNodeFound == null)
        {
            return;
        }

        // The sibling index is the node's position in the panel, which follows the order
        // OnMenuShow built.
        int currentSeasonNodeIndex = seasonNodeFound.GetSiblingIndex();

        int nextSeasonNodeIndex    = currentSeasonNodeIndex + delta;

        // Out-of-range targets are ignored rather than wrapped: with 5 nodes and the current one
        // at index 4, a delta of +1 gives 5, which is not less than 5, so nothing happens.
        if (nextSeasonNodeIndex >= panelSeasonNodes.childCount || nextSeasonNodeIndex < 0)
        {
            return;
        }

        Transform transformSeasonNodeSelected = panelSeasonNodes.GetChild(nextSeasonNodeIndex);

        if (transformSeasonNodeSelected != null)
        {
            Button buttonSeasonNode = transformSeasonNodeSelected.GetComponent<Button>();

            if (buttonSeasonNode != null)
            {
                // The target node is sent a submit event as if it were pressed, rather than
                // changing the selection directly here.
                var pointer = new PointerEventData(EventSystem.current);
                ExecuteEvents.Execute(buttonSeasonNode.gameObject, pointer, ExecuteEvents.submitHandler);
            }

            // The view then scrolls so the new node is visible.
            scrollView.EnsureVisible(transformSeasonNodeSelected, false, false);
        }
    }

    /// <summary>
    /// Finds the node for the side's selected team and, if its watch-video panel is showing,
    /// presses its watch-video button.
    /// </summary>
    public void FocusChild(GameEngineSnapScrollView scrollView)
    {
        PanelTeamNode      teamNode     = null;
        Transform          panelTeams   = null;
        TeamDefinition     teamSelected = null;

        // find a node

        if (scrollView == scrollViewTeamsLeft)
        {
            teamSelected = leftTeamSelected;
            panelTeams   = panelTeamNodesLeft;
        }
        else
        {
            teamSelected = rightTeamSelected;
            panelTeams   = panelTeamNodesRight;
        }

        foreach (Transform transformTeamNode in panelTeams)
        {
            PanelTeamNode teamNodeLocal = transformTeamNode.GetComponent<PanelTeamNode>();

            // Teams are matched by short name, and the first matching node is used.
            if (teamNodeLocal.teamDefinition.nameShort == teamSelected.nameShort)
            {
                teamNode = transformTeamNode.GetComponent<PanelTeamNode>();
                break;
            }
        }

        // auto-kick watch video button automatically if video needs watching

        if (teamNode != null && teamNode.panelWatchVideo.gameObject.activeSelf)
        {
            // auto-kick watch video ad at tthis time

            var pointer = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(teamNode.buttonWatchVideo.gameObject, pointer, ExecuteEvents.submitHandler);
        }
    }
}
