// Stand-in for the NativeShare plugin (the phone's native share sheet; not available here). It shares nothing:
// each Share call is recorded with the files added to it, in NativeShare.shared, for the host to read.
// EngineHost.Reset clears the record.
using System.Collections.Generic;

public class NativeShare
{
    public static readonly List<string[]> shared = new List<string[]>();

    private readonly List<string> m_Files = new List<string>();

    public NativeShare AddFile(string filePath)
    {
        m_Files.Add(filePath);
        return this;
    }

    public void Share() => shared.Add(m_Files.ToArray());
}
