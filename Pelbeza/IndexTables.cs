/*
 * Six static string-to-integer lookup tables, shared across the assembly.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Drawing.Imaging;
using System.Windows.Forms;


internal class IndexTables
{
    /// <summary>
    /// With no initializer, each table stays null until something assigns it, so readers should
    /// assign it first.
    /// </summary>
    internal static Dictionary<string, int> ItemIndex;

    internal static Dictionary<string, int> SlotIndex;

    internal static Dictionary<string, int> RowIndex;

    internal static Dictionary<string, int> ColumnIndex;

    internal static Dictionary<string, int> KeyIndex;

    internal static Dictionary<string, int> TagIndex;
}
