/*
 * Holds one hole's score, putts, par and handicap stroke count. It computes the hole's Stableford
 * points and orders holes by hcp so collections of them can be sorted.
 */
using System;

namespace sollaza.Models
{
	public class CourseHole : IComparable
	{
		
		public int score { get; set; }
        public int putt { get; set; }
		public int cpRcv { get; set; }
		public int net { get; set; }
		public int par { get; set; }
		public int hcp { get; set; }

        public CourseHole()
		{
			
		}

        /// <summary>
        /// Points are 2 + hcp + par - score, floored at 0; e.g. par 4, hcp 1, score 5 gives 2. A
        /// score of 0 or less skips the par term, giving 2 + hcp.
        /// </summary>
        public int getNetStableFord() {
            int total = 2 + this.hcp;
            if (this.score > 0)
            {
                total += this.par - this.score;
            }
            if (total <= 0) return 0;
            return total;
        }

        /// <summary>
        /// Orders by hcp ascending; an argument that is not a CourseHole throws
        /// InvalidCastException on the cast.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj == null) return 1;

            // Cast the object back to CourseHole
            CourseHole ch = (CourseHole)obj;
            //the list is sorted by hcp
            if (this.hcp < ch.hcp)
                return -1;
            else if (this.hcp > ch.hcp)
                return 1;
            else
                return 0;
        }
	}

}
