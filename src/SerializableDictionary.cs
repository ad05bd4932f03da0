using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// A Dictionary that BinaryFormatter saves and loads with the records that hold it.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue> {
	public SerializableDictionary () {
	}

#pragma warning disable SYSLIB0051
	protected SerializableDictionary (SerializationInfo info, StreamingContext context) : base (info, context) {
	}
#pragma warning restore SYSLIB0051
}
