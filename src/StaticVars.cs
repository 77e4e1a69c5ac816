/// <summary>
/// Values that outlive the scene reload after each run.
/// </summary>
public static class StaticVars
{
    public static bool firstLoad;
    public static int lastMovements;
    public static int lastGainedExp;
    public static int lastCheckPoints;
    public static bool completedQuest;
    public static int tries;
}
