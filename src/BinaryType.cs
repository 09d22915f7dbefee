/*
 * Classifies a binary as 32-bit, 64-bit or of unknown width, stored as an unsigned integer.
 */
using System.Windows.Forms;

namespace Zenranix.RALMETIX
{
    public enum BinaryType : uint
    {
        BINARY_32BIT,
        BINARY_64BIT,
        UNKNOWN
    }
}
