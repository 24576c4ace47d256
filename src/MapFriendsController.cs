/*
 * Manages the stack of profile images beside one map level: the player's own profile plus friends
 * on that level. Profiles are parented to this object and laid out diagonally by list index, and
 * their sorting orders draw each later one behind the earlier ones. The sign of this object's x
 * position picks the diagonal direction. A click fans the stack out or folds it back with
 * staggered smooth moves. Moving to a new level animates the own profile to the target level's
 * controller, hands it over there, and has that controller rebuild its friend images.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class MapFriendsController : MonoBehaviour
{
    /// <summary>
    /// Offset added to every profile's sorting order, so the orders start at -100 and go down from
    /// there.
    /// </summary>
    private const int BaseOrder = -100;

    public GameObject ProfilePrefab;

    public Collider Collider;

    private bool isOpen = false;
    private bool inTransition = false;

    public static bool MoveAnimInProgress { get { return moveAnimInProgress; } }

    private static bool moveAnimInProgress = false;

    private int _level;

    public List<GameObject> FriendProfiles;
    public GameObject MyProfile;
    private MAButton friendsButton;
    private Vector2 marginBetweenProfilesRight = new Vector2(-0.1f, 0.06f);
    private Vector2 marginBetweenProfilesLeft = new Vector2(0.1f, 0.06f);

    private void OnEnable()
    {
        friendsButton = GetComponent<MAButton>();
        friendsButton.OnClicked += HandleOnClicked;
    }

    private void OnDisable()
    {
        friendsButton.OnClicked -= HandleOnClicked;
    }

    public void BeginUnlock()
    {
        moveAnimInProgress = true;
    }

    private void HandleOnClicked(GameObject gameObject)
    {
        // Clicks are ignored while a fan-out or fold is running; the button also stays disabled
        // until MoveProfileImages turns it back on.
        if (!inTransition)
        {
            if (isOpen)
            {
                friendsButton.Enabled = false;
                StartCoroutine(MoveProfileImages(-1));
            }
            else
            {
                friendsButton.Enabled = false;
                StartCoroutine(MoveProfileImages(1));
            }
        }
    }

    public void SetLevel(int level)
    {
        _level = level;
    }

    public void UpdateFriendImages()
    {
        var friends = ScoresDataHelper.Instance.GetFriendsOnLevel(_level);

        if (friends != null)
        {
            foreach (var friend in friends)
            {
                var friendObject = AddProfile(null);

                Singleton<SocialManager>.Instance.GetImage(friend.FacebookId, (sprite, o) =>
                {
                    // UpdateImage checks that the object is still in this stack, so an image that
                    // arrives after ClearProfiles changes nothing.
                    UpdateImage(friendObject, sprite);
                }, null, 65, 60);
            }
        }
    }

    public void MoveProfileToLevel(int level)
    {
        // A level past MaxLevel skips the move animation and unlocks the level before it at once;
        // e.g. level 12 with MaxLevel 11 finds level 11.
        if (level > Singleton<GameManager>.Instance.MaxLevel)
        {
            var element = FindObjectsOfType<MapLevel>().Where(ml => ml.Level == level - 1).Single();
            AfterPlayerMove(element);
            return; 
        }

        StartCoroutine(MoveToNextLevel(level));
    }

    IEnumerator MoveToNextLevel(int level)
    {
        moveAnimInProgress = true;

        // Single throws unless exactly one MapLevel in the scene has this number.
        var targetLevel = FindObjectsOfType<MapLevel>().Where(ml => ml.Level == level).Single();
        var targetContainer = targetLevel.GetComponentInChildren<MapFriendsController>();
        yield return StartCoroutine(SmoothMove(MyProfile, targetContainer.transform.position, 1f));

        AfterPlayerMove(targetLevel);
    }

    public void AfterPlayerMove(MapLevel targetLevel)
    {
        targetLevel.GetComponent<Animator>().enabled = true;
        targetLevel.GetComponent<Animator>().SetTrigger("UnlockLevel");

        var targetContainer = targetLevel.GetComponentInChildren< MapFriendsController>();
        var myProfile = MyProfile;
        // Takes the own profile out of this list first, because the target's ClearProfiles
        // destroys every object still listed.
        FriendProfiles.Remove(MyProfile);
        MyProfile = null;
        targetContainer.ClearProfiles();
        // The target's list is empty now, so the own profile goes to index 0 and the friend
        // placeholders added next stack behind it.
        targetContainer.AddProfileObject(myProfile);
        targetContainer.MyProfile = myProfile;
        targetContainer.UpdateFriendImages();

        moveAnimInProgress = false;
    }

    IEnumerator MoveProfileImages(int direction)
    {
        inTransition = true;

        for (int i = 0; i < FriendProfiles.Count; i++)
        {
            var obj = FriendProfiles[i];

            // Hack: Bubble animation
            yield return new WaitForSeconds(i * 0.01f);

            // Hack: Offset so the level buttons are visible
            Coroutine anim;
            if (transform.position.x <= 0)
            {
                // Each profile moves by its index times the step, so profile 0 stays put; e.g. i =
                // 3 opening on the left moves by (0.6, 1.65), and direction -1 reverses the same
                // offset when folding.
                anim = StartCoroutine(SmoothMove(obj, obj.transform.position + new Vector3(i * 0.2f, i * 0.55f, 0) * direction, 0.25f));
            }
            else
            {
                anim = StartCoroutine(SmoothMove(obj, obj.transform.position + new Vector3(i * -0.2f, i * 0.55f, 0) * direction, 0.25f));
            }

            // Only wait for the last animation
            if (i + 1 == FriendProfiles.Count)
            {
                yield return anim;
            }
        }

        // Also reached when the list is empty, so an empty stack still toggles its state and turns
        // the button back on.
        isOpen = !isOpen;

        friendsButton.Enabled = true;
        inTransition = false;
    }

    IEnumerator SmoothMove(GameObject obj, Vector3 endpos, float seconds)
    {
        float t = 0.0f;

        // Hack: Convert the end position to local relative to the sibling
        var startpos = obj.transform.localPosition;
        endpos = transform.InverseTransformPoint(endpos);

        // t passes 1 on the last frame, and SmoothStep clamps it, so the object lands exactly on
        // endpos.
        while (t <= 1.0f)
        {
            t += Time.deltaTime / seconds;

            // ClearProfiles may destroy the object mid-move; the loop keeps running but stops
            // writing.
            if (obj != null)
            {
                obj.transform.localPosition = Vector3.Lerp(startpos, endpos, Mathf.SmoothStep(0.0f, 1.0f, t));
            }

            yield return new WaitForEndOfFrame();
        }
    }

    public GameObject AddSelfProfile(Sprite spriteProfile)
    {
        if (MyProfile == null)
        {
            MyProfile = AddProfile(spriteProfile);
        }

        return MyProfile;
    }

    public GameObject AddProfile(Sprite spriteProfile)
    {
        var profile = Instantiate(ProfilePrefab);

        if (spriteProfile != null)
        {
            profile.GetComponent<MapProfile>().ProfileImage.GetComponent<SpriteRenderer>().sprite = spriteProfile;
        }

        AddProfileObject(profile);

        Collider.enabled = true;

        return profile;
    }

    public void AddProfileObject(GameObject profile)
    {
        if (profile == null)
        {
            return;
        }

        profile.transform.parent = transform;
        profile.transform.localScale = Vector3.one;

        if (transform.position.x <= 0)
        {
            // Layout by index: the fourth profile (Count 3) on the left half sits at (0.3, 0.18)
            // locally.
            profile.transform.localPosition = FriendProfiles.Count * marginBetweenProfilesLeft;
        }
        else
        {
            profile.transform.localPosition = FriendProfiles.Count * marginBetweenProfilesRight;
        }

        var localOrder = -2 * FriendProfiles.Count;
        var profileSprite = profile.GetComponent<MapProfile>().ProfileImage.GetComponent<SpriteRenderer>();
        // The image sits one order above its box's order number; e.g. Count 2 gives localOrder -4,
        // image -105 and box -104, so later profiles draw under earlier ones.
        profileSprite.sortingOrder = localOrder - 1 + BaseOrder;

        var profileBox = profile.GetComponent<MapProfile>().MapProfileBox.GetComponent<tk2dSprite>();
        profileBox.SortingOrder = localOrder + BaseOrder;

        FriendProfiles.Add(profile);
    }

    public void UpdateImage(GameObject profileObject, Sprite spriteProfile)
    {
        if (profileObject != null && spriteProfile != null && FriendProfiles.Contains(profileObject))
        {
            profileObject.GetComponent<MapProfile>().ProfileImage.GetComponent<SpriteRenderer>().sprite = spriteProfile;
        }
    }

    public void ClearProfiles()
    {
        isOpen = false;
        MyProfile = null;

        if (FriendProfiles.Count > 0)
        {
            for (int i = FriendProfiles.Count - 1; i >= 0; i--)
            {
                Destroy(FriendProfiles[i]);
            }
        }

        FriendProfiles.Clear();
    }
}
