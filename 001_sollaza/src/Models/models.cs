/*
 * Data shapes for licences, profile statistics, rankings, results, tee times, friendly games and
 * course layouts. Only LicenceTable is mapped to a SQLite table; its static fromJsonObj builds a
 * row from a Licence object, flattening the nested actions object into four URL columns. The other
 * classes are plain property bags with no attributes, so a Newtonsoft name-based mapping uses the
 * property names themselves as keys, and renaming a property changes the key it binds to. Per-hole
 * data is held as eighteen fixed properties t1 to t18 rather than a collection, so code that walks
 * holes must address each property by name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;
namespace sollaza.Models
{
	/// <summary>
	/// Row type for the SQLite table named "Licences", not the class name, so raw SQL against it
	/// must use that table name.
	/// </summary>
	[Table("Licences")]
	public class LicenceTable
	{
		/// <summary>
		/// sqlite-net enforces uniqueness on license_id, so inserting a second row with the same id
		/// fails unless an insert-or-replace call is used.
		/// </summary>
		[PrimaryKey]
		public string license_id { get; set; }
		/// <summary>
		/// Stored as an int, separate from license_create_year; nothing here ties the two together.
		/// </summary>
		public int license_year { get; set; }
		public string license_number { get; set; }
		/// <summary>
		/// The numeric status and license_status_text are stored side by side, and nothing in this
		/// class derives one from the other; the same holds for cmed_status/cmed_text and
		/// greencard_status/greencard_text.
		/// </summary>
		public int license_status { get; set; }
		public string license_status_text { get; set; }
		public int sollaza_access { get; set; }
		public string club_name { get; set; }
		public string club_shortname { get; set; }
		/// <summary>
		/// Dates are kept as strings with no parsing here, so SQL ordering or comparison on these
		/// columns is plain text order.
		/// </summary>
		public string validity_end_date { get; set; }
		public string service_end_date { get; set; }
		public string validity_limit_date_3m { get; set; }
		public int license_create_year { get; set; }
		public string order_date { get; set; }
		public string sport_status { get; set; }
		public int cmed_status { get; set; }
		public string cmed_text { get; set; }
		public int greencard_status { get; set; }
		public string greencard_text { get; set; }
		public string ehcp { get; set; }
		public string ehcp_date { get; set; }
		/// <summary>
		/// Columns b1 to b10, f1 and f2 are copied unchanged as strings by fromJsonObj.
		/// </summary>
		public string b1 { get; set; }
		public string b2 { get; set; }
		public string b3 { get; set; }
		public string b4 { get; set; }
		public string b5 { get; set; }
		public string b6 { get; set; }
		public string b7 { get; set; }
		public string b8 { get; set; }
		public string b9 { get; set; }
		public string b10 { get; set; }
		public string f1 { get; set; }
		public string f2 { get; set; }
		/// <summary>
		/// These four URL columns have no top-level counterpart on Licence; they are read from its
		/// nested actions object.
		/// </summary>
		public string renew_url { get; set; }
		public string modify_url { get; set; }
		public string duplicata_url { get; set; }
		public string attestation_url { get; set; }

		/// <summary>
		/// Copies each field by plain assignment into a new row and writes nothing to the database.
		/// Both l and l.actions must be non-null, or a NullReferenceException is thrown.
		/// </summary>
		public static LicenceTable fromJsonObj(Licence l)
		{
			return new LicenceTable
			{
				license_id = l.license_id,
				license_year = l.license_year,
				license_number = l.license_number,
				license_status = l.license_status,
				license_status_text = l.license_status_text,
				sollaza_access = l.sollaza_access,
				club_name = l.club_name,
				club_shortname = l.club_shortname,
				validity_end_date = l.validity_end_date,
				service_end_date = l.service_end_date,
				validity_limit_date_3m = l.validity_limit_date_3m,
				license_create_year = l.license_create_year,
				order_date = l.order_date,
				sport_status = l.sport_status,
				cmed_status = l.cmed_status,
				cmed_text = l.cmed_text,
				greencard_status = l.greencard_status,
				greencard_text = l.greencard_text,
				ehcp = l.ehcp,
				ehcp_date = l.ehcp_date,
				b1 = l.b1,
				b2 = l.b2,
				b3 = l.b3,
				b4 = l.b4,
				b5 = l.b5,
				b6 = l.b6,
				b7 = l.b7,
				b8 = l.b8,
				b9 = l.b9,
				b10 = l.b10,
				f1 = l.f1,
				f2 = l.f2,
				renew_url = l.actions.renew_url,
				modify_url = l.actions.modify_url,
				duplicata_url = l.actions.duplicata_url,
				attestation_url = l.actions.attestation_url
			};
		}
	}


	/// <summary>
	/// All three values, including rank and total, are strings, so callers must parse them before
	/// doing any arithmetic or numeric ordering.
	/// </summary>
	public class Rank
	{
		public string label { get; set; }
		public string rank { get; set; }
		public string total { get; set; }
	}

	/// <summary>
	/// Every statistic is typed as string, including counts and averages, so a missing value stays
	/// null rather than zero, and numeric use needs parsing.
	/// </summary>
	public class Kpi
	{
		public string frg_ehcp { get; set; }
		public string frg_ehcp_date { get; set; }
		public string nb_year_licence { get; set; }
		public string nb_kms { get; set; }
		public string nb_kcal { get; set; }
		public string nb_cpt { get; set; }
		public string nb_frg { get; set; }
		public string nb_friends { get; set; }
		public string nb_courses { get; set; }
		public string nb_hole_in_one { get; set; }
		public string nb_albatros { get; set; }
		public string nb_eagle { get; set; }
		public string nb_birdie { get; set; }
		public string nb_par { get; set; }
		public string nb_bogey { get; set; }
		public string nb_bogey2 { get; set; }
		public string nb_bogey3 { get; set; }
		public string nb_bogey4 { get; set; }
		public string nb_bogeys { get; set; }
		public string lg_drive { get; set; }
		public string gross_avg { get; set; }
		public string net_avg { get; set; }

		public string imc { get; set; }
	}

	/// <summary>
	/// Profile payload combining identity fields, licence status, ten separate Rank objects and one
	/// Kpi block.
	/// </summary>
	public class MySpace
	{
		public int license_year { get; set; }
		public string license_number { get; set; }
		public string civ { get; set; }
		public string name { get; set; }
		public string firstname { get; set; }
		public string dob { get; set; }
		public string sex { get; set; }
		public int license_status { get; set; }
		public string license_status_text { get; set; }
		public string license_category { get; set; }
		public string ehcp { get; set; }
		public string ehcp_date { get; set; }
		public string max_ehcp { get; set; }
		public string max_ehcp_year { get; set; }
		public string level { get; set; }
		public string photo_url { get; set; }
		public string sollaza_kiosque { get; set; }
		public string rank_update_date { get; set; }
		/// <summary>
		/// An int, unlike most fields in this class, so an absent value deserializes to 0.
		/// </summary>
		public int preconized_tee { get; set; }
		/// <summary>
		/// Each Rank is a separate nested object and is left null when its key is absent, so check
		/// before reading label, rank or total.
		/// </summary>
		public Rank national_rank { get; set; }
		public Rank league_rank { get; set; }
		public Rank dept_rank { get; set; }
		public Rank city_rank { get; set; }
		public Rank club_rank { get; set; }
		public Rank sex_rank { get; set; }
		public Rank agecategory_rank { get; set; }
		public Rank ma_rank { get; set; }
		public Rank mj_rank { get; set; }
		public Rank ms_rank { get; set; }
		public Rank mma_rank { get; set; }
		public Kpi kpi { get; set; }
	}

	/// <summary>
	/// One line of a score history, shared by HistoIndex and HistoLevel.
	/// </summary>
	public class Result
	{
		public int cpt_id { get; set; }
		public string cpt_date { get; set; }
		public string cpt_name { get; set; }
		public string club_shortname { get; set; }
		public string game_formula { get; set; }
		public string score_status { get; set; }
		public string gross { get; set; }
		/// <summary>
		/// An int flag rather than a bool, so any non-zero value must be treated by the caller as
		/// set.
		/// </summary>
		public int is_whs { get; set; }
		/// <summary>
		/// Typed as object, so it holds whatever value the deserializer produces, and callers must
		/// check its runtime type before use; bgcolor, by contrast, is a plain string.
		/// </summary>
		public object color { get; set; }
		public string bgcolor { get; set; }
		public string text1 { get; set; }
		public string text2 { get; set; }
		public string detail_url { get; set; }
	}

	/// <summary>
	/// nbFound is stored on its own and nothing here keeps it equal to results.Count.
	/// </summary>
	public class HistoIndex
	{
		public int nbFound { get; set; }
		/// <summary>
		/// Held as a long and not converted to a date anywhere in this class.
		/// </summary>
		public long lastUpdate { get; set; }
		public string handicapSystem { get; set; }
		public List<Result> results { get; set; }
	}

	/// <summary>
	/// Same shape as HistoIndex, field for field, but a distinct type, so the two cannot be
	/// assigned to each other without copying.
	/// </summary>
	public class HistoLevel
	{
		public int nbFound { get; set; }
		public long lastUpdate { get; set; }
		public string handicapSystem { get; set; }
		public List<Result> results { get; set; }
	}

	public class FavoriteCourse
	{
		/// <summary>
		/// The id is a long, while the club and course ids beside it are strings.
		/// </summary>
		public long favoritecourse_id { get; set; }
		public string club_id { get; set; }
		public string club_name { get; set; }
		public string club_shortname { get; set; }
		public string course_id { get; set; }
		public string course_name { get; set; }
		public string course_type { get; set; }
		public string record_date { get; set; }
	}

	/// <summary>
	/// Every field is a string, including par, hole count and tee number.
	/// </summary>
	public class TeeTime
	{
		public string cpt_date { get; set; }
		public string tee_time { get; set; }
		public string cpt_name { get; set; }
		public string club_name { get; set; }
		public string club_shortname { get; set; }
		public string course_name { get; set; }
		public string course_type { get; set; }
		public string course_par { get; set; }
		public string course_holes { get; set; }
		public string game_number { get; set; }
		public string tee_number { get; set; }
		public string tee_name { get; set; }
		public string tee_color { get; set; }
		public string detail_url { get; set; }
	}

	public class GolfResult
	{
		public string cpt_date { get; set; }
		public string cpt_name { get; set; }
		public string cpt_type { get; set; }
		public string club_name { get; set; }
		public string club_shortname { get; set; }
		public string course_name { get; set; }
		public string course_type { get; set; }
		public string gross { get; set; }
		/// <summary>
		/// Ranks are strings here, whereas FriendlyGames stores gross_rank as an int.
		/// </summary>
		public string gross_rank { get; set; }
		public string net { get; set; }
		public string net_rank { get; set; }
		public string detail_url { get; set; }
	}

	/// <summary>
	/// Per-hole score line for a competition card; TeeHole holds the per-hole course data.
	/// </summary>
	public class CompetitionHole
	{
		/// <summary>
		/// All values are ints, so a hole missing from the payload reads as 0 and cannot be told
		/// apart from a real zero.
		/// </summary>
		public int par { get; set; }
		public int hcp { get; set; }
		public int cps { get; set; }
		public int gross { get; set; }
		public int net { get; set; }
	}

	/// <summary>
	/// Header fields are strings, even numeric ones such as gross and net, while the per-hole
	/// values in t1 to t18 are ints.
	/// </summary>
	public class Competition
	{
		public int cpt_id { get; set; }
		public string cpt_date { get; set; }
		public string cpt_name { get; set; }
		public string club_name { get; set; }
		public string club_shortname { get; set; }
		public string course_name { get; set; }
		public string course_type { get; set; }
		public string course_par { get; set; }
		public string course_holes { get; set; }
		public string tee_number { get; set; }
		public string tee_name { get; set; }
		public string tee_color { get; set; }
		public string game_formula { get; set; }
		public string score_status { get; set; }
		public string gross { get; set; }
		public string net { get; set; }
		public string diff { get; set; }
		public string zt { get; set; }
		public string cba { get; set; }
		public string nc { get; set; }
		public string score_ehcp_old { get; set; }
		public string score_ehcp { get; set; }
		public string detail_url { get; set; }
		/// <summary>
		/// For a nine-hole card, only part of t1 to t18 may be filled; the rest stay null.
		/// </summary>
		public CompetitionHole t1 { get; set; }
		public CompetitionHole t2 { get; set; }
		public CompetitionHole t3 { get; set; }
		public CompetitionHole t4 { get; set; }
		public CompetitionHole t5 { get; set; }
		public CompetitionHole t6 { get; set; }
		public CompetitionHole t7 { get; set; }
		public CompetitionHole t8 { get; set; }
		public CompetitionHole t9 { get; set; }
		public CompetitionHole t10 { get; set; }
		public CompetitionHole t11 { get; set; }
		public CompetitionHole t12 { get; set; }
		public CompetitionHole t13 { get; set; }
		public CompetitionHole t14 { get; set; }
		public CompetitionHole t15 { get; set; }
		public CompetitionHole t16 { get; set; }
		public CompetitionHole t17 { get; set; }
		public CompetitionHole t18 { get; set; }
	}

	public class Parameters
	{
		/// <summary>
		/// A double rather than an int, so compare it with an integer year only after conversion.
		/// </summary>
		public double season_year { get; set; }
		public string sollaza_www_url { get; set; }
		public string sollaza_infos { get; set; }
		public string sollaza_kiosque { get; set; }
		public string sollaza_license_url { get; set; }
		public string sollaza_rssfeed { get; set; }
		public string sollaza_cgu_url { get; set; }
		public string lost_license_url { get; set; }
		public string lost_password_url { get; set; }
		public string lost_new_account_url { get; set; }
		public string default_renew_url { get; set; }
		public string contact_email { get; set; }
		public string support_email { get; set; }
		public string news_date_format { get; set; }
		public int ads_display_delay { get; set; }
		public string ads_image_url { get; set; }
		public int rules_version { get; set; }
		public string rules_name { get; set; }
		/// <summary>
		/// The only bool in this class; the other rules fields are strings, apart from
		/// rules_version.
		/// </summary>
		public bool rules_epub_status { get; set; }
		public string rules_pdf_url { get; set; }
		public string rules_epub_url { get; set; }
		public string rules_ios_url { get; set; }
		public string rules_ios_key { get; set; }
		public string rules_android_url { get; set; }
		public string rules_android_key { get; set; }
		public string hard_card_url { get; set; }
		public string hard_card_text { get; set; }
		public string hard_card_icon { get; set; }
	}

	/// <summary>
	/// Read-side friendly game record: its per-hole properties reuse TeePost, the same type used in
	/// FriendlyGamesPost.
	/// </summary>
	public class FriendlyGames
	{
		public long friendlygame_id { get; set; }
		public string game_date { get; set; }
		public string game_hour { get; set; }
		public string cpt_name { get; set; }
		public string club_id { get; set; }
		public string club_name { get; set; }
		public string club_shortname { get; set; }
		public string course_id { get; set; }
		public string course_name { get; set; }
		public string course_type { get; set; }
		public string course_holes { get; set; }
		public string tee_number { get; set; }
		public string tee_name { get; set; }
		public string tee_color { get; set; }
		public string idxLabel { get; set; }
		/// <summary>
		/// gross, gross_rank and net are ints while net_rank is a string.
		/// </summary>
		public int gross { get; set; }
		public int gross_rank { get; set; }
		public int opt_putt { get; set; }
		public int net { get; set; }
		public string net_rank { get; set; }
		public string detail_url { get; set; }
		public string game_formula { get; set; }
		public string game_holes { get; set; }
		public string hole_played { get; set; }
		public string ehcp_type { get; set; }
		public string ehcp { get; set; }
		public string ehcp_old { get; set; }
		public TeePost t1 { get; set; }
		public TeePost t2 { get; set; }
		public TeePost t3 { get; set; }
		public TeePost t4 { get; set; }
		public TeePost t5 { get; set; }
		public TeePost t6 { get; set; }
		public TeePost t7 { get; set; }
		public TeePost t8 { get; set; }
		public TeePost t9 { get; set; }
		public TeePost t10 { get; set; }
		public TeePost t11 { get; set; }
		public TeePost t12 { get; set; }
		public TeePost t13 { get; set; }
		public TeePost t14 { get; set; }
		public TeePost t15 { get; set; }
		public TeePost t16 { get; set; }
		public TeePost t17 { get; set; }
		public TeePost t18 { get; set; }
	}
	/// <summary>
	/// Write-side counterpart of FriendlyGames, with different types for shared fields:
	/// friendlygame_id is int, not long, and game_holes and ehcp_type are int, not string. Copying
	/// between the two classes needs explicit conversion, and an id above int.MaxValue cannot fit
	/// here.
	/// </summary>
	public class FriendlyGamesPost
	{
		public int friendlygame_id { get; set; }
		public string game_date { get; set; }
		public string game_hour { get; set; }
		public string game_formula_code { get; set; }
		public int game_holes { get; set; }
		public string hole_played { get; set; }
		public string club_id { get; set; }
		public string course_id { get; set; }
		public string tee_number { get; set; }
		/// <summary>
		/// slope and sss are doubles here, while Tees holds its slp_ and sss_ values as strings, so
		/// filling these from a Tees needs parsing.
		/// </summary>
		public double slope { get; set; }
		public double sss { get; set; }
		public int ehcp_type { get; set; }
		public string ehcp { get; set; }
		public string ehcp_old { get; set; }
		public int opt_putt { get; set; }
		public int gross { get; set; }
		public int net { get; set; }
		public TeePost t1 { get; set; }
		public TeePost t2 { get; set; }
		public TeePost t3 { get; set; }
		public TeePost t4 { get; set; }
		public TeePost t5 { get; set; }
		public TeePost t6 { get; set; }
		public TeePost t7 { get; set; }
		public TeePost t8 { get; set; }
		public TeePost t9 { get; set; }
		public TeePost t10 { get; set; }
		public TeePost t11 { get; set; }
		public TeePost t12 { get; set; }
		public TeePost t13 { get; set; }
		public TeePost t14 { get; set; }
		public TeePost t15 { get; set; }
		public TeePost t16 { get; set; }
		public TeePost t17 { get; set; }
		public TeePost t18 { get; set; }
	}
	/// <summary>
	/// Score for one hole with gross, putt, net and cps as ints; an unset value is 0.
	/// </summary>
	public class TeePost
	{
		public int gross { get; set; }
		public int putt { get; set; }
		public int net { get; set; }
		public int cps { get; set; }
	}

	/// <summary>
	/// Course data for one hole, as opposed to a score: par, hcp and dst are ints while tps is a
	/// string.
	/// </summary>
	public class TeeHole
	{
		public int par { get; set; }
		public int hcp { get; set; }
		public int dst { get; set; }
		public string tps { get; set; }
	}

	public class Tees
	{
		public string course_id { get; set; }
		/// <summary>
		/// An int here, while Competition, TeeTime, FriendlyGames and FriendlyGamesPost carry
		/// tee_number as a string.
		/// </summary>
		public int tee_number { get; set; }
		public string tee_name { get; set; }
		public string tee_shortname { get; set; }
		public string tee_color { get; set; }
		public string tee_font_color { get; set; }
		/// <summary>
		/// The aller, retour and total values are stored independently, and nothing here recomputes
		/// or checks the total against the two parts.
		/// </summary>
		public int par_aller { get; set; }
		public int par_retour { get; set; }
		public int par_total { get; set; }
		public int dst_aller { get; set; }
		public int dst_retour { get; set; }
		public int dst_total { get; set; }
		public string tps_aller { get; set; }
		public string tps_retour { get; set; }
		public string tps_total { get; set; }
		/// <summary>
		/// All sss_ and slp_ values are strings, so numeric use requires parsing.
		/// </summary>
		public string sss_dam_aller { get; set; }
		public string sss_dam_retour { get; set; }
		public string sss_dam { get; set; }
		public string sss_hom_aller { get; set; }
		public string sss_hom_retour { get; set; }
		public string sss_hom { get; set; }
		public string slp_dam_aller { get; set; }
		public string slp_dam_retour { get; set; }
		public string slp_dam { get; set; }
		public string slp_hom_aller { get; set; }
		public string slp_hom_retour { get; set; }
		public string slp_hom { get; set; }
		/// <summary>
		/// Per-hole layout for this tee, one TeeHole per numbered property; any of them may be
		/// null.
		/// </summary>
		public TeeHole t1 { get; set; }
		public TeeHole t2 { get; set; }
		public TeeHole t3 { get; set; }
		public TeeHole t4 { get; set; }
		public TeeHole t5 { get; set; }
		public TeeHole t6 { get; set; }
		public TeeHole t7 { get; set; }
		public TeeHole t8 { get; set; }
		public TeeHole t9 { get; set; }
		public TeeHole t10 { get; set; }
		public TeeHole t11 { get; set; }
		public TeeHole t12 { get; set; }
		public TeeHole t13 { get; set; }
		public TeeHole t14 { get; set; }
		public TeeHole t15 { get; set; }
		public TeeHole t16 { get; set; }
		public TeeHole t17 { get; set; }
		public TeeHole t18 { get; set; }
	}

	/// <summary>
	/// A club course with its flags and its list of tee sets.
	/// </summary>
	public class Course
	{
		public string club_id { get; set; }
		public string club_name { get; set; }
		public string club_shortname { get; set; }
		public string course_id { get; set; }
		public string course_name { get; set; }
		public string course_date { get; set; }
		public string course_type { get; set; }
		/// <summary>
		/// The bool flags default to false when absent from the payload, so a false value does not
		/// show whether the key was present.
		/// </summary>
		public bool course_off { get; set; }
		public int course_par { get; set; }
		public int course_holes { get; set; }
		public bool plaine { get; set; }
		public bool foret { get; set; }
		public bool valonne { get; set; }
		public bool links { get; set; }
		public bool urbain { get; set; }
		public bool obs_eau { get; set; }
		public bool allow_web { get; set; }
		public bool allow_frg { get; set; }
		public string architect { get; set; }
		public bool etl_status { get; set; }
		public string etl_date { get; set; }
		public bool html_status { get; set; }
		/// <summary>
		/// A separate count; nothing in this class keeps it equal to tees.Count, and tees itself
		/// may be null.
		/// </summary>
		public int tees_count { get; set; }
		public List<Tees> tees { get; set; }
	}
}
