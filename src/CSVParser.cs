/*
 * Reads delimited text, tab-separated by default, into a CSVData. The first line gives the column
 * names and a name-to-index lookup, and each later row becomes a string array. Load reads the
 * whole file and hands it to Parse, which walks the text one character at a time. A '#' opening a
 * row comments that row out up to the newline, double quotes switch off separator and newline
 * handling, and every cell is trimmed. A row is kept only if it has at least one non-empty cell
 * and reaches the header's column count.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class CSVData
{
	public string[]						Columns;
	public List<string[]>				Rows;
	public Dictionary<string, int>		ColumnLookup;
	
	public CSVData()
	{
		this.Rows = new List<string[]>();
		this.ColumnLookup = new Dictionary<string, int>();
	}

	/// <summary>
	/// An unknown key is logged, and the dictionary indexer that follows then throws
	/// KeyNotFoundException.
	/// </summary>
	public	int	GetColumnIndex(string key)
	{
		if (!this.ColumnLookup.ContainsKey(key))
		{
			UnityEngine.Debug.LogError("Column key not found: " + key);
		}

		return	this.ColumnLookup[key];
	}
}

public class CSVParser
{
	public	static	CSVData	Load(string path, char sepChar = '\t')
	{
		using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
		{
			// The StreamReader detects the encoding from a byte order mark when one is present.
			using (StreamReader reader = new StreamReader(fileStream, true))
			{
				using (StringReader sr = new StringReader(reader.ReadToEnd()))
				{
					return	Parse(sr, sepChar);
				}
			}
		}
	}
	
	public	static	CSVData	Parse(StringReader sr, char sepChar = '\t')
	{
		CSVData	data = new CSVData();

		string	line = sr.ReadLine();

		// Parse needs at least a header line, since an empty reader gives null here. Header names
		// are not trimmed.
		data.Columns = line.Split(sepChar);

		int		colCount = data.Columns.Length;

		for (int i = 0;i < colCount;++i)
		{
			if (data.ColumnLookup.ContainsKey(data.Columns[i]))
			{
				// After this log, the Add below throws ArgumentException for the repeated name.
				UnityEngine.Debug.LogError("Duplicate column: " + i + " " + data.Columns[i]);	
			}

			data.ColumnLookup.Add(data.Columns[i], i);
		}

		// The closing newline ends the last row like any other, also when its last cell is quoted.
		string	lines = sr.ReadToEnd() + "\n";

		int								charIndex = -1;
		
		System.Text.StringBuilder		cellBuilder = new System.Text.StringBuilder();
		
		bool	insideQuotes = false;
		bool	insideComment = false;
		
		int		columnIndex = 0;

		int		cellsRead = 0;
		
		string[]	values = new string[colCount];
		
		while (true)
		{
			++charIndex;

			// The final character, the added newline, goes into the cell before the checks and is
			// later removed by Trim. One step past the end leaves the loop.
			if (charIndex == lines.Length - 1)
			{
				cellBuilder.Append(lines[charIndex]);
			}
			else if (charIndex == lines.Length)
			{
				break;
			}

			char	c = lines[charIndex];
			
			if (insideComment)
			{
				if (c == '\n')
				{
					columnIndex = 0;

					insideComment = false;
				}
			}
			else if (columnIndex == 0 && cellBuilder.Length == 0 && c == '#')
			{
				insideComment = true;
			}
			else if (c == '"' || c == '"')
			{
				insideQuotes = !insideQuotes;
			}
			else if ((c == sepChar || c == '\n' || charIndex == lines.Length - 1) && !insideQuotes)
			{
				// Trim also removes the '\r' of CRLF line endings.
				// Cells past the header's columns are dropped.
				if (columnIndex < values.Length)
				{
					values[columnIndex] = cellBuilder.ToString().Trim();

					if (values[columnIndex].Length > 0)
						++cellsRead;
				}

				cellBuilder.Length = 0;
				++columnIndex;
				
				if (c == '\n' || charIndex == lines.Length - 1)
				{
					// For example, with a 3-column header the row "a\tb" ends with columnIndex 2
					// and is dropped, while "a\tb\tc\td" reaches 4, keeps a, b and c, and loses d.
					// If a quote is still open at the end of the text, this branch is never
					// reached for the last row.
					if (!insideComment && cellsRead > 0 && columnIndex >= values.Length)
					{
						data.Rows.Add(values);
					}
					
					columnIndex = 0;
					cellsRead = 0;
					insideComment = false;
					
					// A new array is needed for each row because Rows keeps a reference to the
					// array it was given.
					values = new string[colCount];
				}
			}
			else
			{
				cellBuilder.Append(c);	
			}
		}
		
		return	data;
	}
}
