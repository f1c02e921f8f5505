/*
 * Shared dark palette and a rounded-rectangle fill used by the custom controls.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

internal static class Ui
{
    public static readonly Color Bg = Color.FromArgb(24, 26, 32);
    public static readonly Color Card = Color.FromArgb(38, 41, 50);
    public static readonly Color Text = Color.FromArgb(232, 234, 240);
    public static readonly Color Muted = Color.FromArgb(140, 146, 160);
    public static readonly Color Accent = Color.FromArgb(66, 140, 255);
    public static readonly Color Good = Color.FromArgb(72, 199, 116);
    public static readonly Color Bad = Color.FromArgb(235, 87, 87);

    public static void FillRound(Graphics g, Color color, Size size)
    {
        const int d = 16;
        // For a 184×44 control, right is 167 and bottom 27, so the 16-px corner arcs reach x 183
        // and y 43, the last column and row.
        int right = size.Width - 1 - d, bottom = size.Height - 1 - d;
        // The antialias mode stays set on g for whatever the caller draws next.
        g.SmoothingMode = SmoothingMode.AntiAlias;
        using (var path = new GraphicsPath())
        using (var brush = new SolidBrush(color))
        {
            // Arcs run clockwise from the top-left, and the path joins each arc to the next with a
            // straight edge.
            path.AddArc(0, 0, d, d, 180, 90);
            path.AddArc(right, 0, d, d, 270, 90);
            path.AddArc(right, bottom, d, d, 0, 90);
            path.AddArc(0, bottom, d, d, 90, 90);
            g.FillPath(brush, path);
        }
    }
}
