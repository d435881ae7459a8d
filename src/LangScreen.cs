/*
 * Keeps the UI language in step with a set of toggles. Init applies the saved language, or the
 * system one, and ticks its toggle. OnLangChange saves and applies the toggle that turns on, using
 * its object name as the language name.
 */
using System;
using UnityEngine;

public class LangScreen : BaseScreen {

	public LangSettings DefaultLang;
	public LangSettings[] Langs;

	#region Overrides

	public override void Init ()
	{
		base.Init ();

		SystemLanguage currentLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), PlayerPrefs.GetString("Language", Application.systemLanguage.ToString()));

		for (int i = 0; i < Langs.Length; i++)
		{
			if (currentLanguage == Langs[i].Lang)
			{
				Langs[i].Toggle.Set(true);
				break;
			}
			else if (i == Langs.Length - 1)
			{
				// Reached only when the last entry also misses. An empty Langs array skips the
				// loop and keeps the parsed language.
				currentLanguage = SystemLanguage.English;
				DefaultLang.Toggle.Set(true);
			}
		}

		Debug.Log("Save lang: " + currentLanguage);
		Localization.language = currentLanguage.ToString();
	}
	#endregion Overrides


	public void OnLangChange(GameObject lng, bool state)
	{
		if(!state)
		{
			return;
		}

		Debug.Log("Save lang: " + lng.name);
		PlayerPrefs.SetString("Language", lng.name);
		PlayerPrefs.Save();
		Localization.language = lng.name;
	}
}

[Serializable]
public class LangSettings
{
	public SystemLanguage Lang;
	public UIToggle Toggle;
}
