namespace BelviZa
{
    /// <summary>
    /// One entry of Data/Navigation.json. Icon is an icon font glyph, Image an image file name and
    /// Page the name of the page class that the entry opens.
    /// </summary>
    public class NavigationItemData
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public string Image { get; set; }
        public string Page { get; set; }
    }
}
