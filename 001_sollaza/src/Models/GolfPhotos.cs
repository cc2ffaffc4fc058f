/*
 * Groups a golf club's image strings by slot, from vignette to large.
 */
namespace sollaza.Models
{
    public class GolfPhotos
    {
        public string vignette { get; set; }
        public string photo1 { get; set; }
        public string photo2 { get; set; }
        public string photo3 { get; set; }
        public string large { get; set; }
    }
}
