/// <summary>
/// The friend lists FriendManager keeps. List is the unset state of a list view.
/// </summary>
public enum FriendListType
{
    List = 0,
    Follow,         // players I follow
    Follower,       // players following me
    Helper_Normal,  // recent helpers in normal battles
    Helper_Party,   // recent helpers in party battles
    Recommand,
    Search,
}
