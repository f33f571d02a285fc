/*
 * Wobbles a goal's net after a ball hits it: NetHit raises a target amplitude, and Update ramps
 * the amplitude up to it, then lets it decay while a sine of a growing angle shifts the two back
 * pieces sideways and stretches the top and side pieces. Start records their rest positions and
 * scales, and every offset is applied from those.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
    float amplitude;
    float amplitudeTarget;
    float angle;
    public Transform netBack1;
    public Transform netBack2;
    public Transform netTop1;
    public Transform netTop2;
    public Transform netSide1;
    public Transform netSide2;
    public Transform netSide3;
    public Transform netSide4;
    Vector3 netBack1Pos, netBack2Pos, netTop1Sca, netTop2Sca, netSide1Sca, netSide2Sca, netSide3Sca, netSide4Sca;

    // Use this for initialization
    void Start()
    {
        amplitude = 0;
        angle = 0;
        netBack1Pos = netBack1.position;
        netBack2Pos = netBack2.position;
        netTop1Sca = netTop1.localScale;
        netTop2Sca = netTop2.localScale;
        netSide1Sca = netSide1.localScale;
        netSide2Sca = netSide2.localScale;
        netSide3Sca = netSide3.localScale;
        netSide4Sca = netSide4.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        float factor = Game.deltaTimeFactor;
        if (amplitude < amplitudeTarget)
        {
            amplitude += 0.1f * factor;
        }
        else
        {
            amplitudeTarget = 0;
            amplitude -= 0.008f * factor;
        }
        // Amplitude is capped at 0.35; once it decays to 0, Update returns without touching the
        // net, so the last offsets stay in place.
        if (amplitude > 0.35f)
        {
            amplitude = 0.35f;
        }
        else if (amplitude <= 0f)
        {
            amplitude = 0f;
            return;
        }
        float movement = Mathf.Sin(angle) * amplitude;
        float scale = movement * 5;
        // Example: amplitude 0.15 with sin 1 gives movement 0.15 and scale 0.75; sin -1 gives
        // -0.75, clamped to -0.5.
        if (scale < -0.5f)
        {
            scale = -0.5f;
        }
        if (transform.position.x < 0)
        {
            // Only the sideways shift is mirrored for a goal at negative x; the scale changes are
            // not.
            movement *= -1;
        }
        netBack1.position = netBack1Pos + new Vector3(movement, 0, 0);
        netBack2.position = netBack2Pos + new Vector3(movement, 0, 0);
        netTop1.localScale = netTop1Sca + new Vector3(0, scale, 0);
        netTop2.localScale = netTop2Sca + new Vector3(0, scale, 0);
        netSide1.localScale = netSide1Sca + new Vector3(scale, 0, 0);
        netSide2.localScale = netSide2Sca + new Vector3(scale, 0, 0);
        netSide3.localScale = netSide3Sca + new Vector3(scale, 0, 0);
        netSide4.localScale = netSide4Sca + new Vector3(scale, 0, 0);
        angle += 0.6f * factor;
    }

    public void NetHit(Ball ball)
    {
        float force = ball.speed * 0.01f;
        // A small current amplitude restarts the angle, so the new swing begins at sin 0. Example:
        // speed 12 gives force 0.12 as target; a weaker hit before Update zeroes the target adds
        // 0.05, giving 0.17, clamped to 0.15.
        if (amplitude < 0.1f)
        {
            angle = 0;
        }
        if (force > amplitudeTarget)
        {
            amplitudeTarget = force;
        }
        else
        {
            amplitudeTarget += 0.05f;
        }
        amplitudeTarget = Mathf.Clamp(amplitudeTarget, 0.0f, 0.15f);
    }
}
