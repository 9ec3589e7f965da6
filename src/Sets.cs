/*
 * Gives the partial class Sets an empty, parameterless public constructor.
 */
using System.Windows.Forms;

namespace t4
{
    public partial class Sets
    {
        public Sets()
        {
        }
    }
}
