using System;
using System.Collections.Generic;

// A dictionary with typed reads; a missing key reads as the type's default
public class WMDictionary<K, V> : Dictionary<K, V>
{
	// Sets the key (a second Add of a key replaces its value) and returns the dictionary, so adds can be chained
	public new WMDictionary<K, V> Add(K pKey, V pValue)
	{
		this[pKey] = pValue;
		return this;
	}

	public int getInt(K pKey)
	{
		V value;
		return TryGetValue(pKey, out value) && value != null ? Convert.ToInt32(value) : 0;
	}

	public float getFloat(K pKey)
	{
		V value;
		return TryGetValue(pKey, out value) && value != null ? Convert.ToSingle(value) : 0f;
	}

	public bool getBool(K pKey)
	{
		V value;
		return TryGetValue(pKey, out value) && value != null && Convert.ToBoolean(value);
	}

	public string getString(K pKey)
	{
		V value;
		return TryGetValue(pKey, out value) && value != null ? value.ToString() : string.Empty;
	}

	public T getObject<T>(K pKey) where T : class
	{
		V value;
		return TryGetValue(pKey, out value) ? value as T : null;
	}

	// Value types such as enums; an enum stored as its number reads back as the enum
	public T getValue<T>(K pKey)
	{
		V value;
		if (!TryGetValue(pKey, out value) || value == null)
		{
			return default(T);
		}
		if (value is T)
		{
			return (T)(object)value;
		}
		if (typeof(T).IsEnum)
		{
			return (T)Enum.ToObject(typeof(T), value);
		}
		return (T)Convert.ChangeType(value, typeof(T));
	}
}
