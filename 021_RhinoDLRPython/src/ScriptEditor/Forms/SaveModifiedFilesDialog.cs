/*
 * Asks the user whether to save modified script documents before the plug-in or the editor closes.
 * RequestSaveAllModified gets the open documents from Documents, keeps the modified ones and drops
 * an optional skipped id. It returns true without prompting when nothing is left, or when the same
 * set of documents was already offered in an earlier prompt. A static id list, shared across
 * calls, remembers that set. Otherwise it shows this dialog: SetupList fills the checked list, and
 * the Save handler maps checked rows back to m_files_to_save by index, so both must keep the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ScriptEditor.Model;

namespace ScriptEditor.Forms
{
  class SaveModifiedFilesDialog : Form
  {
    readonly List<ScriptDocument> m_files_to_save;
    /// <summary>
    /// Ids of the documents offered in the last prompt made without a skipped id; null until the
    /// first such prompt.
    /// </summary>
    static List<Guid> m_last_prompt_list = null;

    /// <summary>
    /// Checks the open documents for modifications and prompts the user
    /// to save if any files are modified.
    /// </summary>
    /// <returns>
    /// true if file contents are saved and the PlugIn shutdown can proceed.</returns>
    public static bool RequestSaveAllModified(bool bCalledFromPlugInShutDown)
    {
      return RequestSaveAllModified(bCalledFromPlugInShutDown, System.Guid.Empty);
    }

    /// <summary>
    /// Checks the open documents for modifications and prompts the user
    /// to save if any files are modified.
    /// </summary>
    /// <returns>
    /// true if file contents are saved and the PlugIn shutdown can proceed.</returns>
    public static bool RequestSaveAllModified(bool bCalledFromPlugInShutDown, System.Guid doc_to_skip)
    {
      List<ScriptDocument> open_docs = Documents.OpenDocuments;
      if (null == open_docs)
        return true;

      List<ScriptDocument> modified_open_docs = new List<ScriptDocument>();
      for (int i = 0; i < open_docs.Count; i++)
      {
        if (open_docs[i].Modified)
          modified_open_docs.Add(open_docs[i]);
      }

      if (modified_open_docs.Count < 1)
        return true;

      // Only the first match is removed; if the skipped document is not modified, the list is
      // unchanged.
      if (doc_to_skip != Guid.Empty)
      {
        for (int i = 0; i < modified_open_docs.Count; i++)
        {
          if (modified_open_docs[i].Id == doc_to_skip)
          {
            modified_open_docs.RemoveAt(i);
            break;
          }
        }
      }
      if (modified_open_docs.Count < 1)
        return true;

      // The prompt is suppressed only when no document is skipped, the counts match and every
      // modified id is in the last list. For example, after a prompt for {A,B}, modified {A,B}
      // returns true at once, while {A,C} prompts again.
      if ((doc_to_skip == System.Guid.Empty) && (null != m_last_prompt_list) && (m_last_prompt_list.Count == modified_open_docs.Count))
      {
        // If all m_last_prompt_list are in doc_list, we already prompted for save
        // on these files and the user pressed close.
        bool bSkipPrompt = true;
        for (int j = 0; j < modified_open_docs.Count; j++)
        {
          bool bFound = false;
          System.Guid doc_id = modified_open_docs[j].Id;
          for (int i = 0; i < m_last_prompt_list.Count; i++)
          {
            if (doc_id == m_last_prompt_list[i])
            {
              bFound = true;
              break;
            }
          }
          if (!bFound)
          {
            bSkipPrompt = false;
            break;
          }
        }
        if (bSkipPrompt)
          return true;
      }

      // Calls with a skipped id neither consult nor replace the remembered set.
      if (doc_to_skip == System.Guid.Empty)
      {
        m_last_prompt_list = new List<System.Guid>();
        for (int i = 0; i < modified_open_docs.Count; i++)
        {
          m_last_prompt_list.Add(modified_open_docs[i].Id);
        }
      }

      SaveModifiedFilesDialog dlg = new SaveModifiedFilesDialog(modified_open_docs);
      dlg.ShowInTaskbar = bCalledFromPlugInShutDown;
      // Reached only with at least one document, so SetupList returns true here.
      if (!dlg.SetupList())
        return true;
      // Both buttons set OK, so closing the window any other way gives false and stops the caller
      // from proceeding.
      return (DialogResult.OK  == dlg.ShowDialog());
    }

    public SaveModifiedFilesDialog(List<ScriptDocument> files)
    {
      InitializeComponent();
      m_files_to_save = files;
    }

    /// <summary>
    /// Loads file names into the list.
    /// </summary>
    /// <returns>
    /// true if at least one file name is loaded into the list; false if no files are to be saved.</returns>
    bool SetupList()
    {
      // Clears the items that InitializeComponent added before listing the real documents.
      lstFiles.Items.Clear();
      foreach (var file in m_files_to_save)
      {
        // A document without a path is listed as "~untitled.py", and every row starts checked.
        var origFile = "~untitled.py";
        string localPath = file.FullPath;
        if (!string.IsNullOrEmpty(localPath))
          origFile = localPath;
        lstFiles.Items.Add(origFile, true);
      }
      return m_files_to_save.Count > 0;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private IContainer components;

    private void InitializeComponent()
    {
      this.TableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.btnCloseAll = new System.Windows.Forms.Button();
      this.btnSaveSelected = new System.Windows.Forms.Button();
      this.lblInfo = new System.Windows.Forms.Label();
      this.lstFiles = new System.Windows.Forms.CheckedListBox();
      this.TableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();

      //
      // TableLayoutPanel1
      //
      this.TableLayoutPanel1.ColumnCount = 4;
      this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
      this.TableLayoutPanel1.Controls.Add(this.btnCloseAll, 3, 0);
      this.TableLayoutPanel1.Controls.Add(this.btnSaveSelected, 2, 0);
      this.TableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.TableLayoutPanel1.Location = new System.Drawing.Point(3, 166);
      this.TableLayoutPanel1.Name = "TableLayoutPanel1";
      this.TableLayoutPanel1.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
      this.TableLayoutPanel1.RowCount = 1;
      this.TableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.TableLayoutPanel1.Size = new System.Drawing.Size(574, 32);
      this.TableLayoutPanel1.TabIndex = 0;
      // 
      // btnCloseAll
      // 
      this.btnCloseAll.Dock = System.Windows.Forms.DockStyle.Fill;
      this.btnCloseAll.Location = new System.Drawing.Point(432, 5);
      this.btnCloseAll.Name = "btnCloseAll";
      this.btnCloseAll.Size = new System.Drawing.Size(139, 24);
      this.btnCloseAll.TabIndex = 1;
      this.btnCloseAll.Text = "Don't Save";
      this.btnCloseAll.UseVisualStyleBackColor = true;
      this.btnCloseAll.Click += new System.EventHandler(this.CloseAllButtonClickEvent);
      // 
      // btnSaveSelected
      // 
      this.btnSaveSelected.Dock = System.Windows.Forms.DockStyle.Fill;
      this.btnSaveSelected.Location = new System.Drawing.Point(289, 5);
      this.btnSaveSelected.Name = "btnSaveSelected";
      this.btnSaveSelected.Size = new System.Drawing.Size(137, 24);
      this.btnSaveSelected.TabIndex = 0;
      this.btnSaveSelected.Text = "Save";
      this.btnSaveSelected.UseVisualStyleBackColor = true;
      this.btnSaveSelected.Click += new System.EventHandler(this.SaveSelectedButtonClickEvent);
      // 
      // lblInfo
      // 
      this.lblInfo.Dock = System.Windows.Forms.DockStyle.Top;
      this.lblInfo.Location = new System.Drawing.Point(3, 3);
      this.lblInfo.Name = "lblInfo";
      this.lblInfo.Size = new System.Drawing.Size(574, 20);
      this.lblInfo.TabIndex = 1;
      this.lblInfo.Text = "Modified scripts to be saved:";

			//
			// lstFiles
			//
			this.lstFiles.CheckOnClick = true;
			this.lstFiles.ColumnWidth = 150;
      this.lstFiles.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lstFiles.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.lstFiles.FormattingEnabled = true;
			this.lstFiles.IntegralHeight = false;
			this.lstFiles.Items.AddRange(new object[] {
            "~1 File #1",
            "~2 File #2",
            "~2 File #2",
            "~2 File #2",
            "~2 File #2",
            "~2 File #2",
            "~2 File #2",
            "~2 File #2",
            "~2 File #2",
            "~2 File #2",
            "~2 File #2",
            "~2 File #2",
            "~2 File #2",
            "~2 File #2"});
			this.lstFiles.Location = new System.Drawing.Point(3, 23);
			this.lstFiles.Name = "lstFiles";
      this.lstFiles.Size = new System.Drawing.Size(574, 143);
			this.lstFiles.TabIndex = 3;
		

      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(580, 201);
			this.Controls.Add(this.lstFiles);
      this.Controls.Add(this.lblInfo);
      this.Controls.Add(this.TableLayoutPanel1);
      this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(800, 2000);
      this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(300, 140);
      this.Name = "SaveModifiedFilesDialog";
      this.Padding = new System.Windows.Forms.Padding(3);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "EditPythonScript - Save files before exit";
      this.TableLayoutPanel1.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    private TableLayoutPanel TableLayoutPanel1;
    private Button btnCloseAll;
    private Button btnSaveSelected;
    private Label lblInfo;
    private CheckedListBox lstFiles;

    private void CloseAllButtonClickEvent(object sender, EventArgs e)
    {
			// Closes with OK without saving anything, so the caller proceeds and the changes are
			// discarded.
			DialogResult = DialogResult.OK;
    }

    private void SaveSelectedButtonClickEvent(object sender, EventArgs e)
    {
      // save selected items
      for (int i = 0; i < lstFiles.Items.Count; i++)
      {
        if (lstFiles.GetItemChecked(i))
        {
          // Row i corresponds to m_files_to_save[i]. The second argument is true when the document
          // has no path yet.
          ScriptDocument doc = m_files_to_save[i];
          Documents.SaveDocument(doc.Id, string.IsNullOrEmpty(doc.FullPath) );
        }
      }
      DialogResult = DialogResult.OK;
    }
  }
}
