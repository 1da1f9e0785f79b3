/*
 * Shows a dialog of option pages hosted in one OptionsBaseControl, working on options stored as a
 * setup string. SetupOptionsDialog turns that string into an OptionsData of the requested type,
 * runs the InitializeDialog hook, and then binds the data to the pages. OK writes the data back
 * into the string, and Cancel leaves it as it was. Callers read the result through Setup after
 * ShowDialog returns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LORREVEX.Framework.Forms;

namespace LORREVEX.Framework.Options
{
	public class OptionsDialog : LORREVEXForm
	{
		private readonly GeneralOptionsControl generalOptionsControl = new GeneralOptionsControl();
		private readonly LoggerOptionsControl loggerOptionsControl = new LoggerOptionsControl();
		/// <summary>
		/// This is not set where it is declared because the second constructor builds it with a
		/// remoting name.
		/// </summary>
		private readonly RemotingOptionsControl remotingOptionsControl;
		private readonly ScriptOptionsControl scriptOptionsControl = new ScriptOptionsControl();
		private readonly ReportOptionsControl reportOptionsControl = new ReportOptionsControl();
		private readonly VisualizationOptionsControl visualizationOptionsControl = new VisualizationOptionsControl();
		private readonly StatusLightOptionsControl statusLightOptionsControl = new StatusLightOptionsControl();

		/// <summary>
		/// Stays empty when the parameterless constructor is used.
		/// </summary>
		private string setup = String.Empty;

		protected readonly MainForm MainForm;

		private OptionsBaseControl optionsBaseControl;

		private IContainer components = null;

		/// <summary>
		/// With this constructor MainForm stays null, and the report page is always added.
		/// </summary>
		public OptionsDialog()
		{
			remotingOptionsControl = new RemotingOptionsControl();
			InitializeComponent();
			// These must come after InitializeComponent, because optionsBaseControl is only
			// created there.
			CancelButton = optionsBaseControl.CancelButton;
			AcceptButton = optionsBaseControl.OkButton;
			optionsBaseControl.AddOptionsControl(generalOptionsControl);
			optionsBaseControl.AddOptionsControl(loggerOptionsControl);
			optionsBaseControl.AddOptionsControl(scriptOptionsControl);
			optionsBaseControl.AddOptionsControl(visualizationOptionsControl);
			optionsBaseControl.AddOptionsControl(statusLightOptionsControl);
			optionsBaseControl.AddOptionsControl(reportOptionsControl);
			optionsBaseControl.AddOptionsControl(remotingOptionsControl);
		}

		public OptionsDialog(MainForm mainForm, string setup)
		{
			// The remoting name is "LORREVEX." plus the assembly title, plus ".<instance>" when an
			// instance is set. For example, title "Monitor" with instance "2" gives
			// "LORREVEX.Monitor.2".
			remotingOptionsControl =
				new RemotingOptionsControl(
					String.Format("LORREVEX.{0}", (String.IsNullOrEmpty(mainForm.Program.Instance)) ? mainForm.AssemblyTitle : mainForm.AssemblyTitle + "." + mainForm.Program.Instance));
			this.setup = setup;
			MainForm = mainForm;
			InitializeComponent();
			CancelButton = optionsBaseControl.CancelButton;
			AcceptButton = optionsBaseControl.OkButton;
			optionsBaseControl.AddOptionsControl(generalOptionsControl);
			optionsBaseControl.AddOptionsControl(loggerOptionsControl);
			optionsBaseControl.AddOptionsControl(scriptOptionsControl);
			optionsBaseControl.AddOptionsControl(visualizationOptionsControl);
			optionsBaseControl.AddOptionsControl(statusLightOptionsControl);
			// The report page is added only when the main form has report data.
			if (mainForm.HasReportData)
            {
                optionsBaseControl.AddOptionsControl(reportOptionsControl);
            }
			optionsBaseControl.AddOptionsControl(remotingOptionsControl);
		}

		/// <summary>
		/// Stays null until LoadData runs. The OK handler calls SaveToString on it, so
		/// SetupOptionsDialog must run before the dialog is shown.
		/// </summary>
		public OptionsData OptionsData { get; protected set; }

		/// <summary>
		/// Returns the string given to the constructor until OK is pressed, and the saved options
		/// after that.
		/// </summary>
		public String Setup
		{
			get
			{
				return setup;
			}
		}

		private void OptionsBaseControlCancelClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void OptionsBaseControlOkClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			// The setup string is replaced only here, so after Cancel, Setup still returns the
			// input.
			setup = OptionsData.SaveToString();
			Close();
		}

		protected void LoadData(Type optionsType)
		{
			// LoadFromString gets the setup string and the type, and the result is cast to
			// OptionsData.
			OptionsData = (OptionsData)OptionsBase.LoadFromString(Setup, optionsType);
		}

		protected void SetBinding()
		{
			optionsBaseControl.SetBinding(OptionsData);
		}

		public DialogResult ShowOptionsDialog(Type optionsType)
		{
			SetupOptionsDialog(optionsType);
			return ShowDialog();
		}

		/// <summary>
		/// The order matters: InitializeDialog can use the loaded OptionsData and add pages before
		/// SetBinding connects everything.
		/// </summary>
		public void SetupOptionsDialog(Type optionsType)
		{
			LoadData(optionsType);
			InitializeDialog();
			SetBinding();
		}

		/// <summary>
		/// An empty hook that derived dialogs can override to add pages or tree nodes before
		/// binding.
		/// </summary>
		public virtual void InitializeDialog()
		{
		}

		/// <summary>
		/// Pages added through this method start hidden.
		/// </summary>
		protected void AddOptionsControl(ScrollableControl optionsControl)
        {
            optionsControl.Visible = false;
            optionsBaseControl.AddOptionsControl(optionsControl);
        }

		public void AddTreeNode(TreeNode treeNode)
        {
            optionsBaseControl.AddTreeNode(treeNode);
        }

		public Control.ControlCollection GetOptionBaseControl()
        {
            return optionsBaseControl.GetOptionsControls();
        }

		public TreeNode GetTree()
        {
            return optionsBaseControl.GetTree();
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates optionsBaseControl and connects its OK and Cancel events to the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			optionsBaseControl = new OptionsBaseControl();
			SuspendLayout();
			optionsBaseControl.Dock = DockStyle.Fill;
			optionsBaseControl.Location = new Point(0, 0);
			optionsBaseControl.Name = "optionsBaseControl";
			optionsBaseControl.Size = new Size(624, 442);
			optionsBaseControl.TabIndex = 0;
			optionsBaseControl.CancelClick += (OptionsBaseControlCancelClick);
			optionsBaseControl.OkClick += (OptionsBaseControlOkClick);
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(624, 442);
			Controls.Add(optionsBaseControl);
			Name = "OptionsDialog";
			ShowIcon = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Options";
			ResumeLayout(false);
		}
	}
}
