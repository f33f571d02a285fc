/*
 * Asset describing a game mode: its storage key prefix, season filter, menu title, and party and
 * recording flags.
 */
using UnityEngine;

public class GameModeDefinition : ScriptableObject {
    public GameMode gameMode;
    public string gameSettingsStorageKeyPrefix;
    public SeasonDefinition[] filterSeasons;
    public string seasonsMenuTitle;
    [HideInInspector]
    public SeasonDefinition seasonDefinition;      // dynamic creation
    public bool partyMode = false;
    public bool recordingSupported = false;
}
