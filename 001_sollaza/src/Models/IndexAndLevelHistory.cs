/*
 * Holds handicap index and level histories as lists of entries. Each entry keeps its value and
 * date as strings, plus a DateTime dt.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace sollaza.Models
{
	public class EhcpEntry
	{
		public string date { get; set; }
		public string ehcp { get; set;}
		public DateTime dt { get; set; }
	}

	public class LevelEntry
	{
		public string date { get; set; }
		public string level { get; set; }
		public DateTime dt { get; set; }
	}

	public class IndexAndLevelHistory
	{
		public List<EhcpEntry> ehcpList { get; set; }
		public List<LevelEntry> levelList { get; set; }

	}
}
