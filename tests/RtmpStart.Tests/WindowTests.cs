/*
 * Checks that the language choice is saved and read back, that flag clicks switch button texts,
 * and that closing MainForm right after it appears throws nothing while OBS still starts.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class WindowTests
{
    [Fact]
    public void SavedLanguageChoosesTexts()
    {
        Machine.Fresh();
        I18n.Save("en");
        Assert.False(I18n.IsRu);
        Assert.Equal("yes", I18n.T("да", "yes"));
        I18n.Save("ru");
        Assert.True(I18n.IsRu);
        Assert.Equal("да", I18n.T("да", "yes"));

        // A new AppDomain has its own static I18n, so its IsRu comes from reading the saved file,
        // as on a next start.
        AppDomain next = AppDomain.CreateDomain("next start", null, AppDomain.CurrentDomain.SetupInformation);
        next.DoCallBack(() => AppDomain.CurrentDomain.SetData("ru", I18n.IsRu));
        Assert.True((bool)next.GetData("ru"));
        AppDomain.Unload(next);
    }

    [Fact]
    public void FlagClickSwitchesButtonTexts()
    {
        Machine.Fresh();
        I18n.Save("ru");
        using (var form = new MainForm())
        {
            FlagBox[] flags = form.Controls.OfType<FlagBox>().ToArray();
            FlatButton[] buttons = form.Controls.OfType<FlatButton>().ToArray();
            // OnClick is protected, so reflection stands in for a user click; flags[1] gives
            // English texts and flags[0] Russian.
            MethodInfo click = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
            click.Invoke(flags[1], new object[] { EventArgs.Empty });
            Assert.Equal(new[] { "Start again", "Stop server" }, buttons.Select(b => b.Text));
            Assert.True(flags[1].Chosen);
            click.Invoke(flags[0], new object[] { EventArgs.Empty });
            Assert.Equal(new[] { "Запустить снова", "Остановить сервер" }, buttons.Select(b => b.Text));
        }
    }

    [Fact]
    public void ClosingWindowDuringStartThrowsNothing()
    {
        Machine.Fresh();
        try
        {
            var form = new MainForm();
            form.Shown += (s, e) => form.Close();
            form.Show();
            // Waits up to about five seconds, polling every 100 ms, for obs64 to appear.
            for (int i = 0; i < 50 && !Starter.IsRunning("obs64"); i++) Thread.Sleep(100);
            Assert.True(Starter.IsRunning("obs64"));
        }
        finally { Machine.EndStandIns(); }
    }
}
