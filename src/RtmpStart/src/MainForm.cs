/*
 * A fixed-size window that runs Starter's start-up work and shows its progress as four status
 * chips, a device list and a hint line. Go runs Starter.Run on a thread-pool thread, and each (id,
 * code) report is marshalled to the UI thread through Post. Set stores each report in lastCode, so
 * ApplyLang can redraw every chip after a language switch. A two-second timer calls RefreshLive,
 * which polls the MonaServer and obs64 processes and fetches devices in the background. The Shown
 * event applies the language, starts the timer and runs Go once; closing the form only stops the
 * timer.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

internal sealed class MainForm : Form
{
    readonly StatusChip obs;
    readonly StatusChip adb;
    readonly StatusChip mona;
    readonly StatusChip studio;
    readonly Label site;
    readonly Label devicesTitle;
    readonly ListBox devices;
    readonly Label hint;
    readonly FlatButton retry;
    readonly FlatButton stop;
    readonly FlagBox flagRu;
    readonly FlagBox flagEn;
    /// <summary>
    /// Last code reported for each id, replayed by ApplyLang. It also keeps ids that have no chip.
    /// </summary>
    readonly System.Collections.Generic.Dictionary<string, string> lastCode;
    readonly System.Windows.Forms.Timer live;
    /// <summary>
    /// Result of the latest device fetch, replayed by ApplyLang; ShowDevices stores an empty array
    /// in place of null.
    /// </summary>
    Starter.Device[] lastList;
    string lastError;
    /// <summary>
    /// True while a background GetDevices call is pending. It is set and cleared only on the UI
    /// thread, so at most one fetch is in flight.
    /// </summary>
    bool fetchingDevices;

    public MainForm()
    {
        lastCode = new System.Collections.Generic.Dictionary<string, string>();
        lastList = new Starter.Device[] { };

        Text = "RTMP Camera";
        ClientSize = new Size(408, 368);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        Font = new Font("Segoe UI", 9f);
        BackColor = Ui.Bg;
        ForeColor = Ui.Text;
        DoubleBuffered = true;

        // If extraction throws, the form keeps its default icon.
        try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); }
        catch { }

        // flags
        Controls.Add(new Label
        {
            Text = "rtmp://127.0.0.1:1935",
            Location = new Point(16, 14),
            Size = new Size(260, 22),
            Font = new Font("Segoe UI", 11f, FontStyle.Bold),
            ForeColor = Ui.Text,
            BackColor = Ui.Bg
        });
        flagRu = new FlagBox("ru", 284);
        flagEn = new FlagBox("en", 330);
        flagRu.Click += (s, e) => SetLang("ru");
        flagEn.Click += (s, e) => SetLang("en");
        Controls.Add(flagRu);
        Controls.Add(flagEn);

        // chips
        obs = new StatusChip("obs", "OBS", 16, 46);
        adb = new StatusChip("adb", "adb", 204, 46);
        mona = new StatusChip("mona", "MonaServer", 16, 98);
        studio = new StatusChip("studio", "OBS Studio", 204, 98);
        Controls.Add(obs);
        Controls.Add(adb);
        Controls.Add(mona);
        Controls.Add(studio);

        // site
        site = new Label
        {
            Text = "https://camera-tools.example",
            Location = new Point(16, 148),
            Size = new Size(376, 32),
            TextAlign = ContentAlignment.MiddleCenter,
            BackColor = Ui.Bg,
            ForeColor = Ui.Accent,
            Cursor = Cursors.Hand,
            Font = new Font("Segoe UI", 14f, FontStyle.Bold)
        };
        // UseShellExecute is what lets a URL open through the shell's default handler.
        site.Click += (s, e) =>
            Process.Start(new ProcessStartInfo("https://camera-tools.example") { UseShellExecute = true });
        Controls.Add(site);

        // devices
        devicesTitle = new Label
        {
            Location = new Point(16, 184),
            Size = new Size(376, 18),
            ForeColor = Ui.Muted,
            BackColor = Ui.Bg
        };
        Controls.Add(devicesTitle);

        devices = new ListBox
        {
            Location = new Point(16, 200),
            Size = new Size(376, 72),
            IntegralHeight = false,
            BorderStyle = BorderStyle.None,
            BackColor = Ui.Card,
            ForeColor = Ui.Text,
            Font = new Font("Segoe UI", 9f)
        };
        Controls.Add(devices);

        // actions
        retry = new FlatButton(false) { Location = new Point(16, 284), Size = new Size(184, 36) };
        retry.Click += (s, e) => Go();
        Controls.Add(retry);

        stop = new FlatButton(true) { Location = new Point(208, 284), Size = new Size(184, 36) };
        stop.Click += (s, e) => Stop();
        Controls.Add(stop);

        hint = new Label
        {
            Location = new Point(16, 328),
            Size = new Size(376, 28),
            ForeColor = Ui.Muted,
            BackColor = Ui.Bg
        };
        Controls.Add(hint);

        // A Forms timer ticks on the UI thread, so RefreshLive can touch controls directly. The
        // timer starts only once the form is shown.
        live = new System.Windows.Forms.Timer { Interval = 2000 };
        live.Tick += (s, e) => RefreshLive();

        // ApplyLang runs before Go so the buttons have their texts before Go disables them.
        Shown += (s, e) =>
        {
            ApplyLang();
            live.Start();
            Go();
        };
        FormClosed += (s, e) => live.Stop();
    }

    void SetLang(string lang)
    {
        I18n.Save(lang);
        ApplyLang();
    }

    void ApplyLang()
    {
        flagRu.Chosen = I18n.IsRu;
        flagEn.Chosen = !I18n.IsRu;
        flagRu.Invalidate();
        flagEn.Invalidate();
        retry.Text = I18n.T("Запустить снова", "Start again");
        stop.Text = I18n.T("Остановить сервер", "Stop server");
        // A hint drawn in the Bad colour holds an error from Go; it is left as is so a language
        // switch does not hide it.
        if (hint.ForeColor != Ui.Bad)
            hint.Text = I18n.T("Закрытие окна не останавливает сервер и OBS.", "Closing this window does not stop the server or OBS.");

        // The loop walks a snapshot because Set writes back into lastCode on each step.
        var saved = new System.Collections.Generic.Dictionary<string, string>(lastCode);
        foreach (var pair in saved) Set(pair.Key, pair.Value);
        ShowDevices(lastList, lastError);
    }

    /// <summary>
    /// obs and adb codes are matched first, and every other case falls to the generic codes. For
    /// example, ("obs", "already") gives "url set", ("mona", "already") gives "online", and an
    /// unknown code is returned verbatim.
    /// </summary>
    static string StatusText(string id, string code)
    {
        if (id == "obs")
        {
            if (code == "no_profile") return I18n.T("нет профиля", "no profile");
            if (code == "running_ok")  return I18n.T("адрес задан", "url set");
            if (code == "need_restart") return I18n.T("нужен перезапуск OBS", "restart OBS");
            if (code == "already")     return I18n.T("адрес задан", "url set");
            if (code == "written")     return I18n.T("адрес записан", "url written");
        }
        if (id == "adb")
        {
            if (code == "missing")  return I18n.T("adb не найден", "adb missing");
            if (code == "no_phone") return I18n.T("нет телефона", "no phone");
            if (code == "ok")       return "tcp:1935";
        }
        if (code == "running" || code == "already" || code == "started") return I18n.T("онлайн", "online");
        if (code == "stopped") return I18n.T("выключен", "offline");
        return code;
    }

    /// <summary>
    /// The check ignores the id, so "stopped" marks any chip bad. Codes not listed here, including
    /// unknown ones, count as good.
    /// </summary>
    static bool IsBad(string code)
    {
        return code == "no_profile" || code == "need_restart"
            || code == "missing" || code == "no_phone" || code == "stopped" || code == "server_off"
            || code == "tcp_fail";
    }

    /// <summary>
    /// The code is recorded before the chip lookup, so unknown ids are remembered but not drawn.
    /// For example, Set("studio", "stopped") binds "OBS Studio" with "offline" and the bad state.
    /// </summary>
    void Set(string id, string code)
    {
        lastCode[id] = code;
        StatusChip chip = null;
        string name = id;
        if (id == "obs") { chip = obs; name = "OBS"; }
        else if (id == "adb") { chip = adb; name = "adb"; }
        else if (id == "mona") { chip = mona; name = "MonaServer"; }
        else if (id == "studio") { chip = studio; name = "OBS Studio"; }
        if (chip == null) return;
        chip.Bind(name, StatusText(id, code), !IsBad(code));
    }

    void RefreshLive()
    {
        bool monaUp = Starter.IsRunning("MonaServer");
        Set("mona", monaUp ? "running" : "stopped");
        Set("studio", Starter.IsRunning("obs64") ? "running" : "stopped");
        // Stop is offered only while MonaServer is running.
        stop.Enabled = monaUp;
        stop.Invalidate();
        RefreshDevices();
    }

    void RefreshDevices()
    {
        // When a fetch is already pending, this tick skips fetching; the next tick tries again.
        if (fetchingDevices) return;
        fetchingDevices = true;
        ThreadPool.QueueUserWorkItem(delegate
        {
            string error;
            Starter.Device[] list = Starter.GetDevices(out error);
            Post(delegate
            {
                // The flag is reset before the disposal check, so it is cleared on every completed
                // fetch.
                fetchingDevices = false;
                if (IsDisposed) return;
                ShowDevices(list, error);
            });
        });
    }

    void ShowDevices(Starter.Device[] list, string error)
    {
        lastList = list ?? new Starter.Device[] { };
        lastError = error;

        // EndUpdate sits in finally, so the early returns below still end the update.
        devices.BeginUpdate();
        try
        {
            devices.Items.Clear();
            // A null list means the fetch failed. An error of "server_off" picks the server
            // message, and any other error shows "no data".
            if (list == null)
            {
                devicesTitle.Text = I18n.T("Устройства", "Devices");
                devices.Items.Add(error == "server_off"
                    ? I18n.T("сервер выключен", "server is off")
                    : I18n.T("нет данных", "no data"));
                return;
            }
            // An empty list with the error "tcp_fail" means connections could not be read;
            // otherwise there are simply none.
            if (list.Length == 0)
            {
                devicesTitle.Text = I18n.T("Устройства", "Devices") + "  0";
                devices.Items.Add(error == "tcp_fail"
                    ? I18n.T("не удалось прочитать подключения", "could not read connections")
                    : I18n.T("нет подключений", "no connections"));
                return;
            }
            // For example, three devices give the title "Devices  3".
            devicesTitle.Text = I18n.T("Устройства", "Devices") + "  " + list.Length;
            foreach (var d in list) devices.Items.Add(Starter.FormatDevice(d));
        }
        finally { devices.EndUpdate(); }
    }

    /// <summary>
    /// Both buttons stay disabled while StopServer runs. Afterwards retry comes back, and
    /// RefreshLive re-enables stop only if MonaServer is still running.
    /// </summary>
    void Stop()
    {
        stop.Enabled = false;
        retry.Enabled = false;
        stop.Invalidate();
        retry.Invalidate();
        ThreadPool.QueueUserWorkItem(delegate
        {
            Starter.StopServer();
            Post(() =>
            {
                if (IsDisposed) return;
                retry.Enabled = true;
                retry.Invalidate();
                RefreshLive();
            });
        });
    }

    /// <summary>
    /// Both buttons are locked for the run, and the hint is reset to its normal colour and text.
    /// </summary>
    void Go()
    {
        retry.Enabled = false;
        stop.Enabled = false;
        retry.Invalidate();
        stop.Invalidate();
        hint.ForeColor = Ui.Muted;
        hint.Text = I18n.T("Закрытие окна не останавливает сервер и OBS.", "Closing this window does not stop the server or OBS.");

        ThreadPool.QueueUserWorkItem(delegate
        {
            try
            {
                // Each progress report is posted separately, so chips update while Run is still
                // working.
                Starter.Run((id, code) => Post(() => Set(id, code)));
            }
            catch (Exception ex)
            {
                Post(() =>
                {
                    hint.ForeColor = Ui.Bad;
                    // The message is kept on one line by turning newlines into spaces.
                    hint.Text = ex.Message.Replace("\n", " ");
                });
            }
            finally
            {
                // This is posted after any error message, so the error shows before the refresh
                // and the re-enabled retry button.
                Post(() =>
                {
                    retry.Enabled = true;
                    retry.Invalidate();
                    RefreshLive();
                });
            }
        });
    }

    void Post(Action action)
    {
        // BeginInvoke throws this exception when the window has no handle, such as after it
        // closes. Work that finishes late is then dropped instead of crashing its thread.
        try { BeginInvoke(action); }
        catch (InvalidOperationException) { }
    }
}
