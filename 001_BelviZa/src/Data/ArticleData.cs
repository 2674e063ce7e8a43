namespace BelviZa
{
    /// <summary>
    /// One sample article of Data/Articles.json.
    /// </summary>
    public class ArticleData
    {
        public string Title { get; set; }
        public string Section { get; set; }
        public string When { get; set; }
        public string Body { get; set; }
    }
}
