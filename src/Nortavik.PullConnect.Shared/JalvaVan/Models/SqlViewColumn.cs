using System;

namespace Nortavik.PullConnect.Shared.JalvaVan.Models
{
    public class SqlViewColumn
    {
        /// <summary>
        /// The 1-based index of this column.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// The name of this column.
        /// </summary>
        public string Name { get; set; }

        public Type Type { get; set; }

        /// <summary>
        /// With a type this prints e.g. "2:Name(String)". With a null Type it prints "2:Name()".
        /// </summary>
        public override string ToString() => $"{Index}:{Name}({Type?.Name})";
    }
}
