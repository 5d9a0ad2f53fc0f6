/*
 * Declares callback shapes that supply table columns, cell text and images, and row filters, keyed
 * by reader or peripheral id.
 */
using System.Drawing;

namespace App.Contracts
{
    public delegate float[] ColumnCallback();
    public delegate string CellCallback(int reader);
    public delegate string TextSupplier();
    public delegate System.Drawing.Image CellImageFunc(int peripheralId, int seconds);
    public delegate string CellTextFunc(int peripheralId, int seconds);
    public delegate bool RowFilter(int peripheralId);
}
