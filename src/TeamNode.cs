using UnityEngine;
using UnityEngine.UI;

public class TeamNode : MonoBehaviour
{
    [HideInInspector]
    public TeamDefinition teamDefinition;

    public Text labelName;
    public Image logo;
    public Text stats;
    public Text locked;
    public bool isNodeLocked;

    /// <summary>
    /// Nodes without a definition keep their prefab contents. The GameObject is renamed to the team
    /// name so it can be found in the hierarchy.
    /// </summary>
    void Start ()
    {
        if(teamDefinition == null)
        {
            return;
        }
        
        name = teamDefinition.nameTeam;
        
        labelName.text = teamDefinition.nameTeam.ToUpper();
        logo.sprite = teamDefinition.logo;
        
        stats.text = string.Format ("Goal:{0}  Offense:{1}  Defense:{2}", teamDefinition.goal, teamDefinition.offense, teamDefinition.defense);
        
        SetLocked(this.isNodeLocked);
    }

    /// <summary>
    /// A locked node shows the lock text and the name and hides the logo and stats. An unlocked
    /// node does the opposite. The stored flag is updated so later calls see the current state.
    /// </summary>
    public void SetLocked(bool showLocked)
    {
        locked.gameObject.SetActive (showLocked);
        labelName.gameObject.SetActive (showLocked);
        logo.gameObject.SetActive (!showLocked);
        stats.gameObject.SetActive (!showLocked);

        if(this.isNodeLocked != showLocked)
        {
            this.isNodeLocked = showLocked;
        }

        // this is very ugly, could not configure in inspector: if logo image is empty, show the team name and not the image (which would show a white square)
        if(logo.GetComponent<Image>().sprite == null)
            labelName.gameObject.SetActive(true);
    }
        
    void Update ()
    {
	}
}
