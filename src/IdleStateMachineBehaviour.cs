/*
 * Picks an idle animation variant whenever the Animator enters this state machine, by writing one
 * integer parameter.
 */
using UnityEngine;

public class IdleStateMachineBehaviour : StateMachineBehaviour
{
    public string parameterName;
    public int[] states;

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        var stick = animator.GetComponent<Stick>();
        // Holding the ball wins and sets 8; a concentrated Goal-role stick sets 9; otherwise a
        // random index below states.Length.
        if (stick != null && stick.holdingBall == true)
        {
            animator.SetInteger(parameterName, 8);
        }
        else if (stick != null && stick.role == Game.Role.Goal && stick.IsConcentrated())
        {
            animator.SetInteger(parameterName, 9);
        }
        else
        {
            animator.SetInteger(parameterName, UnityEngine.Random.Range(0, this.states.Length));
        }
    }
}
