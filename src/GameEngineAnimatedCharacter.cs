using UnityEngine;

/// <summary>
/// A character model, a child of the player object that holds the Animator: its mesh, avatar and
/// ragdoll. Animated (the Animator moves it, body parts kinematic) or ragdoll (physics moves them).
/// </summary>
public class GameEngineAnimatedCharacter : MonoBehaviour
{
	public SkinnedMeshRenderer meshRenderer;
	public Avatar avatar;
	public bool isRagdoll;
	public Rigidbody[] ragdollBodyParts;
	public Rigidbody bodyPelvis;
	public Rigidbody bodyHead;
	public Rigidbody bodyLeftKnee;
	public Rigidbody bodyRightKnee;
	public Transform transformLeftFoot;
	public Transform transformRightFoot;
	public Transform transformLeftHand;
	public Transform transformRightHand;

	public void EnableRagdoll()
	{
		SetRagdoll(true);
		transform.parent.GetComponent<Animator>().enabled = false;
	}

	public void EnableAnimation()
	{
		SetRagdoll(false);
		transform.parent.GetComponent<Animator>().enabled = true;
	}

	private void SetRagdoll(bool ragdoll)
	{
		isRagdoll = ragdoll;
		foreach(Rigidbody body in ragdollBodyParts)
		{
			body.isKinematic = !ragdoll;
		}
	}
}
