// Stand-in for the host application's plug-in API: not the real product.
namespace Maps.Plugins.ViewModels.Validation
{
    /// <summary>
    /// A validation message; a non-blocking one is only a warning.
    /// </summary>
    public class ValidationError
    {
        public ValidationError(string message, bool isNotBlocking)
        {
            Message = message;
            IsNotBlocking = isNotBlocking;
        }

        public string Message { get; }

        public bool IsNotBlocking { get; }

        public override string ToString() => Message;
    }
}
