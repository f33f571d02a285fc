/*
 * Keeps a fixed pool of 50 glitter objects under this UI element and, while isEmitting is set,
 * spawns them at a random x across its scaled width and at its scaled height. Update turns elapsed
 * time into one random roll per 0.01 seconds; a successful roll takes the next pool slot in
 * round-robin order and, if that slot is inactive, enables it and calls Glitter.Activate, after
 * which the piece disables itself.
 */
using UnityEngine;
using System.Collections;

public class GlitterManager : MonoBehaviour
{
    public UnityEngine.GameObject prefabGlitter;

    private ArrayList glitters = new ArrayList(MAX_CNT_GLITTER);

    private int lastActivatedIndex = 0;
    private const int MAX_CNT_GLITTER = 50;
    private const int STD_GLITTER_CHANCE = 4;

    /// <summary>
    /// Percent chance per roll: Random.Range(0, 100) yields 0 to 99, so 10 of those 100 values
    /// spawn.
    /// </summary>
    private int glitterChance = 10;

    public bool isEmitting = false;
    private float activationDelta = 0.01f;
    private float collectedDeltaTime = 0;



    // Use this for initialization
    void Start()
    {
        // InitGlitters must run before Reset, so that Reset deactivates every pool slot.
        this.isEmitting = true;
        this.collectedDeltaTime = 0;
        InitGlitters();
        Reset();
    }

    // Update is called once per frame
    void Update()
    {
        if (this.isEmitting)
        {
            int cntGlitter = 0;
            collectedDeltaTime += Time.deltaTime;

            // Leftover time carries over. At a steady 60 fps, 0.0167 s gives 1 roll with 0.0067
            // left, the next frame 0.0233 gives 2, so about 1.67 rolls per frame and roughly 10
            // pieces per second.
            int rolls = (int)(collectedDeltaTime / this.activationDelta);

            for (int i = 0; i < rolls; i++)
            {
                if (Random.Range(0, 100) < this.glitterChance)
                {
                    GameObject glitter = GetInactiveGlitter();


                    if (glitter != null)
                    {

                        glitter.SetActive(true);

                        Glitter glitterScript = glitter.GetComponent<Glitter>();

                        RectTransform rt = this.gameObject.GetComponent<RectTransform>();

                        glitter.transform.SetParent(null);
                        glitter.transform.SetParent(this.gameObject.transform);
                        // As first sibling the piece is drawn before the manager's other children
                        // in UI order.
                        glitter.transform.SetAsFirstSibling();

                        glitterScript.Activate(0, rt.rect.width * this.gameObject.transform.localScale.x, rt.rect.height * this.gameObject.transform.localScale.y, -50);
                    }
                }

                this.collectedDeltaTime -= this.activationDelta;
            }


        }
    }


    private GameObject GetInactiveGlitter()
    {
        // The index advances before reading, so slot 1 is tried first. An active slot yields null
        // and that roll is lost; no other slot is searched.
        lastActivatedIndex++;

        if (lastActivatedIndex >= MAX_CNT_GLITTER)
        {
            lastActivatedIndex = 0;
        }

        GameObject go = (GameObject)this.glitters[lastActivatedIndex];

        if (go != null && !go.activeSelf)
        {
            return go;
        }
        else
        {
            return null;
        }
    }

    private void InitGlitters()
    {
        for (int i = 0; i < MAX_CNT_GLITTER; i++)
        {
            GameObject go = GameObject.Instantiate(prefabGlitter);
            this.glitters.Add(go);
            go.transform.SetParent(this.gameObject.transform);
        }
    }

    private void Reset()
    {
        DeactivateAllGlitter();
        this.isEmitting = true;

    }

    private void DeactivateAllGlitter()
    {
        for (int i = 0; i < this.glitters.Count; i++)
        {
            GameObject go = (GameObject)this.glitters[i];
            go.SetActive(false);
        }
    }
}
