using UnityEngine;

// A skill game level; its children "BallPos (1)".. place the balls. Game runs the levels from the
// one marked firstGame along nextGame.
public class Skillgame : MonoBehaviour
{
	public bool firstGame;
	public Skillgame nextGame;
}
