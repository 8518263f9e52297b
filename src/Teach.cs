/// <summary>
/// UI上的引导类，组织课程展开和开始
/// </summary>
public class Teach
{
    public delegate void RegistTeachHandler(object sender);
    public delegate void ShowTeachHandler(object sender);

    /// <summary>
    /// Static, so one flag is shared by every Teach and every Course; it keeps a single course
    /// showing at a time.
    /// </summary>
    private static bool isTeaching;
    private static byte TEACH_NONE = 0;
    private static byte TEACH_FINISHED = 1;
    public event RegistTeachHandler registTeachHandler;
    public event ShowTeachHandler showTeachHandler;

    public static bool IsFirstTeaching()//没用的函数，没改
    {
        return false;
    }
    public static bool IsTeaching
    {
        get { return isTeaching; }
        set { isTeaching = value; }
    }
    public void OnRegistTeachHandler()
    {
        // Passes this Teach as sender; courses cast it back to Teach to move their handlers.
        if (registTeachHandler != null)
            registTeachHandler(this);
    }
    public void OnShowTeachHandler()
    {
        if (showTeachHandler != null)
            showTeachHandler(this);
    }
    public void DestroyHandler()
    {
        // Drops every subscriber, including courses still waiting to start.
        registTeachHandler = null;
        showTeachHandler = null;
    }
    public static void NoobEnd()
    {
        UnityEngine.PlayerPrefs.SetInt("Teach.IsFirstTeaching", TEACH_FINISHED);
    }

}
