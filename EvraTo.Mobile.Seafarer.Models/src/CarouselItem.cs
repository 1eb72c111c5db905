/*
 * Plain holder for one carousel entry: a title, description, image, and a button's text and URL.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class CarouselItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public string ButtonText { get; set; }
        public string ButtonUrl { get; set; }
    }
}
