/*
 * Drives the in-match overlay: Start fills team names, colours and score labels and adapts the
 * layout for party and skill-game modes, and Update refreshes score, clock, record button, party
 * rank and action button sprites every frame. Clicks and the Pause input go through MenuManager to
 * open or close the pause, record, season-done, skill-game and stats menus, and the joypad ignores
 * input while any menu is current. Tutor dialogs appear once per topic and pause the game until
 * OK, optionally after a short slow-motion phase. Penalty results fill two rows of six icons.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Hud : MonoBehaviour
{
    public enum TutorInfo
    {
        welcome,
        info1,
        info2,
        info3,
        easyGame,
        end
    }

    public Canvas canvas;
    public Menu menuPause;
    public MenuRecord menuRecord;
    public MenuSeasonDone menuSeasonDone;
    public MenuSkillgame menuSkillgame;
    public DialogTutor prefabTutorDialog;
    public Transform hudScore;
    public Transform hudPause;
    public Transform hudPenalties;
    /// <summary>
    /// Six slots per team, indices 0 to 5; SetPenaltyResult writes shots beyond the sixth into the
    /// last slot.
    /// </summary>
    public Image[] hudPenaltiesResult1 = new Image[6];
    public Image[] hudPenaltiesResult2 = new Image[6];
    public Transform[] partyPlayer = new Transform[4];
    public Sprite resultGoal;
    public Sprite resultMiss;
    private MenuManager menuManager;
    public Image teamColor1;
    public Image teamColor2;
    public Text warningText;
    public Image button1;
    public Image button2;
    public Sprite buttonDefend;
    public Sprite buttonPass;
    public Sprite buttonShoot;
    public Sprite buttonSlide;
    public Sprite controllerSpritePS;
    public Sprite controllerSpriteXBOX;
    public Sprite controllerSpriteXBOXONE;
    public Sprite controllerSpriteSHIELD;
    public Sprite controllerSpriteGEN;
    public Image imageTutorController;
    public Text[] labelPartyPlayerName;
    public Text[] labelPartyPlayerScore;
    public Button buttonRecord;
    public Button buttonPause;
    private Game game;
    private Text[] score;
    public Text time;
    private GameObject seperator;
    /// <summary>
    /// One flag per TutorInfo value below end, allocated on the first ShowTutor call.
    /// </summary>
    private bool[] shownInfo;
    /// <summary>
    /// _title, _info and _pause hold the latest ShowTutorDialog arguments; the coroutines read them
    /// later, so a newer call overwrites what a pending dialog will show.
    /// </summary>
    private string _title = string.Empty;
    private string _info = string.Empty;
    private bool _pause = false;

	void Start ()
	{
        game = GameObject.Find("Game").GetComponent<Game>();
        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
        // Spaces become line breaks and underscores become spaces, so a short name AB_CD EF shows
        // as AB CD above EF.
        string team1 = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.nameShort.Replace(' ', '\n').Replace('_', ' ');
        string team2 = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.nameShort.Replace(' ', '\n').Replace('_', ' ');
        Text labelName1 = GameObject.Find("Name (1)").GetComponent<Text>();
        Text labelName2 = GameObject.Find("Name (2)").GetComponent<Text>();
        labelName1.text = team1;
        labelName2.text = team2;
        teamColor1.color = GameEngineSingleton<PlayerProfile>.Instance.GetTeamColor(0);
        teamColor2.color = GameEngineSingleton<PlayerProfile>.Instance.GetTeamColor(1);

        this.score = new Text[2];
        for (int i = 1; i <= 2; i++)
        {
            // Labels named Score (1) and Score (2) go into indices 0 and 1.
            this.score[i - 1] = GameObject.Find("Score (" + i + ")").GetComponent<Text>();
        }
        this.time = GameObject.Find("Time").GetComponent<Text>();

        this.game.joypad.UpdateControls();

        imageTutorController.gameObject.SetActive(false);
        foreach (Transform player in partyPlayer)
        {
            player.gameObject.SetActive(false);
        }

        this.warningText.gameObject.SetActive(false);

        // Only the slot at the party player's index is shown; its score label starts empty until
        // Update writes a rank.
        if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.partyMode)
        {
            this.partyPlayer[GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.index].gameObject.SetActive(true);
            this.labelPartyPlayerName[GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.index].text = GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.playerName;
            this.labelPartyPlayerScore[GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.index].text = string.Empty;
        }

        if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.gameMode == GameMode.Skillgame)
        {
            // In skill games the first score label moves to the separator's spot and is centred,
            // and the second is hidden, so one number shows.
            labelName1.text = "GOALS";
            labelName2.text = "TIME";

            this.seperator = GameObject.Find("Seperator");
            this.seperator.SetActive(false);

            this.score[0].transform.position = this.seperator.transform.position;
            this.score[0].alignment = TextAnchor.MiddleCenter;
            this.score[1].gameObject.SetActive(false);
        }
    }
	
	void Update ()
	{
        // During playback nothing below runs, including reading the Pause input.
        if (Game.playbackModeActive)
        {
            return;
        }

        // The record button shows only when the mode supports recording and RecordSize returns
        // more than 60.
        if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.recordingSupported
            &&
            Game.recorder.RecordSize() > 60)
        {
            buttonRecord.gameObject.SetActive(true);
        }
        else
        {
            buttonRecord.gameObject.SetActive(false);
        }

        if (game.goal != 0 && GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.partyMode)
        {
            string rankString = string.Empty;
            // Ranks 1 to 4 become ordinal text; any other result writes an empty label.
            switch (GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingRound(GameEngineSingleton<PlayerProfile>.Instance.partyPlayer))
            {
                case 1:
                    rankString = "1st";
                    break;
                case 2:
                    rankString = "2nd";
                    break;
                case 3:
                    rankString = "3rd";
                    break;
                case 4:
                    rankString = "4th";
                    break;
                default:
                    break;
            }

            this.labelPartyPlayerScore[GameEngineSingleton<PlayerProfile>.Instance.partyPlayer.index].text = rankString;
        }

        for (int i = 1; i <= 2; i++)
        {
            // game.stat_score is read at indices 1 and 2 for the two teams.
            this.score[i - 1].text = game.stat_score[i].ToString();
        }
        if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.gameMode != GameMode.Skillgame)
        {
            // The arithmetic counts 3600 units per minute and 60 per second: Game.time 7530 gives
            // 2 minutes and 330 / 60 = 5 seconds, shown as 2:05, or 2:05 +3 when timeAdd is 3.
            int minutes = (int)Game.time / 3600;
            int seconds = ((int)Game.time) % 3600 / 60;
            if (game.timeAdd == 0)
            {                
                this.time.text = string.Format("{0}:{1:00}", minutes, seconds);
            }
            else
            {
                this.time.text = string.Format("{0}:{1:00} +{2}", minutes, seconds, game.timeAdd);
            }
        }
        else
        {
            this.time.text = game.getTimeAsString();
        }
        if (!GameEngineSingleton<PlayerProfile>.Instance.demo)
        {
            // Sprites change only while someone holds the ball: pass and shoot for Team1, defend
            // and slide otherwise; with no holder the previous sprites stay.
            Stick ballHolder = game.HasBall();           
            if (ballHolder != null)
            {
                if (ballHolder.team == Game.Team.Team1)
                {
                    button1.sprite = buttonPass;
                    button2.sprite = buttonShoot;
                }
                else
                {
                    button1.sprite = buttonDefend;
                    button2.sprite = buttonSlide;
                }
            }
        }

        if (GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown("Pause", -1))
        {
            OnPauseClicked();
        }

        // Set every frame, so game controls stop whenever any menu is current.
        game.joypad.ignoreInput = (menuManager.CurrentMenu != null);
    }

    public void OnPauseClicked()
    {
        // Ignored while another menu is current and the game is paused, so the toggle does not
        // replace that menu.
        if (menuManager.CurrentMenu != null && menuManager.CurrentMenu != menuPause && Game.IsPause())
        {
            return;
        }
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        game.joypad.ButtonReset(0, false);

        // Acts as a toggle: pressing again while the pause menu is current closes all menus and
        // sets the location back to Game.
        if (menuManager.CurrentMenu == this.menuPause)
        {
            menuManager.ShowMenu(null, false, -1f);

            GameEngineSingleton<GameEngine>.Instance.location = "Game";
        }
        else
        {
            ShowPauseMenu(false);

            Debug.Log("+++ gamepause");

            // The ad request runs even when ShowPauseMenu declines to open the menu.
            Adunion4Unity.Instance.ShowFullScreenAd("16");
        }
    }

    public void OnRecordClicked()
    {
        // Ignored under the pause menu; otherwise toggles the record menu, and closing it ends
        // playback and unpauses.
        if (menuManager.CurrentMenu == this.menuPause)
            return;

        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        if (menuManager.CurrentMenu == this.menuRecord)
        {
            this.menuRecord.OnPlayback(false);
            Game.SetPause(false);
            menuManager.ShowMenu(null, false, -1f);

            GameEngineSingleton<GameEngine>.Instance.location = "Game";
        }
        else
        {
            ShowRecordMenu();
        }
    }

    public void ShowRecordMenu()
    {
        this.menuRecord.OnPlayback(true);
        menuManager.ShowMenu(menuRecord, false, -1f);        
    }

    public void ShowPauseMenu(bool setNoLocation)
    {
        Debug.Log("+++ show pause menu");

        // The pause menu opens only when none of these four menus is current; with setNoLocation
        // its location is null instead of MenuPause.
        if ((menuManager.CurrentMenu != this.menuPause) &&
            (menuManager.CurrentMenu != this.menuSeasonDone) &&
            (menuManager.CurrentMenu != this.menuRecord) &&
            (menuManager.CurrentMenu != this.menuSkillgame))
        {
            menuPause.location = setNoLocation ? null : "MenuPause";
            menuManager.ShowMenu(this.menuPause, false, -1f);
        }
    }

    public void HideSeasonDoneMenu()
    {
        ShowGameStats();
    }

    public void ShowSeasonDoneMenu()
    {
        Debug.Log("+++ show season done menu");

        menuSeasonDone.hud = this;

        menuManager.ShowMenu(this.menuSeasonDone, false, -1f);
    }

    public void ShowSkillgameMenu()
    {
        Debug.Log("+++ show skill game menu");

        menuManager.ShowMenu(this.menuSkillgame, false, -1f);
    }

    public void ShowGameStats()
    {
        Debug.Log("+++ show game stats");

        // Stats reuse the pause menu under location MenuStats with the resume button hidden; if
        // the pause menu is already current it stays as is, but the rate prompt is still
        // requested.
        if (menuManager.CurrentMenu != this.menuPause)
        {
            menuPause.location = "MenuStats";
            menuManager.ShowMenu(this.menuPause, false, -1f);
            ((MenuPause)this.menuPause).HideResumeButtonAndDontPause();
        }

        GameEngineSingleton<GameEngine>.Instance.AskToRateApp(false);
    }

    public void ShowStatsAfterGame()
    {
        Debug.Log("+++ show stats after game");

        Adunion4Unity.Instance.ShowFullScreenAd("17");

        // The season-done menu needs a finished season ending in rank 1 to 3 and, when isEM is
        // set, qualifiedForKOphase as well; every other case falls through to the stats.
        if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.gameMode == GameMode.Season &&
            GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition))
        {
            int rank = GameEngineSingleton<SeasonManager>.Instance.getSeasonLastFinishingRank(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition);

            if ((rank >= 1) && (rank <= 3))
            {
                if (!GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition.isEM ||
                    GameEngineSingleton<SeasonManager>.Instance.qualifiedForKOphase(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition))
                {
                    ShowSeasonDoneMenu();
                    return;
                }
            }
        }

        ShowGameStats();
    }

    public void ShowTutor(TutorInfo info)
    {
        if (this.shownInfo == null)
        {
            // Length is (int)TutorInfo.end, so info must be below end; each topic is marked after
            // its first call, and later calls do nothing.
            this.shownInfo = new bool[(int)TutorInfo.end];
        }
        if (this.shownInfo[(int)info] != true)
        {
            switch (info)
            {
                case TutorInfo.welcome:
                    this.ShowTutorDialog("WELCOME", "Hi there. I am your trainer and I will\nteach you the gameplay basics.", false);
                    break;
                case TutorInfo.info1:
                    // Text depends on input: a connected controller is checked first, then touch,
                    // then keyboard.
                    if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
                    {
                        this.ShowTutorDialog("RUNNING", "Use the left stick or DPAD to define the run and shot direction.", false);
                    }
                    else if (GameEngineSingleton<GameEngineInput>.Instance.hasTouch)
                    {
                        this.ShowTutorDialog("RUNNING", "Use the left stick to define the run and shot direction.\nIf you are using automatic running,\nthen simply touch the player you want to pass to.", false);
                    }
                    else
                    {
                        this.ShowTutorDialog("RUNNING", "Use A,W,S,D or cursor keys to define the run and shot direction.", false);
                    }
                    break;
                case TutorInfo.info2:
                    if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
                    {
                        this.ShowTutorDialog("OFFENSE", "Use the PASS button to pass to your focused teammate.\nThe SHOOT button will shoot on goal.\n\nThe longer you press a button, the harder the shots will be.", false);
                    }
                    else if (GameEngineSingleton<GameEngineInput>.Instance.hasTouch)
                    {
                        this.ShowTutorDialog("OFFENSE", "Use the PASS button to pass to your focused teammate.\nThe SHOOT button will shoot on goal.\n\nThe longer you press a button, the harder the shots will be.", false);
                    }
                    else
                    {
                        this.ShowTutorDialog("OFFENSE", "Use the CTRL or , key to pass to your focused teammate.\nThe ALT or . key will shoot on goal.\n\nThe longer you press the key, the harder the shots will be.", false);
                    }
                    break;
                case TutorInfo.info3:
                    if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
                    {
                        this.ShowTutorDialog("DEFENSE", "Use the SWITCH button to change your controlled player. \n\n The SLIDE button will perform a hard attack\nto stop the opponent.", false);
                    }
                    else if(GameEngineSingleton<GameEngineInput>.Instance.hasTouch)
                    {
                        this.ShowTutorDialog("DEFENSE", "Use the SWITCH button to change your controlled player. \n\n The SLIDE button will perform a hard attack\nto stop the opponent.", false);
                    }
                    else
                    {
                        this.ShowTutorDialog("DEFENSE", "Use the CTRL or . key to change your controlled player. \n\n The ALT or . key will perform a hard attack\nto stop the opponent.", false);
                    }
                    break;
                case TutorInfo.easyGame:
                    this.ShowTutorDialog("WELCOME", "You are playing the game with EASY difficulty.\nOnce you are familiar with the basics increase the difficulty\nto experience the ultimate soccer fun.", false);
                    break;
            }
            this.shownInfo[(int)info] = true;
        }
    }

    public void ShowTutorControllerImage()
    {
        if (!GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
            return;

        Debug.Log("controller: " + GameEngineSingleton<GameEngineInput>.Instance.GetControllerName());
        string controllerName = GameEngineSingleton<GameEngineInput>.Instance.GetControllerName();
        // Checks run in order with case-sensitive Contains, so a name containing both XInput and
        // Xbox One gets the XBOX sprite; unmatched names get the generic one.
        if (controllerName.Contains("XInput"))
        {
            imageTutorController.sprite = controllerSpriteXBOX;
        }
        else if (controllerName.Contains("Shield"))
        {
            imageTutorController.sprite = controllerSpriteSHIELD;
        }
        else if (controllerName.Contains("Dualshock") || controllerName.Contains("Playstation"))
        {
            imageTutorController.sprite = controllerSpritePS;
        }
        else if (controllerName.Contains("Xbox One"))
        {
            imageTutorController.sprite = controllerSpriteXBOXONE;
        }
        else
        {
            imageTutorController.sprite = controllerSpriteGEN;
        }

        imageTutorController.gameObject.SetActive(true);
    }

    public void ShowTutorDialog(string title, string info, bool pause)
    {
        _title = title;
        _info = info;

        _pause = pause;
        StartCoroutine(TutorDialogDelayed(pause));
    }

    private IEnumerator TutorDialogDelayed(bool pause)
    {
        // With pause, the game runs at 0.1 time scale for 0.5 s of real time, which
        // realtimeSinceStartup measures regardless of timeScale. Without it the coroutine never
        // yields, so the dialog opens within the StartCoroutine call.
        if (pause)
        {
            Time.timeScale = 0.1f;
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < start + 0.5f)
            {
                yield return null;
            }
        }
        DialogTutor dialog = Instantiate(prefabTutorDialog.gameObject).GetComponent<DialogTutor>();
        dialog.labelButtonLeft.text = "OK";
        dialog.labelHeader.text = _title;
        dialog.labelTitle.text = _info;
        dialog.onLeftButton = OnOK;
        // Pushed as a menu, so Update's ignoreInput blocks game controls until it closes; OK
        // resumes through OnOK.
        menuManager.PushMenu(dialog);
        Game.SetPause(true);

        ShowTutorControllerImage();
    }

    public void OnOK()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        this.StartCoroutine_Auto(TutorDialogEndDelayed());
    }

    private IEnumerator TutorDialogEndDelayed()
    {
        float start = Time.realtimeSinceStartup;
        // After a paused dialog the time scale climbs by 0.01 per frame for 0.5 real seconds; at
        // 60 fps that is about 30 steps, taking 0.1 to about 0.4.
        if (this._pause)
        {
            while (Time.realtimeSinceStartup < start + 0.5f)
            {
                Time.timeScale += 0.01f;
                yield return null;
            }
        }
        imageTutorController.gameObject.SetActive(false);
        Game.SetPause(false);
        game.timer = 0;
    }

    public void ShowPenaltyScore(bool show)
    {
        this.hudPenalties.gameObject.SetActive(show);
    }

    public void SetPenaltyResult(int team, bool goal, int shot)
    {
        this.hudPenalties.gameObject.SetActive(true);
        // Shots past index 5 reuse slot 5, and a team 1 shot there also clears team 2's slot 5.
        // Example: team 1, shot 7 becomes 5, clears row 2 slot 5 and sets row 1 slot 5.
        if (shot > 5)
        {
            shot = 5;
            if (team == 1) hudPenaltiesResult2[shot].overrideSprite = null;
        }
        // Team 1 writes the first row; any other team number writes the second.
        if (team == 1)
        {
            hudPenaltiesResult1[shot].overrideSprite = goal ? resultGoal : resultMiss;
        }
        else
        {
            hudPenaltiesResult2[shot].overrideSprite = goal ? resultGoal : resultMiss;
        }
    }
}
