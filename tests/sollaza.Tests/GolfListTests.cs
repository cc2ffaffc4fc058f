/*
 * Checks that GolfTable.fromJsonObj turns one api/golfs record, deserialized with Newtonsoft, into
 * a flat row. The French description is kept as plain text and counts stay numbers, while nested
 * objects such as gps and courses are stored as JSON strings that deserialize back to the same
 * values.
 */
using Newtonsoft.Json;
using sollaza.Models;
using Xunit;

namespace sollaza.Tests
{
	// The installed golf list: each api/golfs record is flattened into a "Golfs" row.
	public class GolfListTests
	{
		/// <summary>
		/// One club with two courses (18 and 9 holes, which is the 27 in nb_holes), a description
		/// in two languages and empty photo links.
		/// </summary>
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
			// The gps object is stored as a JSON string, and lat stays the string "43.5".
			Assert.Equal("43.5", JsonConvert.DeserializeObject<Gps>(row.gps).lat);
			var courses = JsonConvert.DeserializeObject<System.Collections.Generic.List<GolfCourse>>(row.courses);
			// Both courses survive the round trip in their original order.
			Assert.Equal(new[] { "1011", "1012" }, courses.ConvertAll(c => c.course_id));
		}
	}
}
