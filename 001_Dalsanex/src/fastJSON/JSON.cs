namespace fastJSON
{
    /// <summary>
    /// This delegate and Deserialize below convert a value to a string and back.
    /// </summary>
    public delegate string Serialize(object data);
    public delegate object Deserialize(string data);
}
