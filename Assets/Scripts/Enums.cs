/*
 * Named constants shared by the game's scripts: game mode, background stages, goat actions, sides,
 * stored preference keys and score fields.
 */
using UnityEngine;

public enum GameType
{
	Normal,
}

public enum BkgControllerMode
{
	Ground,
	Ground_Transition_01,
	Ground_02,
}

public enum GoatActionType
{
	Default,
	Rocket,
	Dash,
}

public enum SideType
{
	Left,
	Right,
	Up,
	Down,
}

public enum PlayerPrefsKeys
{
	Scores,
	PlayerName,
	LaunchedGameTimes,
	IsMute,
	Rated,
	LaunchedFiveTimes,
}

public enum ScoreKeys
{
	Name,
	Score,
}
