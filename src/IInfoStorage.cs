/*
 * Store of named values under string keys: typed setters and getters cover numbers, vectors,
 * dates, spans, flags and GUIDs, a ReadOnly flag marks stores opened for reading, and child stores
 * nest further named groups inside one store.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public interface IInfoStorage
{
	bool ReadOnly { get; }

	/// <summary>
	/// Returns the stored text as is, without conversion to any other type.
	/// </summary>
	bool TryGetValue(string name, out string value);

	bool Contains(string name);

	void SetValue(string name, string value);

	void SetValue(string name, int value);

	void SetValue(string name, float value);

	void SetValue(string name, double value);

	void SetValue(string name, Vector2 value);

	void SetValue(string name, Vector3 value);

	void SetValue(string name, DateTime value);

	void SetValue(string name, TimeSpan value);

	void SetValue(string name, bool value);

	void SetValue(string name, Guid value);

	bool Remove(string name);

	string GetString(string name, string defaultValue = null);

	int GetInt32(string name, int defaultValue = 0);

	float GetFloat(string name, float defaultValue = 0f);

	double GetDouble(string name, double defaultValue = 0.0);

	/// <summary>
	/// An [Optional] struct parameter with no explicit default arrives as default(T) when omitted,
	/// for example (0,0) for Vector2 and DateTime.MinValue for DateTime.
	/// </summary>
	Vector2 GetVector2(string name, [Optional] Vector2 defaultValue);

	Vector3 GetVector3(string name, [Optional] Vector3 defaultValue);

	DateTime GetDateTime(string name, [Optional] DateTime defaultValue);

	TimeSpan GetTimeSpan(string name, [Optional] TimeSpan defaultValue);

	bool GetBoolean(string name, bool defaultValue = false);

	Guid GetGuid(string name, [Optional] Guid defaultValue);

	/// <summary>
	/// readOnly defaults to true, so a caller must pass false to write through the child.
	/// </summary>
	IInfoStorage GetChild(string name, bool readOnly = true);

	IInfoStorage CreateChild(string name);

	IEnumerable<string> GetKeys();
}
