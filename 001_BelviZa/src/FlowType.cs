/*
 * Lists four flow kinds: chat, e-commerce, movies and tasks. Chat comes first, so it is the
 * default value.
 */
namespace BelviZa
{
    public enum FlowType
    {
        Chat,
        Ecommerce,
        Movies,
        Tasks
    }
}
