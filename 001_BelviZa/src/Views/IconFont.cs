namespace BelviZa
{
    /// <summary>
    /// Glyphs of the icon font, for labels styled with FontIcon or FontIconFill.
    /// </summary>
    public static class IconFont
    {
        public const string ArrowLeft = "\uE945";
        public const string Star = "\uE92F";
    }
}
