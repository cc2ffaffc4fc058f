/*
 * Plain data for one help menu entry: display strings plus an integer id.
 */
using System;

namespace sollaza.Models
{
	public class HelpMenuItem
	{
	
		public string Title { get; set; }
		public string Icon { get; set; }
		public string Detail { get; set; }
		public string Type { get; set; }
		public int id { get; set; }

		public HelpMenuItem()
		{
		
		}
	}
}
