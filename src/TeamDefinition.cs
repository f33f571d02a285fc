using UnityEngine;

[System.Serializable]
public class TeamDefinition : ScriptableObject
{
    public int no;
    
    public string nameTeam;
    public string nameShort;

    public Sprite logo;

    public bool isWoman;

    public int goal;
    public int defense;
    public int offense;
    public int correction;
    public int winFactor;

    public Color colShirt1;
    public Color colPants1;
    public Color colSocks1;

    public Color colShirt2;
    public Color colPants2;
    public Color colSocks2;

    public int points;
    public int games;
    public int won;
    public int lost;
    public int draws;
    public int rankRelative;
    
    public GameEngineSerializablePatchableInt requiredVideosToUnlockWhenFree;
    public GameEngineSerializablePatchableInt requiredVideosToUnlockWhenPaid;
    
    // configurable right now for each team
    public GameEngineSerializablePatchableBool videoLockedForQuickGame;
    public GameEngineSerializablePatchableBool videoLockedForSeason;
    
    
    /// <summary>
    /// In quick game mode, the team is only locked when videoLockedForQuickGame is set. Otherwise
    /// the watched count is checked against the paid requirement, or the free one when the first
    /// install was FREE.
    /// </summary>
    public bool RequiresVideoWatchToUnlock(bool seasonMode, bool quickGameMode)
    {
        int num = requiredVideosToUnlockWhenPaid.value; // default: paid
        if (GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType == GameEngineStorage.InstallType.FREE)
        {
            num = requiredVideosToUnlockWhenFree.value;
        }

        // quick game mode -> lock only for this mode, for season mode always lock
        if (quickGameMode == true && this.videoLockedForQuickGame.value == false)
        {
            return false;
        }

        Debug.Log ("+++ TeamDefinition num: " + num);

        // The key uses nameShort, so teams sharing a short name, or a season whose name equals it,
        // share one counter.
        int n = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("WatchedVideos_" + this.nameShort, 0);
        Debug.Log ("+++ TeamDefinition n: " + n);

        if (n < num)
        {
            return true;
        }

        return false;
    }

    public int GetWatchedVideos()
    {
        return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("WatchedVideos_" + this.nameShort, 0);
    }

    /// <summary>
    /// Same rule as the season: the paid count unless the install was FREE, 0 when nothing is
    /// required, and never below 0.
    /// </summary>
    public int GetVideosToWatchLeft()
    {        
        // check with number of videos we have to watch
        int num = requiredVideosToUnlockWhenPaid.value; // default: paid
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
        if(videosLeft < 0) videosLeft = 0;
        
        return videosLeft;
    }
    
    /// <summary>
    /// Increments the same nameShort-keyed counter that GetWatchedVideos and
    /// RequiresVideoWatchToUnlock read.
    /// </summary>
    public void IncWatchedVideos()
    {
        GameEngineSingleton<GameEngineStorage>.Instance.plist.addInt("WatchedVideos_" + this.nameShort, 1);
    }

    /// <summary>
    /// Third kit: the first shirt with the second pants and socks.
    /// </summary>
    public void CalcAlternativeColor1(out Color pants, out Color shirt, out Color socks)
    {
        pants = colPants2;
        shirt = colShirt1;
        socks = colSocks2;
    }

    /// <summary>
    /// Fourth kit: the second shirt with the first pants and socks.
    /// </summary>
    public void CalcAlternativeColor2(out Color pants, out Color shirt, out Color socks)
    {
        pants = colPants1;
        shirt = colShirt2;
        socks = colSocks1;
    }

}
