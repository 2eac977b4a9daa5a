/*
 * One record as a list of untyped object values. Its three constructors pass straight through to
 * List<object>.
 */
using System.Collections.Generic;

namespace Nortavik.PullConnect.Shared.JalvaVan.Models
{
    public class SqlViewRecord : List<object>
    {
        public SqlViewRecord()
        {
        }

        public SqlViewRecord(IEnumerable<object> collection) : base(collection)
        {
        }

        public SqlViewRecord(int capacity) : base(capacity)
        {
        }
    }
}
