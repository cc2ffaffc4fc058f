/*
 * List model for a golf club, copied field by field from a GolfTable row. It sorts by the integer
 * dist and can filter rows down to favourite clubs.
 */
using System;
using System.Collections.Generic;
using sollaza.Persistence;


namespace sollaza.Models
{
	public class GolfInMemory: IComparable
	{
		// Golfs List DataModel
		public string club_id { get; set; }
		public string club_name { get; set; }
		public string club_category { get; set; }
		public string address1 { get; set; }
		public string dept_name { get; set; }
		public string distFromMe { get; set; }
		public int dist { get; set; }
		public string gps { get; set; }
		public string postal_code { get; set; }
		public string city { get; set; }
		public string photos { get; set; }
		public bool isAdItem { get; set; }


		/// <summary>
		/// A null row returns null. isAdItem is set to false for every converted row.
		/// </summary>
		public static GolfInMemory fromGolfTable(GolfTable g)
		{
			if (g == null)
				return null;
			
			return new GolfInMemory()
			{
				club_id = g.club_id,
				club_name = g.club_name,
				club_category = g.club_category,
				address1 = g.address1,
				dept_name = g.dept_name,
				distFromMe = g.distFromMe,
                dist = g.dist,
				gps = g.gps,
                postal_code = g.postal_code,
				city = g.city,
				photos = g.photos,
				isAdItem = false
			};
		}


		/// <summary>
		/// A null list yields null, not an empty list. Null elements become null entries, because
		/// fromGolfTable passes them through.
		/// </summary>
		public static List<GolfInMemory> fromGolfTableList(List<GolfTable> l)
		{
			if (l == null)
				return null;
			List<GolfInMemory> resList = new List<GolfInMemory>();

			foreach (GolfTable g in l)
				resList.Add(fromGolfTable(g));

			return resList;
		}

		/// <summary>
		/// Orders by the int dist ascending, not by the distFromMe string; casting an object that
		/// is not a GolfInMemory throws InvalidCastException.
		/// </summary>
		public int CompareTo(Object obj)
		{
			if (obj == null) return 1;

			// Cast the object back to GolfInMemory
			GolfInMemory gInMem = (GolfInMemory)obj;

			//the list is sorted by distanceFromMe
			if (this.dist < gInMem.dist)
				return -1;
			else if (this.dist > gInMem.dist)
				return 1;
			else
				return 0;
		}

		/// <summary>
		/// Keeps rows whose club_id is in MyFavoriteCoursesList. A null input gives an empty list,
		/// and a null favourites list matches nothing because isClubFavorite returns false then.
		/// </summary>
		public static List<GolfTable> searchByFavoriteId(List<GolfTable> l)
		{
			List<GolfTable> res = new List<GolfTable>();

			if (l == null)
				return res;
			
			foreach (GolfTable g in l)
				if (MyFavoriteCoursesList.isClubFavorite(g.club_id))
               res.Add(g);
            
			return res;

		}
	}
}
