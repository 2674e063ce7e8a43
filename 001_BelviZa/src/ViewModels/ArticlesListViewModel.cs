using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace BelviZa
{
    /// <summary>
    /// The sample articles of a page, read from the embedded Data/Articles.json under the page's
    /// file name (e.g. "JobPage.xaml").
    /// </summary>
    public class ArticlesListViewModel
    {
        public ArticlesListViewModel(string pageName)
        {
            using (var stream = typeof(ArticlesListViewModel).Assembly.GetManifestResourceStream("BelviZa.Data.Articles.json"))
            using (var reader = new StreamReader(stream))
            {
                var lists = JsonConvert.DeserializeObject<Dictionary<string, List<ArticleData>>>(reader.ReadToEnd());
                // A page name with no entry gets an empty list.
                List = lists.TryGetValue(pageName, out var list) ? list : new List<ArticleData>();
            }
        }

        public List<ArticleData> List { get; }
    }
}
