using System.Collections.Generic;

namespace Aldavo.Common.DataTypes.Preminet20
{
    /// <summary>
    /// A server response that may carry errors, keyed by error code.
    /// </summary>
    public interface IBasePreminetResponse20
    {
        Dictionary<string, Configuration10.Error> Error { get; }
    }

    /// <summary>
    /// A text of the server.
    /// </summary>
    public class BodyText
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// A message of the server: an error's message, a disclaimer.
    /// </summary>
    public class MessageText
    {
        public BodyText BodyText { get; set; }
    }
}
