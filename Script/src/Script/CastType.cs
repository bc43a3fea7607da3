namespace Script
{
    /// <summary>
    /// Animation key that casts an effect; its lower-cased name is the key.
    /// </summary>
    public enum CastType
    {
        Attack,
        Open
    }
}
