namespace BelviZa.Helpers.NorlelorRelated
{
    /// <summary>
    /// Registration data the sign-up page keeps beside its view model; it holds nothing yet.
    /// </summary>
    public class NorlelorModel
    {
    }
}
