/*
 * Keeps a per-hole score matrix for a nine- or eighteen-hole round, plus front, back and overall
 * aggregates. The constructor fixes the hole count, and initGameScore must run next to build
 * scoreMatrix from tee data, because every accessor and updateHoleScore index into it. Holes carry
 * score -1 until played. updateHoleScore writes one hole and re-sums aller, retour and total,
 * skipping -1 scores but summing hcp over every hole. The indexed getters and setters read or
 * write a single HoleScore field and leave the aggregates alone.
 */
namespace sollaza.Models
{
	public class GameScore
	{
		public int nbHoles
		{
			get;
		}

		/// <summary>
		/// Set once by the constructor; it chooses a 9- or 18-entry scoreMatrix and decides whether
		/// back-nine loops and retour totals apply.
		/// </summary>
		bool nineHole
		{
			get;
		}

		/// <summary>
		/// Overall sums: aller plus retour, or aller alone for nine holes. updateHoleScore sets
		/// only their score and hcp.
		/// </summary>
		public HoleScore total
		{
			get;
		} = new HoleScore();

        /// <summary>
        /// Front-nine sums over indexes 0–8, that is holes 1–9.
        /// </summary>
        public HoleScore aller
        {
			get;
		} = new HoleScore();

		/// <summary>
		/// Back-nine sums over indexes 9–17; they stay at zero for a nine-hole game.
		/// </summary>
		public HoleScore retour
		{
			get;
		} = new HoleScore();


		/// <summary>
		/// Null until initGameScore runs. Its length is 9 or 18 according to nineHole, and it is
		/// 0-based, so hole n lives at index n - 1.
		/// </summary>
		public HoleScore[] scoreMatrix
		{
			get;
			set;
		}

        /// <summary>
        /// Copies hcp, dst and par from the tee set and marks every hole unplayed with score -1. tee
        /// and its t1..t9 (and t10..t18 for 18 holes) must be non-null.
        /// </summary>
        public void initGameScore(Tees tee)
        {
			// The array length follows nineHole, and the back-nine block below is skipped for nine
			// holes, so no index past 8 is written.
			if (this.nineHole)
			{
				this.scoreMatrix = new HoleScore[9];
			}
			else
			{
				this.scoreMatrix = new HoleScore[18];
			}
			// Each entry takes hcp, dst and par from its tee hole; net, brut, putts and received
			// start at 0. isGameFinished and the aller and retour score sums test for the -1.
			this.scoreMatrix[0] = new HoleScore
			{
				id = 0,
				hcp = tee.t1.hcp,
				dst = tee.t1.dst,
				net = 0,
				brut = 0,
				putts = 0,
				par = tee.t1.par,
				received = 0,
				score = -1
			};
			this.scoreMatrix[1] = new HoleScore
			{
				id = 1,
				hcp = tee.t2.hcp,
				dst = tee.t2.dst,
				net = 0,
				brut = 0,
				putts = 0,
				par = tee.t2.par,
				received = 0,
				score = -1
			};
			this.scoreMatrix[2] = new HoleScore
			{
				id = 2,
				hcp = tee.t3.hcp,
				dst = tee.t3.dst,
				net = 0,
				brut = 0,
				putts = 0,
				par = tee.t3.par,
				received = 0,
				score = -1
			};
			this.scoreMatrix[3] = new HoleScore
			{
				id = 3,
				hcp = tee.t4.hcp,
				dst = tee.t4.dst,
				net = 0,
				brut = 0,
				putts = 0,
				par = tee.t4.par,
				received = 0,
				score = -1
			};
			this.scoreMatrix[4] = new HoleScore
			{
				id = 4,
				hcp = tee.t5.hcp,
				dst = tee.t5.dst,
				net = 0,
				brut = 0,
				putts = 0,
				par = tee.t5.par,
				received = 0,
				score = -1
			};
			this.scoreMatrix[5] = new HoleScore
			{
				id = 5,
				hcp = tee.t6.hcp,
				dst = tee.t6.dst,
				net = 0,
				brut = 0,
				putts = 0,
				par = tee.t6.par,
				received = 0,
				score = -1
			};
			this.scoreMatrix[6] = new HoleScore
			{
				id = 6,
				hcp = tee.t7.hcp,
				dst = tee.t7.dst,
				net = 0,
				brut = 0,
				putts = 0,
				par = tee.t7.par,
				received = 0,
				score = -1
			};
			this.scoreMatrix[7] = new HoleScore
			{
				id = 7,
				hcp = tee.t8.hcp,
				dst = tee.t8.dst,
				net = 0,
				brut = 0,
				putts = 0,
				par = tee.t8.par,
				received = 0,
				score = -1
			};
			this.scoreMatrix[8] = new HoleScore
			{
				id = 8,
				hcp = tee.t9.hcp,
				dst = tee.t9.dst,
				net = 0,
				brut = 0,
				putts = 0,
				par = tee.t9.par,
				received = 0,
				score = -1
			};
			if (!this.nineHole)
			{
				this.scoreMatrix[9] = new HoleScore
				{
					id = 9,
					hcp = tee.t10.hcp,
					dst = tee.t10.dst,
					net = 0,
					brut = 0,
					putts = 0,
					par = tee.t10.par,
					received = 0,
					score = -1
				};
				this.scoreMatrix[10] = new HoleScore
				{
					id = 10,
					hcp = tee.t11.hcp,
					dst = tee.t11.dst,
					net = 0,
					brut = 0,
					putts = 0,
					par = tee.t11.par,
					received = 0,
					score = -1
				};
				this.scoreMatrix[11] = new HoleScore
				{
					id = 11,
					hcp = tee.t12.hcp,
					dst = tee.t12.dst,
					net = 0,
					brut = 0,
					putts = 0,
					par = tee.t12.par,
					received = 0,
					score = -1
				};
				this.scoreMatrix[12] = new HoleScore
				{
					id = 12,
					hcp = tee.t13.hcp,
					dst = tee.t13.dst,
					net = 0,
					brut = 0,
					putts = 0,
					par = tee.t13.par,
					received = 0,
					score = -1
				};
				this.scoreMatrix[13] = new HoleScore
				{
					id = 13,
					hcp = tee.t14.hcp,
					dst = tee.t14.dst,
					net = 0,
					brut = 0,
					putts = 0,
					par = tee.t14.par,
					received = 0,
					score = -1
				};
				this.scoreMatrix[14] = new HoleScore
				{
					id = 14,
					hcp = tee.t15.hcp,
					dst = tee.t15.dst,
					net = 0,
					brut = 0,
					putts = 0,
					par = tee.t15.par,
					received = 0,
					score = -1
				};
				this.scoreMatrix[15] = new HoleScore
				{
					id = 15,
					hcp = tee.t16.hcp,
					dst = tee.t16.dst,
					net = 0,
					brut = 0,
					putts = 0,
					par = tee.t16.par,
					received = 0,
					score = -1
				};
				this.scoreMatrix[16] = new HoleScore
				{
					id = 16,
					hcp = tee.t17.hcp,
					dst = tee.t17.dst,
					net = 0,
					brut = 0,
					putts = 0,
					par = tee.t17.par,
					received = 0,
					score = -1
				};
				this.scoreMatrix[17] = new HoleScore
				{
					id = 17,
					hcp = tee.t18.hcp,
					dst = tee.t18.dst,
					net = 0,
					brut = 0,
					putts = 0,
					par = tee.t18.par,
					received = 0,
					score = -1
				};
			}
		}

        /// <summary>
        /// True only when no hole still holds -1. The back-nine loop runs only for 18 holes, so a
        /// nine-hole matrix is never read past index 8.
        /// </summary>
        public bool isGameFinished()
        {
			for (int i = 0; i < 9; i++)
			{
				if (this.scoreMatrix[i].score == -1)
				{
					return false;
				}
			}
			if (this.nineHole)
			{
				return true;
			}
			for (int j = 9; j < 18; j++)
			{
				if (this.scoreMatrix[j].score == -1)
				{
					return false;
				}
			}
			return true;
		}

		public int par(int index)
		{
			return this.scoreMatrix[index].par;
		}

		public int hcp(int index)
		{
			return this.scoreMatrix[index].hcp;
		}

		public int dst(int index)
		{
			return this.scoreMatrix[index].dst;
		}

		/// <summary>
		/// An index of -1 returns 0 without touching the array. Any other index returns the raw
		/// score, which is -1 for an unplayed hole.
		/// </summary>
		public int score(int index)
		{
			if (index != -1)
			{
				return this.scoreMatrix[index].score;
			}
			return 0;
		}

		public int putts(int index)
		{
			return this.scoreMatrix[index].putts;
		}

		public int received(int index)
		{
			return this.scoreMatrix[index].received;
		}

		public int net(int index)
		{
			return this.scoreMatrix[index].net;
		}

        public int brut(int index)
        {
            return this.scoreMatrix[index].brut;
        }

        /// <summary>
        /// These setters change one field of one hole and do not refresh aller, retour or total;
        /// updateHoleScore is what re-sums them.
        /// </summary>
        public void setScore(int index, int _score) {
            this.scoreMatrix[index].score = _score;
        }
		public void setNet(int index, int _net) {
			this.scoreMatrix[index].net = _net;
		}

		public void setBrut(int index, int _brut) {
			this.scoreMatrix[index].brut = _brut;
		}

		public void setPutts(int index, int _putts) {
			this.scoreMatrix[index].putts = _putts;
		}

		public void setReceived(int index, int _received)
		{
			this.scoreMatrix[index].received = _received;
		}

		/// <summary>
		/// scoreMatrix stays null here; initGameScore must be called before any indexed access.
		/// </summary>
		public GameScore(bool nineHole)
		{
            this.nineHole = nineHole;
		}

		/// <summary>
		/// Sums the scores at indexes 0–8, counting -1 (unplayed) as 0; e.g. scores 4, 5 and seven
		/// -1s give 9.
		/// </summary>
		int getAllerScore()
		{
			int num = 0;
			for (int i = 0; i < 9; i++)
			{
				num += ((this.scoreMatrix[i].score == -1) ? 0 : this.scoreMatrix[i].score);
			}
			return num;
		}

		/// <summary>
		/// Works like getAllerScore over indexes 9–17, so it needs an 18-entry matrix.
		/// </summary>
		int getRetourScore()
		{
			int num = 0;
			for (int i = 9; i < 18; i++)
			{
				num += ((this.scoreMatrix[i].score == -1) ? 0 : this.scoreMatrix[i].score);
			}
			return num;
		}

		/// <summary>
		/// Sums hcp over indexes 0–8 whether or not each hole has been played.
		/// </summary>
		int getAllerHcp()
		{
			int num = 0;
			for (int i = 0; i < 9; i++)
			{
				num += this.scoreMatrix[i].hcp;
			}
			return num;
		}

		int getRetourHcp()
		{
			int num = 0;
			for (int i = 9; i < 18; i++)
			{
				num += this.scoreMatrix[i].hcp;
			}
			return num;
		}


		/// <summary>
		/// hole is 1-based (1–9 or 1–18); hole 0 or a hole past the matrix throws
		/// IndexOutOfRangeException. The hcp passed in replaces the tee value before the sums are
		/// taken.
		/// </summary>
		public void updateHoleScore(int hole, int score, int hcp)
		{
			this.scoreMatrix[hole - 1].score = score;
			this.scoreMatrix[hole - 1].hcp = hcp;
			// Aggregates are recomputed after every hole, front nine or back nine.
			this.aller.score = this.getAllerScore();
			this.total.score = this.aller.score;
			this.aller.hcp = this.getAllerHcp();
			this.total.hcp = this.aller.hcp;
			// For nine holes retour is never updated and total equals aller.
			if (!nineHole)
			{
				this.retour.score = this.getRetourScore();
				this.total.score = this.total.score + this.retour.score;
				this.retour.hcp = this.getRetourHcp();
				this.total.hcp = this.total.hcp + this.retour.hcp;
			}
		}

        /// <summary>
        /// Per-hole record stored in scoreMatrix; initGameScore sets id to the entry's 0-based
        /// index.
        /// </summary>
        public class HoleScore
		{
			public int id
			{
				get;
				set;
			}

			public int par
			{
				get;
				set;
			}

			public int hcp
			{
				get;
				set;
			}

			public int dst
			{
				get;
				set;
			}

			/// <summary>
			/// -1 marks an unplayed hole. initGameScore sets it, and the aller and retour sums and
			/// isGameFinished read it.
			/// </summary>
			public int score
			{
				get;
				set;
			}

			public int putts
			{
				get;
				set;
			}

			public int received
			{
				get;
				set;
			}

			public int net
			{
				get;
				set;
			}

			public int brut
			{
				get;
				set;
			}
		}

	}
}
