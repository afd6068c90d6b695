/*
 * One carousel slide: title, description, background image reference and whether a skip button
 * shows.
 */
namespace SollaRia.Models
{
    public class CarouselModel
    {
        public string title { get; set; }
        public string description { get; set; }
        public string backgroundImage { get; set; }
        public bool showskipbutton { get; set; }
    }
}
