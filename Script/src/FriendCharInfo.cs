using fastJSON;
using UnityEngine;

/// <summary>
/// One entry of a friend list as the web API answers it: "account" (AccountInfo keys),
/// "character" (the player's look and stats), "friend" (follow state) and "last_login" (seconds
/// since the player logged out). Actor is a hero without a model built from it, for icons.
/// </summary>
public class FriendCharInfo
{
    public class FriendState
    {
        public bool is_follow;      // I follow this player
        public bool is_follower;    // this player follows me
        public bool is_new;         // the relation is new since the player last looked
    }

    public AccountInfo account;
    public FriendState friend = new FriendState();
    public float last_login;
    public CHero Actor;

    static GameObject ms_ActorRoot;

    public static FriendCharInfo Create(JsonData data)
    {
        FriendCharInfo info = new FriendCharInfo();
        JsonData friend = data.GetObject("friend");
        if (friend != null)
            friend.FillObject(info.friend);
        if (data.ContainsKey("last_login"))
            info.last_login = data.GetFloat("last_login");

        // Kept under an inactive root: the hero holds data only and runs no frame code.
        if (ms_ActorRoot == null)
        {
            ms_ActorRoot = new GameObject("FriendActors");
            ms_ActorRoot.SetActive(false);
            Object.DontDestroyOnLoad(ms_ActorRoot);
        }
        GameObject go = new GameObject("Friend");
        go.transform.parent = ms_ActorRoot.transform;
        CHeroNoModel hero = go.AddComponent<CHeroNoModel>();
        info.account = ActorManager.SettingOtherHero(ref hero.Status, ref hero.Feature, data);
        info.Actor = hero;
        return info;
    }

    public void Release()
    {
        if (Actor != null)
            Object.Destroy(Actor.gameObject);
        Actor = null;
    }
}
