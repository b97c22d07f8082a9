/*
 * Keeps a string-to-Object map in two parallel lists that Unity can serialize. A key's index in
 * liKeys is its value's index in liValues.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// string → Object map that the inspector fills (keys and values side by side)
[Serializable]
public class SerializeableDictionary
{
	public List<string> liKeys = new List<string>();
	public List<UnityEngine.Object> liValues = new List<UnityEngine.Object>();

	public void Add(string _key, UnityEngine.Object _value)
	{
		// Adding an existing key replaces its value, so each key appears once.
		int idx = liKeys.IndexOf(_key);
		if (idx < 0)
		{
			liKeys.Add(_key);
			liValues.Add(_value);
		}
		else
		{
			liValues[idx] = _value;
		}
	}

	public bool TryGetValue(string _key, out UnityEngine.Object _value)
	{
		int idx = liKeys.IndexOf(_key);
		// The count check covers lists of unequal length, such as three keys but two values.
		if (idx < 0 || idx >= liValues.Count)
		{
			_value = null;
			return false;
		}

		_value = liValues[idx];
		return true;
	}
}
