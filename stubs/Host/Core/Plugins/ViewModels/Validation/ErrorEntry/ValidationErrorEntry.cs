// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.ViewModels.Validation.ErrorEntry
{
    /// <summary>
    /// One failing validation rule: the property it reports on and its message.
    /// </summary>
    public class ValidationErrorEntry
    {
        public ValidationErrorEntry(string propertyName, string message)
        {
            PropertyName = propertyName;
            Message = message;
        }

        public string PropertyName { get; }

        public string Message { get; }
    }
}
