using Newtonsoft.Json;
using sollaza.Models;
using sollaza.Util;
using Xunit;

namespace sollaza.Tests
{
	// The installed golf list: each api/golfs record is flattened into a "Golfs" row, and
	// "around me" orders the rows by their distance from the phone.
	public class GolfListTests
	{
		const string ApiGolf = @"{""club_id"":""101"",""club_name"":""Golf des Pins"",""city"":""Toulouse"",""postal_code"":""31000"",
			""desc"":{""fr"":""Parcours en forêt"",""en"":""Forest course""},""nb_holes"":27,""nb_courses"":2,
			""gps"":{""lat"":""43.5"",""lon"":""1.4""},""photos"":{""vignette"":"""",""large"":""""},
			""courses"":[{""club_id"":""101"",""course_id"":""1011"",""course_name"":""Les Pins"",""course_holes"":""18""},
			             {""club_id"":""101"",""course_id"":""1012"",""course_name"":""Le Petit"",""course_holes"":""9""}]}";

		[Fact]
		public void FromJsonObj_KeepsTheFrenchDescriptionAndNestedObjectsAsJson()
		{
			var row = GolfTable.fromJsonObj(JsonConvert.DeserializeObject<Golf>(ApiGolf));

			Assert.Equal("Parcours en forêt", row.desc);
			Assert.Equal(27, row.nb_holes);
			Assert.Equal("43.5", JsonConvert.DeserializeObject<Gps>(row.gps).lat);
			var courses = JsonConvert.DeserializeObject<System.Collections.Generic.List<GolfCourse>>(row.courses);
			Assert.Equal(new[] { "1011", "1012" }, courses.ConvertAll(c => c.course_id));
		}

		[Fact]
		public void FromJsonObj_StoresAMissingObjectAsNullText()
		{
			var golf = JsonConvert.DeserializeObject<Golf>(ApiGolf);
			golf.gps = null;
			golf.courses = null;

			var row = GolfTable.fromJsonObj(golf);

			Assert.Equal("null", row.gps);
			Assert.Null(JsonConvert.DeserializeObject<Gps>(row.gps));
			Assert.Equal("null", row.courses);
		}

		[Fact]
		public void HaversineKm_GivesRoadSignDistancesThatOrderGolfsFromThePhone()
		{
			// Paris (48.8566, 2.3522): Lyon is about 392 km away, Versailles about 17 km.
			int lyon = DistanceCalculation.haversineKm(48.8566, 2.3522, 45.7640, 4.8357);
			int versailles = DistanceCalculation.haversineKm(48.8566, 2.3522, 48.8049, 2.1204);

			Assert.InRange(lyon, 388, 396);
			Assert.InRange(versailles, 16, 19);
			Assert.Equal(0, DistanceCalculation.haversineKm(43.5, 1.4, 43.5, 1.4));
		}
	}
}
