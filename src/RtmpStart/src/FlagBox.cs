/*
 * Paints a clickable language flag: three horizontal stripes when lang is "ru", otherwise a navy
 * field crossed by white lines with thinner red lines over them, plus an accent frame while Chosen
 * is true.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

internal sealed class FlagBox : Control
{
    readonly string lang;

    public FlagBox(string lang, int x)
    {
        this.lang = lang;
        Location = new Point(x, 12);
        Size = new Size(38, 24);
        BackColor = Ui.Bg;
        Cursor = Cursors.Hand;
        DoubleBuffered = true;
    }

    public bool Chosen { get; set; }

    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics;
        // The flag fills a 30×16 area inset 4 px in the 38×24 control.
        var r = new Rectangle(4, 4, 30, 16);
        if (lang == "ru")
        {
            // Stripes at y 4, 9 and 14, each 6 px tall, overlap by one pixel, and the last ends at
            // 20, the bottom of r.
            Stripe(g, Color.White, r.Y);
            Stripe(g, Color.FromArgb(0, 57, 166), r.Y + 5);
            Stripe(g, Color.FromArgb(213, 43, 30), r.Y + 10);
        }
        else
        {
            g.SetClip(r);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (var navy = new SolidBrush(Color.FromArgb(1, 33, 105))) g.FillRectangle(navy, r);
            // Width-4 diagonals run corner to corner; the next call draws width-6 lines at x 19
            // and y 12 through the centre, all clipped to r.
            Cross(g, 4, 4, 4, 34, 20, 4, 20, 34, 4);
            Cross(g, 6, 19, 4, 19, 20, 4, 12, 34, 12);
            g.ResetClip();
        }
        if (!Chosen) return;
        using (var frame = new Pen(Ui.Accent, 2))
            g.DrawRectangle(frame, 1, 1, Width - 3, Height - 3);
    }

    static void Stripe(Graphics g, Color color, int y)
    {
        using (var brush = new SolidBrush(color))
            g.FillRectangle(brush, 4, y, 30, 6);
    }

    static void Cross(Graphics g, float width, params int[] p)
    {
        using (var white = new Pen(Color.White, width))
        using (var red = new Pen(Color.FromArgb(200, 16, 46), width / 2))
            foreach (Pen pen in new[] { white, red })
            {
                g.DrawLine(pen, p[0], p[1], p[2], p[3]);
                g.DrawLine(pen, p[4], p[5], p[6], p[7]);
            }
    }
}
