/*
 * Process-wide favourites cache held in the static mList, queried by club and course ids and
 * expanded into club models through GolfEntity. Every method treats a null mList as empty: counts
 * return 0, lookups return false or 0, and adds and deletes do nothing. So mList must be assigned
 * before anything can be added.
 */
using System;
using System.Collections.Generic;
using sollaza.Persistence;
using System.Threading.Tasks;


namespace sollaza.Models
{
	public static class MyFavoriteCoursesList
	{
		public static List<FavoriteCourse> mList;
		public static int getCount()
		{
			if (mList == null)
				return 0;
			return mList.Count;
		}

		public static void addNewFavorite(long _favoritecourse_id, string _club_id, string _course_id)
		{
			if (mList != null)
				mList.Add(new FavoriteCourse() { favoritecourse_id = _favoritecourse_id, club_id = _club_id, course_id = _course_id});
		}

		/// <summary>
		/// Returns the favoritecourse_id of the first entry whose club and course ids both compare
		/// equal, or 0 when nothing matches or the list is null.
		/// </summary>
		public static long getFavCourseId(string _club_id, string _course_id)
		{
			if (mList == null)
				return 0;
			foreach (FavoriteCourse favCourse in mList)
			{
				if (String.Compare(favCourse.club_id, _club_id) == 0 && String.Compare(favCourse.course_id, _course_id) == 0)
					return favCourse.favoritecourse_id;
			}
			return 0;
		}

		/// <summary>
		/// Walks backwards so RemoveAt does not skip the entry after a removal; it removes every
		/// matching duplicate, not only the first.
		/// </summary>
		public static void deleteFavorite(string _club_id, string _course_id)
		{
			if (mList != null)
			{
				for (int i = mList.Count - 1; i >= 0; i--)
				{
					FavoriteCourse favCourse = mList[i];
					if (String.Compare(favCourse.club_id, _club_id) == 0 && String.Compare(favCourse.course_id, _course_id) == 0)
						mList.RemoveAt(i);
				}
			}
		}


		/// <summary>
		/// Removes the first entry with that id; when none matches, Find returns null, Remove(null)
		/// returns false and the list is unchanged.
		/// </summary>
		public static void deleteFavorite(long favCourse_id)
		{
			if (mList != null)
			{
				FavoriteCourse favCourse = mList.Find(x => x.favoritecourse_id.Equals(favCourse_id));
				mList.Remove(favCourse);
			}
		}


		/// <summary>
		/// True when any entry matches both ids.
		/// </summary>
		public static bool isCourseFavorite(string _club_id, string _course_id)
		{
			if (mList == null)
				return false;

			if (mList.Find(x => x.club_id.Equals(_club_id) && x.course_id.Equals(_course_id)) != null)
				return true;

			return false;
		}

		/// <summary>
		/// Matches on course_id alone, so the same course id listed under a different club also
		/// counts.
		/// </summary>
		public static bool isCoureFavorite(string _course_id)
		{
			if (mList == null)
				return false;
			
			foreach (FavoriteCourse favCourse in mList)
			{
				if (String.Compare(favCourse.course_id, _course_id) == 0)
					return true;
			}
			return false;
		}


		/// <summary>
		/// A null club id returns false before any scan; otherwise any entry with an equal club_id
		/// counts.
		/// </summary>
		public static bool isClubFavorite(string _club_id)
		{
			if (_club_id == null || mList == null)
				return false;

			foreach (FavoriteCourse favCourse in mList)
			{
				if (String.Compare(favCourse.club_id, _club_id) == 0)
					return true;
			}
			return false;
		}

		// return a list with the favorites corse
		public async static Task<List<GolfInMemory>> getFavoriteShortGolfs()
		{
			// Loads each favourite's club by club_id one after another. A club favourited for two
			// courses appears twice, and a lookup that yields null adds a null entry.
			List<GolfInMemory> golfs = new List<GolfInMemory>();

			if (mList == null)
				return golfs;
			
			GolfEntity dbConn = new GolfEntity();
			foreach (FavoriteCourse favCourse in mList)
			{
				GolfInMemory g = GolfInMemory.fromGolfTable(await dbConn.getGolfById(favCourse.club_id));			
				golfs.Add(g);
			}
			return golfs;
		}
       

	}
}
