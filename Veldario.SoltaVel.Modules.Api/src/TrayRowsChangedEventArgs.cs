/*
 * A pair of row sequences, the rows added and the rows removed, passed along when tray rows
 * change; the sequences are stored as given, not copied, so later changes to them show through.
 */
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    public class TrayRowsChangedEventArgs
    {
        private readonly IEnumerable<object> addRows;
        private readonly IEnumerable<object> removeRows;

        public TrayRowsChangedEventArgs(IEnumerable<object> addRows, IEnumerable<object> removeRows)
        {
            this.addRows = addRows;
            this.removeRows = removeRows;
        }

        public IEnumerable<object> AddRows
        {
            get { return addRows; }
        }

        public IEnumerable<object> RemoveRows
        {
            get { return removeRows; }
        }
    }
}
