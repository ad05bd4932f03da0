/*
 * Converts SaveData objects to and from bytes with BinaryFormatter, either in memory or as files
 * named name + ".gameData" under Application.persistentDataPath. Every load path deserializes
 * through SaveDataBinder, which rejects any type outside its allowed set and so makes the
 * deserialize call throw. Both load methods log a thrown exception and return null. File saving
 * returns the path on success and string.Empty when serialization throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public static class BinaryDataIO {
	/// <summary>
	/// Serialization errors are not caught here, so they reach the caller, unlike the loaders,
	/// which return null.
	/// </summary>
	public static byte[] SaveDataToBytes (SaveData saveData) {

		BinaryFormatter bf = new BinaryFormatter ();
		byte[] saveDataBytes;
		using (MemoryStream ms = new MemoryStream ()) {
			bf.Serialize (ms, saveData);
			saveDataBytes = ms.ToArray ();
		}
		return saveDataBytes;
	}

	/// <summary>
	/// Returns null after logging on any exception, including a type refused by SaveDataBinder or a
	/// null or malformed byte array, so callers must null-check.
	/// </summary>
	public static SaveData LoadDataFromBytes (byte[] bytes) {

		try {
			BinaryFormatter bf = new BinaryFormatter { Binder = new SaveDataBinder () };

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

	/// <summary>
	/// Returns the full file path, or string.Empty if Serialize throws; an exception from
	/// WriteAllBytes is not caught and propagates.
	/// </summary>
	public static string SaveData (SaveData saveData, string name) {
		BinaryFormatter bf = new BinaryFormatter ();
		string path = GetDataPath (name);
		// Written whole once serialized, so a failure leaves the previous save in place.
		using (MemoryStream file = new MemoryStream ()) {
			try {
				bf.Serialize (file, saveData);
			} catch (Exception e) {
				Debug.Log (e);
				return string.Empty;
			}
			File.WriteAllBytes (path, file.ToArray ());
		}
		return path;
	}

	public static SaveData LoadData (string name) {

		// A missing file returns null without logging, the same result as a failed deserialize.
		if (!DoesDataExist (name)) {
			return null;
		}
		BinaryFormatter bf = new BinaryFormatter { Binder = new SaveDataBinder () };

		string path = GetDataPath (name);
		// Opening the stream sits outside the try, so an I/O error here propagates instead of
		// yielding null.
		using (FileStream file = new FileStream (path, FileMode.Open)) {
			try {
				// The "as" cast gives null rather than throwing when the stored root object is not
				// SaveData.
				return bf.Deserialize (file) as SaveData;
			} catch (Exception e) {
				Debug.Log (e);
				return null;
			}
		}
	}
	public static bool DeleteSaveGame (string name) {
		try {
			// File.Delete does not throw for a file that does not exist, so a missing save still
			// returns true.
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
		// For example, "slot1" becomes persistentDataPath/slot1.gameData.
		return Path.Combine (Application.persistentDataPath, name + ".gameData");
	}

	/// <summary>
	/// Lets a save file name only the game's own types, plain values and the collections that hold them.
	/// </summary>
	class SaveDataBinder : SerializationBinder {
		public override Type BindToType (string assemblyName, string typeName) {
			// This overload of Type.GetType returns null for an unknown type, which is refused
			// along with disallowed ones.
			Type type = Type.GetType (typeName + ", " + assemblyName);
			if (type == null || !IsSaveType (type)) {
				throw new SerializationException ("Not a save data type: " + typeName);
			}
			return type;
		}

		static bool IsSaveType (Type type) {
			// Checks recurse: an array by its element type, a generic by every type argument and
			// then by its open definition. For example, KeyValuePair<string,int>[] checks
			// KeyValuePair<string,int>, which checks string and int and then KeyValuePair<,>.
			if (type.IsArray) {
				return IsSaveType (type.GetElementType ());
			}
			if (type.IsGenericType) {
				foreach (Type argument in type.GetGenericArguments ()) {
					if (!IsSaveType (argument)) {
						return false;
					}
				}
				type = type.GetGenericTypeDefinition ();
			}
			// A generic definition's Name carries its arity suffix, so the EndsWith test matches
			// one-parameter comparer types in System.Collections.Generic.
			return type.Assembly == typeof (SaveData).Assembly || type.IsPrimitive || type == typeof (string)
				|| type == typeof (List<>) || type == typeof (KeyValuePair<,>)
				|| (type.Namespace == "System.Collections.Generic" && type.Name.EndsWith ("EqualityComparer`1"));
		}
	}
}
