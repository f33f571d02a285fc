/*
 * Moves one pooled glitter piece: Activate places it, picks a colour and random speeds, then each
 * Update drifts it down and sideways, spins it and squashes its height back and forth, until it
 * reaches deactivationY and switches its own GameObject off for reuse.
 */
using UnityEngine;

public class Glitter : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// World y at or below which Update disables the piece; Activate sets it.
    /// </summary>
    private float deactivationY;

    private float sideX;

    private float fallSpeed;
    private float sideSpeed;
    private float rotationChange;

    /// <summary>
    /// Upper limit for the y scale while growing; Activate rolls it between 0.7 and 1.
    /// </summary>
    private float baseScale = 1f;
    /// <summary>
    /// Subtracted from or added to the y scale once per frame, without Time.deltaTime.
    /// </summary>
    private float scaleSpeed = 1f;
    private enum ScaleMode
    {
        Grow,
        Shrink
    }

    private ScaleMode scaleMode = ScaleMode.Shrink;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Vector3 pos = this.transform.position;
        if (pos.y <= this.deactivationY)
        {
            Deactivate();
        }
        else
        {
            this.transform.position = new Vector3(pos.x + this.sideSpeed * Time.deltaTime, this.transform.position.y + this.fallSpeed * Time.deltaTime, pos.z);

            this.transform.Rotate(new Vector3(0, 0, this.rotationChange * Time.deltaTime));

            var ls = this.transform.localScale;

            // Only y is scaled, so the piece flattens and widens as it turns. Example with
            // baseScale 0.8 and scaleSpeed 0.2: 0.8, 0.6, 0.4, 0.2, then 0.0 is below 0.05, so the
            // mode flips and y stays 0.2; growing gives 0.4, 0.6, 0.8, then 1.0 exceeds 0.8, so it
            // flips and stays 0.8.
            switch (this.scaleMode)
            {
                case ScaleMode.Shrink:
                    ls.y -= this.scaleSpeed;
                    if (ls.y < 0.05)
                    {
                        this.scaleMode = ScaleMode.Grow;
                    }
                    else
                    {
                        this.transform.localScale = ls;
                    }

                    break;
                case ScaleMode.Grow:

                    ls.y += this.scaleSpeed;

                    if (ls.y > this.baseScale)
                    {
                        this.scaleMode = ScaleMode.Shrink;
                    }
                    else
                    {
                        this.transform.localScale = ls;
                    }

                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Places the piece at a random x in [minX, maxX] and at height activationY, then rolls colour,
    /// speeds and size. It must be called after SetActive(true).
    /// </summary>
    public void Activate(float minX, float maxX, float activationY, float deactivationY)
    {
        float xpos = UnityEngine.Random.Range(minX, maxX);

        this.transform.position = new Vector3(xpos, activationY);


        UnityEngine.UI.Image image = this.GetComponent<UnityEngine.UI.Image>();

        // The integer overload excludes the upper bound, so cr is 0, 1 or 2, choosing red, blue or
        // white at alpha 222.
        int cr = UnityEngine.Random.Range(0, 3);

        switch (cr)
        {
            case 0:
                image.color = new Color32(255, 0, 0, 222);
                break;

            case 1:
                image.color = new Color32(50, 50, 255, 222);
                break;

            case 2:
                image.color = new Color32(255, 255, 255, 222);
                break;

            default:
                break;
        }

        // The speed factor is derived from activationY, so the same emitter gives different speeds
        // on different canvas heights.
        float factor = GameEngineMath.ScaleValueWithSource(activationY, 320f, 640, 0.5f, 1);

        // Integer overload as well, so the spin is a whole number from -60 to 59 degrees per
        // second.
        this.rotationChange = UnityEngine.Random.Range(-60, 60);
        this.fallSpeed = Random.Range(-220f, -170f) * factor;
        this.sideSpeed = Random.Range(-100f, 100f) * factor;
        this.baseScale = UnityEngine.Random.Range(0.7f, 1f);

        this.transform.localScale = new Vector3(this.baseScale,this.baseScale,this.baseScale);
                        

        this.scaleMode = ScaleMode.Shrink;
        this.scaleSpeed = Random.Range(6f, 11f) * 0.02f;

        this.deactivationY = deactivationY;
        this.sideX = maxX;
    }

    private void Deactivate()
    {
        this.gameObject.SetActive(false);
    }
}
