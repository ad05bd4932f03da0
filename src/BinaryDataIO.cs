using System;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

public static class BinaryDataIO {
	public static byte[] SaveDataToBytes (SaveData saveData) {

		BinaryFormatter bf = new BinaryFormatter ();
		byte[] saveDataBytes;
		using (MemoryStream ms = new MemoryStream ()) {
			bf.Serialize (ms, saveData);
			saveDataBytes = ms.ToArray ();
		}
		return saveDataBytes;
	}

	public static SaveData LoadDataFromBytes (byte[] bytes) {

		try {
			BinaryFormatter bf = new BinaryFormatter ();

			SaveData loadedSaveData;
			using (MemoryStream ms = new MemoryStream (bytes)) {
				loadedSaveData = (SaveData)bf.Deserialize (ms);
			}
			return loadedSaveData;

		} catch (Exception e) {
			Debug.Log (e);
			return null;
		}
	}

	public static string SaveData (SaveData saveData, string name) {
		BinaryFormatter bf = new BinaryFormatter ();
		string path = GetDataPath (name);
		using (FileStream file = new FileStream (path, FileMode.Create)) {
			try {
				bf.Serialize (file, saveData);
			} catch (Exception e) {
				Debug.Log (e);
				return string.Empty;
			}
		}
		return path;
	}

	public static SaveData LoadData (string name) {

		if (!DoesDataExist (name)) {
			return null;
		}
		BinaryFormatter bf = new BinaryFormatter ();

		string path = GetDataPath (name);
		using (FileStream file = new FileStream (path, FileMode.Open)) {
			try {
				return bf.Deserialize (file) as SaveData;
			} catch (Exception e) {
				Debug.Log (e);
				return null;
			}
		}
	}
	public static bool DeleteSaveGame (string name) {
		try {
			File.Delete (GetDataPath (name));
		} catch (Exception) {
			return false;
		}
		return true;
	}

	public static bool DoesDataExist (string name) {
		return File.Exists (GetDataPath (name));
	}

	private static string GetDataPath (string name) {
		return Path.Combine (Application.persistentDataPath, name + ".gameData");
	}
}
