using UnityEngine;
using UnityEngine.UI;

// One controller's marker in side selection: "Move Horizontal" of its player moves it one step
// left (Team1) or right (Team2) from the middle (no team), "Pass" confirms. A controller that is
// not connected counts as ready and stays without a team.
public class PlayerControllerSelect : MonoBehaviour
{
	public int player;
	public float sideOffset = 200f;
	public Text label;
	public Game.Team team = Game.Team.NotSet;

	bool ready;
	float lastAxis;

	void OnEnable()
	{
		team = Game.Team.NotSet;
		ready = false;
		lastAxis = 0f;
	}

	void Update()
	{
		GameEngineInput input = GameEngineSingleton<GameEngineInput>.Instance;
		float axis = input.GetAxis("Move Horizontal", player);
		int step = (axis < -0.5f && lastAxis >= -0.5f) ? -1 : (axis > 0.5f && lastAxis <= 0.5f) ? 1 : 0;
		lastAxis = axis;
		if (step != 0)
		{
			int side = Mathf.Clamp((team == Game.Team.Team1 ? -1 : team == Game.Team.Team2 ? 1 : 0) + step, -1, 1);
			team = side < 0 ? Game.Team.Team1 : side > 0 ? Game.Team.Team2 : Game.Team.NotSet;
			ready = false;
		}
		if (input.GetButtonDown("Pass", player))
			ready = true;
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(team == Game.Team.Team1 ? -sideOffset : team == Game.Team.Team2 ? sideOffset : 0f, p.y, p.z);
		label.text = IsConnected() ? "PLAYER " + (player + 1) + (ready ? " READY" : "") : "";
	}

	bool IsConnected()
	{
		return player < GameEngineSingleton<GameEngineInput>.Instance.ConnectedControllersCount();
	}

	public bool IsReady()
	{
		return ready || !IsConnected();
	}

	public bool IsAssignedToTeam()
	{
		return team != Game.Team.NotSet;
	}
}
