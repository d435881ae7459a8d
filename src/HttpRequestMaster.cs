using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Posts form requests to the level and score service and hands the decoded JSON reply to a
/// callback. The callback runs only for a good reply; a failure is logged instead.
/// </summary>
public class HttpRequestMaster : MonoBehaviour
{
	public static string Url = "http://levels.example/leveleditorservice/service.php?";
	private static HttpRequestMaster _instance;

	public void Awake()
	{
		_instance = this;
	}

	public static void Request(string name, Dictionary<string, object> data, Action<Hashtable> callback)
	{
		_instance.StartCoroutine(_instance.Send(name, data, callback));
	}

	IEnumerator Send(string name, Dictionary<string, object> data, Action<Hashtable> callback)
	{
		WWW www = new WWW(Url, CreateWWWForm(data));
		yield return www;
		Hashtable json;
		if (CheckErrorAndDecodeData(www, out json))
		{
			if (callback != null)
			{
				callback(json);
			}
		}
		else
		{
			Debug.Log("Request " + name + " failed: " + (string.IsNullOrEmpty(www.error) ? "bad reply " + www.text : www.error));
		}
	}

	/// <summary>
	/// Every field goes as text: bools as "True"/"False", numbers with a dot for decimals.
	/// </summary>
	public static WWWForm CreateWWWForm(Dictionary<string, object> data)
	{
		WWWForm form = new WWWForm();
		foreach (KeyValuePair<string, object> field in data)
		{
			form.AddField(field.Key, Convert.ToString(field.Value, CultureInfo.InvariantCulture));
		}
		return form;
	}

	/// <summary>
	/// False when the request failed or the reply is not a JSON object.
	/// </summary>
	public static bool CheckErrorAndDecodeData(WWW www, out Hashtable json)
	{
		json = null;
		if (!string.IsNullOrEmpty(www.error))
		{
			return false;
		}
		json = MiniJSON.jsonDecode(www.text) as Hashtable;
		return json != null;
	}
}
