namespace BelviZa
{
    /// <summary>
    /// A comment on an article, with its author.
    /// </summary>
    public class ArticleCommentData
    {
        public AuthorData From { get; set; }
        public string Text { get; set; }

        public class AuthorData
        {
            public string Name { get; set; }
        }
    }
}
