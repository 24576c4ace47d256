/*
 * Controls one inbox/outbox entry: the friend's picture, name and gem text. Tapping it toggles a
 * check mark, and the owning window is then asked to re-check its selection state.
 */
using UnityEngine;

public class InboxOutboxItem : MonoBehaviour {

    public enum ItemType
    {
        Life,
        Message,
        WorldUnlock,
        Balls,
    }

    public TextureRenderer FriendImageObject;
    public TextMesh FriendNameObject;
    public MAButton ItemButton;

    public SpriteRenderer ItemButtonSpriteRenderer;
    public GameObject ButtonCheckV;
    public GameObject WindowGameObject;

    public tk2dTextMesh[] GemsTextObjects;

    public ItemType Type;
    public string FriendId;
    public SocialRequest Request;
	
    public Texture2D FriendImage
    {
        set { 
			// The size and pixel density are set before the texture, giving every friend image a
			// 65×60 display at 100 pixels per unit.
			FriendImageObject.OptionalWidth = 65;
			FriendImageObject.OptionalHeight = 60;
			FriendImageObject.PixelsPerUnit = 100;
			FriendImageObject.Texture = value; 
		}
        get { return FriendImageObject.Texture; }
    }

    public string FriendName
    {
        set { FriendNameObject.text = value; }
        get { return FriendNameObject.text; }
    }

    public string GemsText
    {
        set 
        {
            // The same text goes to every mesh. The getter reads only the first one and throws on
            // an empty array.
            foreach (tk2dTextMesh tm in GemsTextObjects)
            {
                tm.text = value;
            }
        }
        get { return GemsTextObjects[0].text; }
    }

    public bool Selected
    {
        // The selection state lives only in the check mark's active flag; no separate field holds
        // it.
        set { ButtonCheckV.SetActive(value); }
        get { return ButtonCheckV.activeSelf; }
    }

    void Awake()
    {
    }

    void OnEnable()
    {
        ItemButton.OnClicked += OnItemButton;
    }

    void OnDisable()
    {
        ItemButton.OnClicked -= OnItemButton;
    }
    
    void OnItemButton (GameObject gameObject)
    {
        Selected = !Selected;

        // SendMessage calls CheckIfAllChecked on the components of the window object. This happens
        // after the toggle, so the window sees the new state.
        WindowGameObject.SendMessage("CheckIfAllChecked");
    }
}
