namespace Script
{
    /// <summary>
    /// Dummy an effect is put on; the name is the dummy's name in the model.
    /// </summary>
    public enum DummyType
    {
        body,
        head,
        rhand,
        lhand
    }
}
