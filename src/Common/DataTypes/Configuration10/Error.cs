namespace Aldavo.Common.DataTypes.Configuration10
{
    /// <summary>
    /// An error the server reports.
    /// </summary>
    public class Error
    {
        public Preminet20.MessageText Message { get; set; }
    }
}
