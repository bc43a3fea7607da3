/*
 * Drives one shared popup menu for a clicked actor. Create adds the prefab the first time and
 * reuses the same object after that. It places the menu at the actor's body position on screen,
 * replays the open tweens and shows the actor's name. Button presses come in through OnPress by
 * button name. LostTarget hides the menu when the actor it shows leaves. The static Instance is
 * set in Awake and cleared in OnDestroy.
 */
using UnityEngine;

public class CharMenu : MonoBehaviour
{
    CActor target;
    public UITweener[] m_MoveTweens;
    public UILabel m_TargetName;

    static CharMenu Instance = null;
    static System.Action bam;
    static System.Action ban;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public static void Create(GameObject targetGo)
    {
        if (targetGo == null)
            return;

        CActor Component = targetGo.GetComponent<CActor>();

        if (Component == null)
            return;

        // Actors whose name is "???" get no menu.
        if (Component.Status.NAME == "???")
            return;

        if (Instance == null)
        {
            GameObject Go = NGUIScene.AddChild("Prefabs/In_Asset/UI/Common/CharMenu");
            
            // Awake on the new object has already set Instance; this assigns the same component
            // again.
            Instance = Go.GetComponent<CharMenu>();
        }

        Instance.SetTarget(Component);
    }

    private void SetTarget(CActor targetActor)
    {
        this.target = targetActor;
        gameObject.SetActive(true);
        // The screen-space point is assigned straight to the transform position.
        transform.position = target.GetBodyPosToScreen();
        foreach (var move in m_MoveTweens)
        {
            move.ResetToBeginning();
            move.PlayForward();
        }

        m_TargetName.text = target.Status.NAME;
    }

    /// <summary>
    /// Hides the menu only while it is visible and its current target's USN equals the given one;
    /// an empty USN is ignored.
    /// </summary>
    public static void LostTarget(string targetUSN)
    {
        if (Instance == null || Instance.target == null)
            return;

        if (Instance.gameObject.activeSelf == false)
            return;

        if (StringExtension.IsNullOrEmpty(targetUSN))
            return;


        if (Instance.target.Status.USN == targetUSN)
        {
            Instance.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Any name other than Btn_Info or Btn_Whisper is handled as add-friend.
    /// </summary>
    public void OnPress(string Name)
    {
        if(Name == "Btn_Info")
        {
            OnClick_CharInfo();
            Instance.gameObject.SetActive(false);
        }
        else if (Name == "Btn_Whisper")
        {
            if (target == null)
                return;

            ChatDialog._instance.ChangeWisperMode(target.Status.NAME);
            Instance.gameObject.SetActive(false);
        }
        else
        {
            OnClick_AddFriend();
            Instance.gameObject.SetActive(false);
        }
    }

    public void OnClick_CharInfo()
    {
        if (target == null)
            return;

        // A second argument of true is passed only while a party room panel exists.
        if (PartyRoomPanel.Instance == null)
        {
            PopOtherInfo.Pop(target.Status.USN);
        }
        else
        {
            PopOtherInfo.Pop(target.Status.USN, true);
        }
    }

    public void OnClick_AddFriend()
    {
        if (target == null)
            return;

        // An actor that is already followed gets an "already requested" notice and no new request.
        if(FriendManager.isFollow(target.Status.USN))
        {
            popSmallNotice.Pop(LM.Tr("KEY_AlreadyRequest"), 2.0f, false);
            return;
        }
        // After the follow succeeds, the follow list is requested again, and the success notice
        // appears only once that request calls back.
        FriendManager.Follow(target.Status.USN, () =>
        {
            FriendManager.RequestFollowList(1, false, () =>
            {
                popSmallNotice.Pop(LM.Tr("KEY_ResultAddFriend"), 2.0f, false); 
            });
        });
    }
}
