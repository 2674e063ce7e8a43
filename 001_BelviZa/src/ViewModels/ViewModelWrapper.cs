namespace BelviZa
{
    /// <summary>
    /// Holds a view model under ListData, for pages whose XAML binds a list through
    /// "ListData.Items" rather than to the view model itself.
    /// </summary>
    public class ViewModelWrapper<T>
    {
        public ViewModelWrapper(T listData)
        {
            ListData = listData;
        }

        public T ListData { get; }
    }
}
