/*
 * Score card for a nine- or eighteen-hole course that holds CourseHole entries and sums score,
 * putts and Stableford points over the front nine, the back nine or all holes. The constructor
 * only sizes the holes array. Callers must fill every slot before summing, because each sum reads
 * every entry it covers. Retour sums read indexes 9–17, so they need an eighteen-hole card.
 */
namespace sollaza.Models
{
	public enum CourseType
	{
		NineHoleCourse,
		EighteenHoleCourse
	}
    public enum ParcoursType
    {
        Aller,
        Retour,
        Total
    }

    public class ScoreCard
	{
	
		CourseType courseType;
        int nbHoles;
		const double baseHcp = 36.0;
		int oldIndex;
		float sss;
		public CourseHole[] holes;
        
		 /// <summary>
		 /// The index is stored as oldIndex. No CourseHole objects are created, so every slot
		 /// starts null.
		 /// </summary>
		 public ScoreCard( CourseType ct, int index)
		{
            this.courseType = ct;
            if (ct == CourseType.NineHoleCourse)
                this.nbHoles = 9;
            else this.nbHoles = 18;

			this.holes = new CourseHole[this.nbHoles];
			this.oldIndex = index;

		}

		/// <summary>
		/// Maps oldIndex to a category 1–6 by thresholds. oldIndex is an int, so 26 gives 4 and 27
		/// gives 5; a negative index gives -1.
		/// </summary>
		int getCategory()
		{

			if (this.oldIndex >= 36.0) return 6;
			if (this.oldIndex >= 26.5) return 5;
			if (this.oldIndex >= 18.5) return 4;
			if (this.oldIndex >= 11.5) return 3;
			if (this.oldIndex >= 4.5) return 2;
			if (this.oldIndex >= 0) return 1;

			return -1;
		}
		/// <summary>
		/// Adds raw scores with no check for unplayed holes. Total walks every slot, so it works
		/// for nine or eighteen holes.
		/// </summary>
		public int calcScore(ParcoursType type)
		{
			int total = 0;
				if (type == ParcoursType.Aller)
				{
					for (int i = 0; i < 9; ++i) {
						total = total + this.holes[i].score;
					}
				}
				else if (type == ParcoursType.Retour)
				{
					for (int i = 9; i < 18; ++i) {
						total = total + this.holes[i].score;
					}
				} 
				else if (type == ParcoursType.Total) {

				foreach (CourseHole ch in this.holes)
					total = total + ch.score;                   
				}
			return total;
		}

		public int calcPutts(ParcoursType type)
		{
			int total = 0;
				if (type == ParcoursType.Aller)
				{
					for (int i = 0; i < 9; ++i)
						total = total + this.holes[i].putt;
				}
				else if (type == ParcoursType.Retour)
				{
					for (int i = 9; i < 18; ++i)
						total = total + this.holes[i].putt;
				}
				else if (type == ParcoursType.Total) {
				foreach (CourseHole ch in this.holes)
					total = total + ch.putt;
				} 
			return total;
		}

        /// <summary>
        /// Sums CourseHole.getNetStableFord per hole. For Total, a hole with score 0 or less adds 2
        /// instead of 2 + hcp, so Total can differ from Aller plus Retour; e.g. an unplayed hole
        /// with hcp 1 adds 3 under Aller but 2 under Total.
        /// </summary>
        public int getNetStableFord(ParcoursType type)
        {
            int totalBrutFord = 0;
                if (type == ParcoursType.Aller)
                {
                    for (int i = 0; i < 9; ++i)
                        totalBrutFord += this.holes[i].getNetStableFord();
                }
                else if (type == ParcoursType.Retour)
                {
                    for (int i = 9; i < 18; ++i)
                        totalBrutFord += this.holes[i].getNetStableFord();
                }
                else if (type == ParcoursType.Total)
                {
                    foreach (CourseHole ch in this.holes) {
                    if (ch.score > 0)
                        totalBrutFord += ch.getNetStableFord();
                    else totalBrutFord += 2;       
                }
            }

            return totalBrutFord;
        }

	}

}
