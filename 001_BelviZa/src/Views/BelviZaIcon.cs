namespace BelviZa
{
    /// <summary>
    /// The app's own names for icon font glyphs.
    /// </summary>
    public static class BelviZaIcon
    {
        public const string Back2 = "\uE945";
    }
}
