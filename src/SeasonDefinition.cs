/*
 * Holds one season's data: unlock-by-video rules, a round-robin fixture table and an optional
 * group phase. The number of videos watched is kept in the storage plist under a key built from
 * seasonName. Which required count applies, free or paid, depends on the first install type.
 * BuildRoundTable sizes a square matrix by team count and fills it through roundrobin, using
 * either the group size or the whole team list. GetGroupPhaseTeam reads the flat group-phase team
 * array as a grid.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class GroupPhase
{
    public bool hasGroupPhase;
    public int groups;
    public int teamsPerGroup;
    public TeamDefinition[] groupPhaseTeams;
}

[System.Serializable]
public class SeasonDefinition : ScriptableObject
{
    public string seasonName;
    public Sprite spriteLogo;
    public bool isLeague;
    public bool isSeason;
    public bool isQuickGameEligible;
    public string info;
    public PlatformSpecificString achievementID;
    public int rounds;
    public int KoTeams;
    public int KoBestof;
    public bool showPokale;
    public Texture2D trophyTexture;

    public GameEngineSerializablePatchableInt requiredVideosToUnlockWhenFree;
    public GameEngineSerializablePatchableInt requiredVideosToUnlockWhenPaid;

    public List<TeamDefinition> teams;
    public GroupPhase groupPhase;

    /// <summary>
    /// Rows are rounds, columns are teams, and each value is the opponent's index, or -1 for a
    /// sit-out round; Unity does not serialize multi-dimensional arrays, so BuildRoundTable must
    /// fill this at runtime.
    /// </summary>
    [HideInInspector]
    public int[,] roundTable;

    public bool IsLocked()
    {
        return RequiresVideoWatchToUnlock() ? true : false;
    }

    public bool isEM
    {
        // Compares the asset's object name, not seasonName.
        get { return name == "SeasonEM"; }
    }

    /// <summary>
    /// Compares against the paid count unless the first install was FREE, as GetVideosToWatchLeft
    /// does. The counter is keyed by seasonName, so seasons with the same name share it.
    /// </summary>
    public bool RequiresVideoWatchToUnlock()
    {
        int num = requiredVideosToUnlockWhenPaid.value;
        if (GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType == GameEngineStorage.InstallType.FREE)
        {
            num = requiredVideosToUnlockWhenFree.value;
        }

        Debug.Log ("SeasonDefinition num: " + num);


        int n = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("WatchedVideos_" + this.seasonName, 0);
        Debug.Log ("SeasonDefinition n: " + n);

        bool b = n < num;
        return b;
    }

    public int GetWatchedVideos()
    {
        return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("WatchedVideos_" + this.seasonName, 0);
    }


    public int GetVideosToWatchLeft()
    {
        // check with number of videos we have to watch
        int num = requiredVideosToUnlockWhenPaid.value;		// default: paid
        if (GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType == GameEngineStorage.InstallType.FREE)
        {
            num = requiredVideosToUnlockWhenFree.value;
        }

        // es gibt kein Video zum schauen
        if (num <= 0)
        {
            return 0;
        }

        int videosLeft = num - this.GetWatchedVideos();
        // Clamped so extra watches never give a negative result: 3 required and 5 watched gives 0.
        if (videosLeft < 0) videosLeft = 0;

        return videosLeft;
    }


    public void IncWatchedVideos()
    {
        // Adds one to the same counter that GetWatchedVideos and RequiresVideoWatchToUnlock read.
        GameEngineSingleton<GameEngineStorage>.Instance.plist.addInt("WatchedVideos_" + this.seasonName, 1);
    }


    /// <summary>
    /// Writes s[round, team] = opponent for n teams over p rounds, with l the even slot count. For
    /// n = 4 (l 4, p 3) the first pass gives row 0 [3,2,1,0], row 1 [1,3,2,1] and row 2 [2,1,3,2],
    /// where a team sometimes faces itself. Only p rows and n columns are touched.
    /// </summary>
    void roundrobin(int[,] s, int n)
    {
        int i, j, l = (n % 2 != 0) ? n + 1 : n,
        p = (n % 2 != 0) ? n : n - 1;

        for (i = 0; i < p; i++)
        {
            for (j = 0; j < i; j++)
            {
                s[i, j] = (p + i - j + 1 + l) % l;
            }

            for (j = i; j < n; j++)
            {
                s[i, j] = (p + i - j + l) % l;
            }
        }

        i = 0;

        // Each self-pairing is fixed by matching that team with team 0 instead, moving it to
        // column 0 and zeroing its cell, so for n = 4 rows 1 and 2 become [2,3,0,1] and [1,0,3,2].
        for (j = l - 2; j > 0; j--)
        {
            i = (i - 2 + p) % p;

            s[i, 0] = s[i, j];
            s[i, j] = 0;
        }

        // For odd n the extra slot n is a phantom opponent, so team j sits out round j, marked -1:
        // n = 3 gives [-1,2,1], [2,-1,0], [1,0,-1].
        if (l != n)
        {
            for (j = 0; j < p; j++)
            {
                s[j, j] = -1;
            }
        }
    }


    public void BuildRoundTable()
    {
        // Matrix is teams.Count square, but with a group phase roundrobin fills only the top-left
        // block sized to teamsPerGroup.
        roundTable = new int[teams.Count, teams.Count];

        // groupphase OR standard phase
        if(groupPhase.hasGroupPhase)
        {
            roundrobin(roundTable, groupPhase.teamsPerGroup);
        }
        else
        {
            roundrobin(roundTable, teams.Count);
        }
    }


    public TeamDefinition GetGroupPhaseTeam(int group, int team)
    {
        // Row-major by group: group 1, team 2 with 4 teams per group gives index 6; an index past
        // the array end returns null.
        int index = group * groupPhase.teamsPerGroup + team;
        if(index < groupPhase.groupPhaseTeams.Length)
        {
            return groupPhase.groupPhaseTeams[index];
        }
        else
        {
            return null;
        }
    }
}
