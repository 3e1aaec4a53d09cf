namespace Power
{
    /// <summary>
    /// An instant event of a Script.
    /// </summary>
    public delegate void ScriptEvent();

    /// <summary>
    /// An event of a Script that lasts some time: called on every update while it runs.
    /// </summary>
    /// <param name="elapsed">The time passed since the last update</param>
    /// <param name="time">The time passed since the event began</param>
    public delegate void ScriptUpdateEvent(float elapsed, float time);
}
