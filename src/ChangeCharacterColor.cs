/*
 * Lets the player cycle a preview character through four kits of a team, with buttons or a
 * horizontal swipe. Indexes 0 and 1 are the team's two defined kits, and 2 and 3 are computed
 * alternatives. The first OnDrag of a gesture runs the begin handling, and OnEndDrag then judges
 * the swipe length to step forward or back.
 */
using UnityEngine;
using UnityEngine.EventSystems; 

public class ChangeCharacterColor : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {

	public GameEngineAnimatedCharacter character;

	protected bool fastSwipeTimer = false;
	protected int fastSwipeCounter = 0;
	protected int fastSwipeTarget = 10;
	protected bool fastSwipe = false;
	public int fastSwipeThreshold = 10;
	protected Vector3 positionOnDragStart = new Vector3();
	protected int pageOnDragStart = 0;
	
	public int colorIndex = 0;
	public int teamColorIndex = 0;

	public bool didDrag;

	protected bool startDrag = true;
	
	[HideInInspector]
	public TeamDefinition teamDefinition;
	
	public GameEngineScrollIndicators scrollIndicators;

	public static void SetColor(GameEngineAnimatedCharacter animatedCharacter, Color colPants, Color colShirt, Color colSocks, bool isGoalie) {
		// GetUpperBound(0) >= 4 means at least five materials; goalies with that many use slots 2
		// to 4, and everyone else uses slots 1 to 3.
		int offset = isGoalie && animatedCharacter.meshRenderer.materials.GetUpperBound(0) >= 4 ? 2 : 1;

		// Clamp black color
		if (colShirt == Color.black)
			colShirt = new Color(0.3F, 0.3F, 0.3F, 1);
		if (colPants == Color.black)
			colPants = new Color(0.2F, 0.2F, 0.2F, 1);
		if (colSocks == Color.black)
			colSocks = new Color(0.3F, 0.3F, 0.3F, 1);

		animatedCharacter.meshRenderer.materials[offset + 0].color = colShirt;
		animatedCharacter.meshRenderer.materials[offset + 1].color = colPants;
		animatedCharacter.meshRenderer.materials[offset + 2].color = colSocks;
	}
	
	public void SetColor(int index) {
		if (teamDefinition != null) {
			Color colShirt, colPants, colSocks;
			// An index outside 0 to 3 leaves all three colors black, which SetColor then turns
			// into grays.
			colShirt = colPants = colSocks = Color.black;
			
			if (index == 0)
			{
				colPants = teamDefinition.colPants1;
				colShirt = teamDefinition.colShirt1;
				colSocks = teamDefinition.colSocks1;
			}
			else if (index == 1)
			{
				colPants = teamDefinition.colPants2;
				colShirt = teamDefinition.colShirt2;
				colSocks = teamDefinition.colSocks2;
			}
			else if (index == 2)
			{
				teamDefinition.CalcAlternativeColor1(out colPants, out colShirt, out colSocks);
			}
			else if (index == 3)
			{
				teamDefinition.CalcAlternativeColor2(out colPants, out colShirt, out colSocks);
			}

			SetColor(character, colPants, colShirt, colSocks, false);
		}
		
		// The indicator shows the colorIndex field, not the index argument.
		scrollIndicators.SetPage(colorIndex, 4);
	}
	
	public void Awake()
	{
		scrollIndicators.SetPage(0, 4);
	}
	
	public void NextColor() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		colorIndex++;
		// Wraps 3 to 0, and PrevColor wraps 0 to 3, so only four kits are reachable.
		if (colorIndex == 4)
			colorIndex = 0;
		SetColor(colorIndex);
	}

	public void PrevColor() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		colorIndex--;
		if (colorIndex < 0)
			colorIndex = 3;
		SetColor(colorIndex);
	}
	
    public void OnBeginDrag(PointerEventData eventData)
    {
        fastSwipeCounter = 0;
        fastSwipeTimer = true;
        positionOnDragStart = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Re-arms the flag so the next drag's first OnDrag records a new start position.
        startDrag = true;
        float swipeLen = 0;
        // Positive when the finger moved left, which selects NextColor below.
        swipeLen = positionOnDragStart.x - eventData.position.x;
        fastSwipe = false;
        fastSwipeTimer = false;
        if (fastSwipeCounter <= fastSwipeTarget)
        {
            // A swipe counts only beyond fastSwipeThreshold pixels; shorter drags change nothing.
            if(Mathf.Abs(swipeLen) > fastSwipeThreshold){
                fastSwipe = true;
            }
        }
        
        if (fastSwipe)
        {
            if (swipeLen > 0)
                NextColor();
            else
                PrevColor();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
    	// Begin handling runs from the first OnDrag as well, so positionOnDragStart is reset for
    	// every gesture.
    	if (startDrag) {
    		OnBeginDrag(eventData);
    		startDrag = false;
    	}
    }




}
