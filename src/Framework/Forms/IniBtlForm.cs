/*
 * A dialog that collects the path of a BTL file. The browse button writes the chosen path into the
 * text box through IniBtlFileName. Closing with OK is refused unless the box holds the path of an
 * existing file. The property reads and writes the text box directly, so setting it before the
 * form is shown pre-fills the path.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.CodeDom;

namespace LORREVEX.Framework.Forms
{
  public partial class IniBtlForm : Form
  {
    // --------------------------------------------------------------
    public string IniBtlFileName
    {
      get { return textBoxIniBtlFile.Text; }
      set 
      {
        textBoxIniBtlFile.Text = value;
      }
    }
    // --------------------------------------------------------------
    public IniBtlForm()
    {
      InitializeComponent();
    }
    // --------------------------------------------------------------
    private void buttonSelectBtl_Click(object sender, EventArgs e)
    {     
      // CheckFileExists is off, so the file dialog accepts a name that does not exist yet. The
      // existence check runs later, when the form closes with OK.
      openFileDialog.Multiselect = false;
      openFileDialog.Title = "Select application FlashWare BTL file";
      openFileDialog.Filter = Properties.Resources.FilterFileBTL;
      openFileDialog.CheckFileExists = false;
      openFileDialog.CheckPathExists = true;

      if (openFileDialog.ShowDialog() == DialogResult.OK)
      {
        IniBtlFileName = openFileDialog.FileName;
      }
    }
    // --------------------------------------------------------------
    private void IniBtlForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      
      // Only an OK close is validated. Setting e.Cancel keeps the form open so the path can be
      // corrected; any other result closes the form without checks.
      if (this.DialogResult == DialogResult.OK)
      {
        // Only an exactly empty string is caught here. A name made only of spaces goes on to the
        // File.Exists check, which rejects it.
        if (IniBtlFileName == string.Empty)
        {
          MessageBox.Show(Properties.Resources.NoFileNameMessage,
            "Warning",
            MessageBoxButtons.OK,
            MessageBoxIcon.Warning);
          e.Cancel = true;
          return;
        }

        if (!File.Exists(IniBtlFileName))
        {
          MessageBox.Show(Properties.Resources.FileNotFoundMessage,
            "Warning",
            MessageBoxButtons.OK,
            MessageBoxIcon.Warning);
          e.Cancel = true;
          return;
        }
      }
    }
    // --------------------------------------------------------------
  }
}
