// Stand-in for the Everyplay SDK (screen recording and its sharing dialog; not available here). It records no
// frames and shows nothing: it keeps the recording state and records each call by name in Everyplay.calls, for
// the host to read. EngineHost.Reset clears both.
using System.Collections.Generic;

public static class Everyplay
{
    public static readonly List<string> calls = new List<string>();

    private static bool s_Recording;

    public static bool IsRecording() => s_Recording;

    public static void StartRecording()
    {
        s_Recording = true;
        calls.Add("StartRecording");
    }

    public static void StopRecording()
    {
        s_Recording = false;
        calls.Add("StopRecording");
    }

    public static void ShowSharingModal() => calls.Add("ShowSharingModal");

    internal static void Reset()
    {
        s_Recording = false;
        calls.Clear();
    }
}
