/*
 * Draws a rounded button itself: when disabled it uses the card colour with muted text, otherwise
 * Ui.Bad if built with danger or Ui.Accent, with white text centred.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

internal sealed class FlatButton : Control
{
    readonly bool danger;

    public FlatButton(bool danger)
    {
        this.danger = danger;
        BackColor = Ui.Bg;
        Cursor = Cursors.Hand;
        DoubleBuffered = true;
    }

    protected override void OnTextChanged(EventArgs e)
    {
        base.OnTextChanged(e);
        // Repaints so a new Text shows at once.
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        Ui.FillRound(e.Graphics, !Enabled ? Ui.Card : danger ? Ui.Bad : Ui.Accent, Size);
        TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? Color.White : Ui.Muted,
            TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
    }
}
