namespace BelviZa
{
    /// <summary>
    /// Binding context of the share page (ShareApp); its controls bind nothing yet.
    /// </summary>
    public class ChatMainViewModel
    {
    }
}
