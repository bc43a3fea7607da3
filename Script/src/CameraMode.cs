/// <summary>
/// Names the three camera modes a value of this type can hold.
/// </summary>
public enum CameraMode
{
    Field,
    FollowView,
    Battle
}
