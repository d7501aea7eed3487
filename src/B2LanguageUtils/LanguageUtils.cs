/*
 * Text helpers for localization data. Small substitution tables clean text for display or for CSV.
 * A pair of converters moves data between a two-dimensional string array and quoted CSV text:
 * CSV_FromArray quotes every cell after passing it through Format_Output, and CSV_ToArray splits
 * text back into rows and cells, padding short rows with null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace B2LanguageUtils
{
	public class LanguageUtils
	{
		// === OUTPUT
		
		private static readonly string[,] OUTPUT_SUBSTITUTIONS = 
		{
			{"<br>", "\n"},
			{"\\n", "\n"},
			{"`", "'"}
		};
		
		/// <summary>
		/// Applies each OUTPUT_SUBSTITUTIONS row in order, e.g. "a&lt;br&gt;b`c" becomes "a",
		/// newline, "b'c". The second row turns a literal backslash followed by n into a real
		/// newline.
		/// </summary>
		public static string Format_Output(string pValue)
		{
			string r = pValue;
			int l = OUTPUT_SUBSTITUTIONS.GetLength(0);
			for (int i = 0; i < l; i++)
			{
				r = r.Replace(OUTPUT_SUBSTITUTIONS[i, 0], OUTPUT_SUBSTITUTIONS[i, 1]);
			}
			return r;
		}

		
		// === CSV
		
		private static readonly string[,] CSV_SUBSTITUTIONS = 
		{
			{"`", "'"}
		};
		
		/// <summary>
		/// Uses the same replace loop as Format_Output but only swaps backticks for apostrophes,
		/// leaving line breaks alone.
		/// </summary>
		public static string Format_CSV(string pValue)
		{
			string r = pValue;
			int l = CSV_SUBSTITUTIONS.GetLength(0);
			for (int i = 0; i < l; i++)
			{
				r = r.Replace(CSV_SUBSTITUTIONS[i, 0], CSV_SUBSTITUTIONS[i, 1]);
			}
			
			return r;
		}

		/// <summary>
		/// Writes each row as one line of double-quoted, comma-separated cells, with a newline
		/// after every row; null cells become empty quoted cells. E.g. {{"a", null}} gives "a",""
		/// followed by a newline.
		/// </summary>
		public static string CSV_FromArray(string[,] aInput)
		{
			string r = string.Empty;
			string s = string.Empty;
			for (int x = 0; x < aInput.GetLength(0); x++)
			{
				s = string.Empty;
				for (int y = 0; y < aInput.GetLength(1); y++)
				{
					s = s + "\"" + Format_Output(aInput[x, y] == null ? string.Empty : aInput[x, y])  + "\",";
				}
				
				// <= Shaves off the trailing ',' character
				s = s.Length > 0 ? s.Substring(0, s.Length - 1) : s;

				r = r + s + "\n";
			}
			
			return r;
		}
		
		
		/// <summary>
		/// Parses quoted CSV; inside a quoted cell a doubled quote "" yields a literal quote and a
		/// newline stays in the cell.
		/// </summary>
		public static string[,] CSV_ToArray(string xInput)
		{
			string[,] r;
			
			List<List<string>> l = new List<List<string>>();
			int i, j;
			int id = 0;
			// icb holds the index of the opening quote while inside a quoted cell and -1 outside;
			// commas and newlines split cells only when it is -1.
			int icb = -1;
			string s = string.Empty;
			
			l.Add(new List<string>());
			for (i = 0; i < xInput.Length; i++)
			{
				bool b = true;
				string c = xInput.Substring(i, 1);
				if (c == "\"")
				{
					// Outside the doubled-quote case, a quote only toggles the quoted state and is
					// never copied into the cell.
					if (icb != -1 && i < xInput.Length - 1 && xInput.Substring(i + 1, 1) == "\"")
					{
						s += "\"";
						i++;
					}
					else if (icb != -1)
					{
						icb = -1;
					}
					else
					{
						icb = i;
					}
					b = false;
				}

				if (b)
				{				
					if (c == "," && icb == -1)
					{
						l[id].Add(s);
						s = string.Empty;
					}
					else if (c == "\n" && icb == -1)
					{
						// An empty cell at the end of a row is dropped here, so the row a, keeps
						// one cell while a,,b keeps its empty middle cell. A carriage return
						// before the newline stays in the last cell's text.
						if (s.Length > 0)
						{
							l[id].Add(s);
						}
						s = string.Empty;
						l.Add(new List<string>());
						id = l.Count - 1;
					}
					else
					{
						s += c;
					}
				}
			}
			// Flushes the final cell when the input doesn't end with a newline; a trailing newline
			// instead leaves one extra empty row.
			if (s.Length > 0)
			{
				l[id].Add(s);
				s = string.Empty;
			}
			
			// The array is as wide as the longest row, and shorter rows leave their remaining
			// slots null. E.g. rows of 2 and 3 cells give a 2x3 array with r[0,2] null.
			int md = 0;
			for (i = 0; i < l.Count; i++)
			{
				md = l[i].Count > md ? l[i].Count : md;
			}
			r = new string[l.Count, md];
			
			for (i = 0; i < l.Count; i++)
			{
				for (j = 0; j < l[i].Count; j++)
				{
					r[i, j] = l[i][j];
				}
			}
			
			return r;
		}
	}
}
