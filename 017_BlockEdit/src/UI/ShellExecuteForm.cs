/*
 * Modal wait dialog with two uses. ShowForm(Process) blocks until an external process exits, and
 * refuses to close before then. OpenFile opens a Rhino file while the dialog is shown. It records
 * the opened document's serial number, either from the begin-open event for the same path or from
 * RhinoDoc.Open's result. It closes one second after the open finishes, or after ten seconds if no
 * document was recorded. All closing goes through CloseDialog(), which sets CanClose so the
 * Closing guard lets it through.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.UI;
using Rhino.UI.Forms;

namespace BlockEdit.UI
{
  class ShellExecuteForm : Dialog
  {
    readonly string m_file_name;
    uint m_edit_doc_id;
    UITimer m_file_open_timer;

    public static void ShowForm(Process process)
    {
      using (ShellExecuteForm form = new ShellExecuteForm(process))
      {
        form.ShowModal(RhinoEtoApp.MainWindow);
      }
    }

    ShellExecuteForm(Process process)
    {
      Process = process;
      InitializeComponent();
      Closing += ShellExecuteFormClosing;
      process.EnableRaisingEvents = true;
      // EnableRaisingEvents is needed for Exited to fire, and the handler is posted back to the UI
      // thread before closing the dialog.
      process.Exited += (sender, args) => Eto.Forms.Application.Instance.AsyncInvoke(CloseDialog);
    }

    Process Process { get; set; }

    void ShellExecuteFormClosing(object sender, CancelEventArgs e)
    {
      // Cancels any close, such as the user closing the window, until CloseDialog has run or the
      // process has exited.
      if (CanClose || (Process != null && Process.HasExited))
        return;
      e.Cancel = true;
    }

    public static RhinoDoc OpenFile(string fileName)
    {
      // Returns null without showing the dialog for a blank name or a file that does not exist.
      if (string.IsNullOrWhiteSpace(fileName) || !File.Exists(fileName))
        return null;
      using (var form = new ShellExecuteForm(fileName))
      {
        form.ShowModal(RhinoEtoApp.MainWindow);
        return form.Document;
      }
    }

    ShellExecuteForm(string fileName)
    {
      m_file_name = fileName;
      InitializeComponent();
      RhinoDoc.BeginOpenDocument += OnBeginOpenDocument;
      Shown += OnFormShown;
      Closed += (sender, args) =>
      {
        RhinoDoc.BeginOpenDocument -= OnBeginOpenDocument;
        RhinoDoc.EndOpenDocument -= OnEndOpenDocument;
      };
    }

    public RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(m_edit_doc_id);

    void OnFormShown(object sender, EventArgs e)
    {
      Shown -= OnFormShown;
      // A ten-second fallback (UITimer intervals are in seconds) closes the dialog if no matching
      // document has been recorded by then; RhinoDoc.Open below runs while the dialog is up.
      m_file_open_timer = new UITimer {Interval = 10.0};
      m_file_open_timer.Elapsed += (s, args) =>
      {
        KillTimer();
        if (m_edit_doc_id == 0)
        {
          CloseDialog();
        }
      };
      m_file_open_timer.Start();
      RhinoDoc doc = RhinoDoc.Open(m_file_name, out bool _);
      if (doc == null)
        return;
      // If the begin-open handler already recorded the document, the end-open handler is left to
      // close the dialog.
      if (m_edit_doc_id > 0)
        return;
      KillTimer();
      m_edit_doc_id = doc.RuntimeSerialNumber;
      CloseDialog(1);
    }

    void CloseDialog(int delayInSeconds)
    {
      KillTimer();
      // Replaces any running timer with a one-shot that closes the dialog after the given number
      // of seconds.
      m_file_open_timer = new UITimer {Interval = delayInSeconds};
      m_file_open_timer.Elapsed += (sender, args) =>
      {
        KillTimer();
        CloseDialog();
      };
      m_file_open_timer.Start();
    }

    void KillTimer()
    {
      if (m_file_open_timer == null) return;
      // The field is cleared before stopping, so a handler that runs later finds no timer to stop
      // twice.
      UITimer t = m_file_open_timer;
      m_file_open_timer = null;
      t.Stop();
      t.Dispose();
    }

    void OnBeginOpenDocument(object sender, DocumentEventArgs e)
    {
      // Only a document whose path equals the requested file name exactly (ordinal,
      // case-sensitive) is tracked.
      if (e.Document == null || string.IsNullOrWhiteSpace(e.Document.Path) || !m_file_name.Equals(e.Document.Path, StringComparison.Ordinal))
        return;

      // Stops the ten-second fallback so a slow open is not cut short, then waits for the same
      // document's end-open event.
      KillTimer();
      m_edit_doc_id = e.Document.RuntimeSerialNumber;
      RhinoDoc.BeginOpenDocument -= OnBeginOpenDocument;
      RhinoDoc.EndOpenDocument += OnEndOpenDocument;
    }

    void OnEndOpenDocument(object sender, DocumentEventArgs e)
    {
      if (e.Document == null || e.Document.RuntimeSerialNumber != m_edit_doc_id)
        return;
      RhinoDoc.EndOpenDocument -= OnEndOpenDocument;
      CloseDialog(1);
    }

    void CloseDialog()
    {
      // Sets the flag before Close so ShellExecuteFormClosing does not cancel this close.
      CanClose = true;
      Close();
    }

    bool CanClose { get; set; }

    void InitializeComponent()
    {
      Title = Localization.LocalizeString("Editing Linked Block", this, 65);
      Resizable = false;
      ShowInTaskbar = false;
      MessageLabel = new Label { Text = Localization.LocalizeString("Waiting for the instance of Rhino which is editing the linked block to close.", this, 66) };

      MainLaout = new TableLayout {Padding = new Padding(20, 40), Spacing = new Size(5, 5)};
      MainLaout.Rows.Add(new TableRow(MessageLabel));
      Content = MainLaout;
    }

    TableLayout MainLaout { get; set; }
    Label MessageLabel { get; set; }
  }
}
