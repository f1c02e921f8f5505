/*
 * Draws a status card with a bold title; once Bind supplies a non-null status, it adds a dot in
 * Ui.Good or Ui.Bad and the status text in muted colour below the title.
 */
using System.Drawing;
using System.Windows.Forms;

internal sealed class StatusChip : Control
{
    string title;
    string status;
    bool ok;

    public StatusChip(string id, string title, int x, int y)
    {
        // id becomes the control Name, while Bind may later replace the title.
        Name = id;
        this.title = title;
        Location = new Point(x, y);
        Size = new Size(184, 44);
        BackColor = Ui.Bg;
        DoubleBuffered = true;
    }

    public void Bind(string name, string text, bool ok)
    {
        title = name;
        status = text;
        this.ok = ok;
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        Graphics g = e.Graphics;
        Ui.FillRound(g, Ui.Card, Size);
        // The bold font is derived from Font on each paint and disposed afterwards.
        using (var bold = new Font(Font, FontStyle.Bold))
            TextRenderer.DrawText(g, title, bold, new Point(28, 5), Ui.Text);
        if (status == null) return;
        using (var mark = new SolidBrush(ok ? Ui.Good : Ui.Bad))
            g.FillEllipse(mark, 10, 17, 10, 10);
        TextRenderer.DrawText(g, status, Font, new Point(28, 23), Ui.Muted);
    }
}
