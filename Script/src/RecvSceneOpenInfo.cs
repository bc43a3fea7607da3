/// <summary>
/// A scene of a quest chapter and whether it is open, as /quest/chapterList answers it.
/// </summary>
public class RecvSceneOpenInfo
{
    public string id;
    public bool is_active;
}
