// Stand-in for the UI kit's text table. Reads Resources/Localization.txt beside the program once:
// CSV, first line "KEY,English[,OtherLanguage...]", then one key a line. Cells may be quoted ("" is a quote);
// a literal \n in a cell becomes a line break.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public static class Localization
{
	static string[] mLanguages;
	static Dictionary<string, string[]> mTable;
	static int mColumn;
	static string mLanguage;

	// A language without a column of its own reads the first one.
	public static string language
	{
		get { Load(); return mLanguage ?? (mLanguages.Length > 0 ? mLanguages[0] : null); }
		set { Load(); mLanguage = value; mColumn = Math.Max(0, Array.IndexOf(mLanguages, value)); }
	}

	// The text of key in the current language (the first language when that cell is empty);
	// an unknown key gives the key itself.
	public static string Get(string key)
	{
		Load();
		string[] row;
		if (!mTable.TryGetValue(key, out row)) return key;
		string s = mColumn < row.Length ? row[mColumn] : "";
		return s.Length > 0 ? s : row[0];
	}

	static void Load()
	{
		if (mTable != null) return;
		mTable = new Dictionary<string, string[]>();
		mLanguages = new string[0];
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.txt");
		if (!File.Exists(path)) return;
		foreach (string line in File.ReadAllLines(path))
		{
			List<string> cells = SplitLine(line);
			if (cells.Count < 2 || cells[0].Trim().Length == 0) continue;
			string[] values = new string[cells.Count - 1];
			for (int i = 1; i < cells.Count; i++) values[i - 1] = cells[i].Replace("\\n", "\n");
			if (mLanguages.Length == 0)
			{
				for (int i = 0; i < values.Length; i++) values[i] = values[i].Trim();
				mLanguages = values;
			}
			else mTable[cells[0].Trim()] = values;
		}
	}

	static List<string> SplitLine(string line)
	{
		List<string> cells = new List<string>();
		StringBuilder sb = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (quoted)
			{
				if (c != '"') sb.Append(c);
				else if (i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { cells.Add(sb.ToString()); sb.Length = 0; }
			else sb.Append(c);
		}
		cells.Add(sb.ToString());
		return cells;
	}
}
