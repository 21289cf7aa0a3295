/*
 * Which way the field editor lets content be copied between its two sides.
 */
namespace SollaRo.Controls.FieldEditor
{
    public enum MergeDirection
    {
        Both,
        RightToLeft
    }
}
