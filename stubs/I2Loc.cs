// Stand-in for I2 Localization (I2.Loc): the terms come from Resources/I2Languages.csv, a "Key"
// column and one column a language, headed "Name [code]".
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static string currentLanguage;

		public static string CurrentLanguage
		{
			get { return currentLanguage ?? LanguageSource.Languages[0]; }
			set { currentLanguage = value; }
		}

		public static string CurrentLanguageCode
		{
			get
			{
				int i = LanguageSource.Languages.IndexOf(CurrentLanguage);
				return i < 0 ? string.Empty : LanguageSource.Codes[i];
			}
		}
	}

	public class LanguageSource
	{
		static List<string> languages, codes;
		static Dictionary<string, string[]> terms;

		internal static List<string> Languages { get { Load(); return languages; } }
		internal static List<string> Codes { get { Load(); return codes; } }

		public string GetTermTranslation(string term)
		{
			Load();
			string[] row;
			if (!terms.TryGetValue(term, out row)) return null;
			int column = languages.IndexOf(LocalizationManager.CurrentLanguage);
			return row[column < 0 ? 0 : column];
		}

		static void Load()
		{
			if (terms != null) return;
			List<List<string>> rows = Parse(Resources.Load<TextAsset>("I2Languages").text);
			languages = new List<string>();
			codes = new List<string>();
			foreach (string header in rows[0].GetRange(1, rows[0].Count - 1))
			{
				int bracket = header.IndexOf(" [");
				languages.Add(bracket < 0 ? header : header.Substring(0, bracket));
				codes.Add(bracket < 0 ? string.Empty : header.Substring(bracket + 2).TrimEnd(']'));
			}
			terms = new Dictionary<string, string[]>();
			foreach (List<string> row in rows.GetRange(1, rows.Count - 1))
			{
				if (row.Count > 1) terms[row[0]] = row.GetRange(1, row.Count - 1).ToArray();
			}
		}

		static List<List<string>> Parse(string csv)
		{
			List<List<string>> rows = new List<List<string>> { new List<string>() };
			StringBuilder cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < csv.Length; i++)
			{
				char c = csv[i];
				if (quoted && c == '"' && i + 1 < csv.Length && csv[i + 1] == '"') { cell.Append('"'); i++; }
				else if (c == '"') quoted = !quoted;
				else if (!quoted && c == ',') { rows[rows.Count - 1].Add(cell.ToString()); cell.Clear(); }
				else if (!quoted && c == '\n') { rows[rows.Count - 1].Add(cell.ToString().TrimEnd('\r')); cell.Clear(); rows.Add(new List<string>()); }
				else cell.Append(c);
			}
			if (cell.Length > 0) rows[rows.Count - 1].Add(cell.ToString());
			return rows;
		}
	}
}
