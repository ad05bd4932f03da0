using System;

/// <summary>
/// Base of every record that BinaryDataIO writes to and reads from a save file.
/// </summary>
[Serializable]
public class SaveData {
}
