/*
 * Concrete transfer-info type; adds only a public parameterless constructor to
 * BaseFileTransferInfo.
 */
using Aldavo.Common.DataTypes;

namespace Aldavo.StdUI
{
    public class FileTransferInfo : BaseFileTransferInfo
    {
        public FileTransferInfo() { }
    }
}
