/*
 * Base for game-mode menu buttons. Start caches the player profile, the MenuManager and the
 * Button, then routes clicks to the virtual OnClicked that subclasses override.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameMode : MonoBehaviour {
    protected PlayerProfile playerProfile;
    protected Button button;
    protected MenuManager menuManager;

    public virtual void Start() {
        playerProfile = GameEngineSingleton<PlayerProfile>.Instance;
        // Requires a scene object named exactly "MenuManager"; otherwise Find returns null and
        // this line throws.
        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
        button = GetComponent<Button>();
        // Subclasses that override Start must call base.Start, or this listener is never attached
        // and clicks do nothing.
        button.onClick.AddListener(OnClicked);
    }

    public virtual void OnClicked() { }
}
