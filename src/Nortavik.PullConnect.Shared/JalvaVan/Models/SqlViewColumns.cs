/*
 * A list of SqlViewColumn whose three constructors pass straight through to List<T>. It gives
 * column sets a named type and adds nothing else.
 */
using System.Collections.Generic;

namespace Nortavik.PullConnect.Shared.JalvaVan.Models
{
    public class SqlViewColumns : List<SqlViewColumn>
    {
        public SqlViewColumns()
        {
        }

        public SqlViewColumns(int capacity) : base(capacity)
        {
        }

        public SqlViewColumns(IEnumerable<SqlViewColumn> collection) : base(collection)
        {
        }
    }
}
