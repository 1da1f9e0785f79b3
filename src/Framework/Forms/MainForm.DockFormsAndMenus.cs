/*
 * Registers docked child forms, restores and saves their dock layout, saves and loads option
 * presets, and handles the main menu and form closing. Forms enter LORREVEXForms through the
 * AddDockForm overloads, which reject duplicate persist strings and card default names. That
 * uniqueness lets GetContentFromPersistString map each entry of a saved layout back to one form
 * when LoadDockContent replays the XML. Saving runs UpdateOptions so each form writes its state
 * into Options, then FillLayoutOptions captures window bounds and the dock XML before Options is
 * serialized. Closing, the Load command and the Options dialog share the same changed-options
 * prompt, and most menu handlers log exceptions instead of letting them escape.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Text;
using System.Management;
using System.Windows.Forms;
using LORREVEX.Framework.Options;
using WeifenLuo.WinFormsUI.Docking;
using System.Drawing;

namespace LORREVEX.Framework.Forms
{
	public partial class MainForm : LORREVEXForm
	{
        /// <summary>
        /// Resets the layout by moving every non-modal DockForm into the document area and hiding
        /// it; other registered forms are just hidden. The dock panel stays hidden while the forms
        /// are moved and is shown again at the end.
        /// </summary>
        private void OnResetWindowPositionsClick(object sender, EventArgs e)
		{
            try
            {
                dockPanel.Hide();

                // If several panes are in Document state, the loop keeps the last one found; with
                // none, the null value selects the DockState.Document branch below.
                DockPane cardDockPane = null;
                foreach (DockPane p in dockPanel.Panes)
                {
                    if (p.DockState == DockState.Document)
                    {
                        cardDockPane = p;
                    }
                }

                foreach (LORREVEXForm lorrevexForm in LORREVEXForms)
                {
                    if (typeof(DockForm).IsAssignableFrom(lorrevexForm.GetType()))
                    {
                        DockForm dockForm = (DockForm)lorrevexForm;
                        // Forms shown modally from the Tools menu are left out, matching
                        // GetContentFromPersistString, which never returns them for a docked
                        // layout.
                        if (!dockForm.ShowModalFromToolsMenu)
                        {
                            if (cardDockPane != null)
                            {
                                // Show followed by Hide places the form as a tab in the chosen
                                // pane without leaving it visible.
                                dockForm.Show(cardDockPane, null);
                                dockForm.Hide();
                            }
                            else
                            {
                                dockForm.Show(dockPanel, DockState.Document);
                                dockForm.Hide();
                            }
                        }
                    }
                    else
                    {
                        lorrevexForm.Hide();
                    }
                }

                dockPanel.Show();
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.Debug, ex.StackTrace);
            }
		}

        /// <summary>
        /// Opens a new maximized Designer for the UserScreen held in the clicked item's Tag; a
        /// sender that is not a ToolStripMenuItem, or a Tag that is not a UserScreen, does nothing.
        /// Each click creates another Designer, and each one is kept in the designers list.
        /// </summary>
        private void DesignerToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
                if (toolStripMenuItem != null)
                {
                    UserScreen userScreen = toolStripMenuItem.Tag as UserScreen;
                    if (userScreen != null)
                    {
                        Designer designer = new Designer(Logger, userScreen, toolStripMenuItem, ScriptEngine, DesignerUserControls.ToArray());
                        // Matches TopMost to the main form so the designer is neither hidden
                        // behind it nor left above it.
                        if (designer.TopMost != this.TopMost)
                        {
                            designer.TopMost = this.TopMost;
                        }
                        designer.WindowState = FormWindowState.Maximized;
                        designer.Show();
                        designers.Add(designer);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.Debug, ex.StackTrace);
            }
        }

        /// <summary>
        /// Registers a form with the card default-name check turned on; a null form is ignored.
        /// </summary>
        protected void AddDockForm(LORREVEXForm lorrevexForm)
        {
            if (lorrevexForm != null) AddDockForm(lorrevexForm, true);
        }

        /// <summary>
        /// Adds the form to LORREVEXForms unless it is null or already present, in which case the
        /// call does nothing. Before adding, a DockForm's persist string must differ from every
        /// registered DockForm's, and, when checkCardName is true, a Card's non-empty default name
        /// must differ from every registered Card's. A clash throws and leaves the list unchanged.
        /// </summary>
        protected void AddDockForm(LORREVEXForm lorrevexForm, bool checkCardName)
        {
            if (lorrevexForm != null)
            {
                if (!this.LORREVEXForms.Contains(lorrevexForm))
                {
                    if (typeof(DockForm).IsAssignableFrom(lorrevexForm.GetType()))
                    {
                        // Unique persist strings let GetContentFromPersistString map a saved
                        // layout entry to exactly one form; with two equal strings the first match
                        // in the list would win.
                        string persistString = ((DockForm)lorrevexForm).GetPersistString();
                        foreach (LORREVEXForm lorrevexFormInList in this.LORREVEXForms)
                        {
                            if (typeof(DockForm).IsAssignableFrom(lorrevexFormInList.GetType()))
                            {
                                string persistStringInList = ((DockForm)lorrevexFormInList).GetPersistString();
                                if (persistString == persistStringInList) throw new Exception("Duplicate persist string defined");
                            }
                        }
                    }
                    if (checkCardName)
                    {
                        if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
                        {
                            Card card = (Card)lorrevexForm;
                            // A Card with a null CardParameter or an empty default name skips the
                            // name check and can be added alongside any other card.
                            if (card.CardParameter != null)
                            {
                                string defaultCardName = card.CardParameter.DefaultName;
                                if (defaultCardName != string.Empty)
                                {
                                    foreach (LORREVEXForm lorrevexFormInList in this.LORREVEXForms)
                                    {
                                        if (typeof(Card).IsAssignableFrom(lorrevexFormInList.GetType()))
                                        {
                                            Card cardInList = (Card)lorrevexFormInList;
                                            if (cardInList.CardParameter != null)
                                            {
                                                string defaultCardNameInList = cardInList.CardParameter.DefaultName;
                                                // Registered cards with empty default names are
                                                // skipped as well, so only two equal non-empty names
                                                // clash; for example two cards both named "Axis"
                                                // make the second registration throw.
                                                if (defaultCardNameInList != string.Empty)
                                                {
                                                    if (defaultCardName == defaultCardNameInList) throw new Exception("Duplicate default card name defined");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    this.LORREVEXForms.Add(lorrevexForm);
                }
            }
        }

        /// <summary>
        /// Registers the form and binds the menu item to it, with the card default-name check
        /// turned on.
        /// </summary>
        protected void AddDockForm(LORREVEXForm lorrevexForm, ToolStripItem menuItem)
        {
            if (lorrevexForm != null) AddDockForm(lorrevexForm, menuItem, true);
        }

        /// <summary>
        /// Registration runs first, so a duplicate throws before the menu item is touched. The
        /// item's Tag then holds the form for DockFormToolStripMenuItemClick, its text copies the
        /// form's Text, and the form keeps a back reference in MainMenuItem. Each call attaches
        /// another Click handler, so binding the same item twice makes one click run the handler
        /// twice.
        /// </summary>
        protected void AddDockForm(LORREVEXForm lorrevexForm, ToolStripItem menuItem, bool checkCardName)
        {
            if (lorrevexForm != null)
            {
                AddDockForm(lorrevexForm, checkCardName);
                menuItem.Tag = lorrevexForm;
                menuItem.Click += new EventHandler(DockFormToolStripMenuItemClick);
                menuItem.Text = lorrevexForm.Text;
                lorrevexForm.MainMenuItem = menuItem;
            }
        }

        /// <summary>
        /// Same binding as the overload above, but the menu text comes from the caller instead of
        /// the form's Text; the card default-name check is on.
        /// </summary>
        protected void AddDockForm(LORREVEXForm dockForm, ToolStripItem menuItem, string menuText)
        {
            if (dockForm != null) AddDockForm(dockForm, menuItem, menuText, true);
        }

        /// <summary>
        /// Registers first, so a duplicate throws before the menu item changes; then sets the Tag,
        /// the Click handler and the caller's text.
        /// </summary>
        protected void AddDockForm(LORREVEXForm dockForm, ToolStripItem menuItem, string menuText, bool checkCardName)
        {
            if (dockForm != null)
            {
                AddDockForm(dockForm, checkCardName);
                menuItem.Tag = dockForm;
                menuItem.Click += new EventHandler(DockFormToolStripMenuItemClick);
                menuItem.Text = menuText;
            }
        }

        /// <summary>
        /// Replays a dock layout XML string into dockPanel; an empty string leaves the current
        /// layout alone. Each persist string in the XML is resolved through
        /// GetContentFromPersistString, and afterwards floating windows are pulled back onto the
        /// current screen. Any failure is logged and not rethrown.
        /// </summary>
        private void LoadDockContent(string dockContent)
        {
            if (dockContent != string.Empty)
            {
                try
                {
                    MemoryStream ms = new MemoryStream();
                    StreamWriter sw = new StreamWriter(ms);
                    sw.Write(dockContent);
                    // Flushing pushes the buffered text into the memory stream and the Seek below
                    // rewinds it, so LoadFromXml reads from the start; without either step the
                    // panel would find no data.
                    sw.Flush();
                    DeserializeDockContent deserializeDockContent = new DeserializeDockContent(this.GetContentFromPersistString);
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    this.dockPanel.LoadFromXml(ms, deserializeDockContent);
                    ms.Close();
                    sw.Close();
                    // A layout saved on a larger or multi-monitor desktop can place float windows
                    // off screen, so each one is clamped by AdjustBounds.
                    foreach(FloatWindow f in this.dockPanel.FloatWindows)
                    {
                        MainForm.AdjustBounds(f);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                    Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Clamps the saved main form bounds to SystemInformation.VirtualScreen. Only the top-left
        /// corner is tested: if it lies beyond the right or bottom edge, or left of or above the
        /// screen's origin, it moves to (50, 50). Then each dimension larger than the screen is cut
        /// to the screen's. Example with a 1920x1080 virtual screen at (0,0): location (2500, 100)
        /// becomes (50, 50) and size 2560x900 becomes 1920x900, while a window at (1800, 50) of
        /// width 800 stays, as its corner is inside.
        /// </summary>
        private static void AdjustBounds(MainFormLayout mainFormLayout)
        {   // adjust if screen resolution decreased
            Rectangle r = SystemInformation.VirtualScreen;
            if (mainFormLayout.Location.X > (r.X + r.Width) || mainFormLayout.Location.Y > (r.Y + r.Height))
                mainFormLayout.Location = new MainFormLayout.PointInt(50, 50);
            if (mainFormLayout.Location.X < r.X || mainFormLayout.Location.Y < r.Y)
                mainFormLayout.Location = new MainFormLayout.PointInt(50, 50);
            if (mainFormLayout.Size.Width > r.Width)
                mainFormLayout.Size = new MainFormLayout.SizeInt(r.Width, mainFormLayout.Size.Height);
            if (mainFormLayout.Size.Height > r.Height)
                mainFormLayout.Size = new MainFormLayout.SizeInt(mainFormLayout.Size.Width, r.Height);
        }

        /// <summary>
        /// Same clamping as the MainFormLayout overload, applied to a live FloatWindow with Point
        /// and Size instead of the layout's own types.
        /// </summary>
        private static void AdjustBounds(FloatWindow floatWindow)
        {   // adjust if screen resolution decreased
            Rectangle r = SystemInformation.VirtualScreen;
            if (floatWindow.Location.X > (r.X + r.Width) || floatWindow.Location.Y > (r.Y + r.Height))
                floatWindow.Location = new Point(50, 50);
            if (floatWindow.Location.X < r.X || floatWindow.Location.Y < r.Y)
                floatWindow.Location = new Point(50, 50);
            if (floatWindow.Size.Width > r.Width)
                floatWindow.Size = new Size(r.Width, floatWindow.Size.Height);
            if (floatWindow.Size.Height > r.Height)
                floatWindow.Size = new Size(floatWindow.Size.Width, r.Height);
        }

        /// <summary>
        /// Resets Options to defaults, then loads the file; if the load throws, the exception is
        /// dropped and Options stays at those defaults with the application title set.
        /// </summary>
        private void LoadOptionsFromFile(string loadOptionsFileName)
        {
            try
            {
                ClearOptions();
                Options = (OptionsData)OptionsBase.LoadFromFile(loadOptionsFileName, this.Program.OptionsType);
            }
            catch
            {
            }
        }

        /// <summary>
        /// String counterpart of LoadOptionsFromFile, with the same reset-first behavior and the
        /// same dropped exceptions.
        /// </summary>
        protected void LoadOptionsFromString(string content)
        {
            try
            {
                ClearOptions();
                Options = (OptionsData)OptionsBase.LoadFromString(content, this.Program.OptionsType);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates a fresh Options instance through the public parameterless constructor of
        /// Program.OptionsType; if that type has none, GetConstructor returns null and the Invoke
        /// call throws a NullReferenceException. The title is then set from AssemblyTitle.
        /// </summary>
        private void ClearOptions()
        {
            Options = (OptionsData)this.Program.OptionsType.GetConstructor(new Type[] { }).Invoke(new object[] { });
            Options.GeneralOptions.ApplicationTitle = AssemblyTitle;
        }

        /// <summary>
        /// Shows messages at Warning level or above in the status strip, while lower levels change
        /// nothing. The comparisons cast LogLevel to int, so they rely on the enum values rising
        /// with severity. Errors also store the text in lastError and paint the strip SandyBrown.
        /// </summary>
        private void OnLog(LogLevel logLevel, string message)
		{
			if ((int)logLevel >= (int)LogLevel.Error)
			{
                lastError = message;
				toolStripStatusLabel.Text = message;
				statusStrip.Visible = true;
				this.statusStrip.BackColor = Color.SandyBrown;
				this.statusStrip.SendToBack();
				this.toolStripStatusLabel.BackColor = Color.SandyBrown;
				this.AdjustStatusLabel();
                this.AdjustDockPanelSize();
			}
			else if ((int)logLevel >= (int)LogLevel.Warning)
			{
				toolStripStatusLabel.Text = message;
				statusStrip.Visible = true;
				// A warning paints Khaki only when the strip is not already SandyBrown, so an
				// earlier error keeps its color while its text is replaced by the warning.
				if (this.statusStrip.BackColor != Color.SandyBrown)
				{
					this.statusStrip.BackColor = Color.Khaki;
					this.toolStripStatusLabel.BackColor = Color.Khaki;
				}
				this.statusStrip.SendToBack();
				this.AdjustStatusLabel();
                this.AdjustDockPanelSize();
			}
		}

		/// <summary>
		/// Keeps the label 40 pixels narrower than the strip's client area; it runs after each
		/// status update in OnLog.
		/// </summary>
		private void AdjustStatusLabel()
		{
			this.toolStripStatusLabel.Width = this.statusStrip.ClientSize.Width - 40;
		}

        /// <summary>
        /// Callback handed to LoadFromXml that returns the registered DockForm whose
        /// GetPersistString equals the saved string. Forms shown modally from the Tools menu, and
        /// strings with no match, yield null, so no form is supplied for that entry; an exception
        /// is logged and also yields null.
        /// </summary>
        private IDockContent GetContentFromPersistString(string persistString)
        {
            try
            {
                foreach (LORREVEXForm lorrevexForm in this.LORREVEXForms)
                {
                    if (typeof(DockForm).IsAssignableFrom(lorrevexForm.GetType()))
                    {
                        DockForm dockForm = (DockForm)lorrevexForm;
                        if (persistString == dockForm.GetPersistString())
                        {
                            if (!dockForm.ShowModalFromToolsMenu) return dockForm;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Saves to the default file without changing currentPreset or the title;
        /// MainFormFormClosing calls it on every completed close.
        /// </summary>
        private void SavePreset()
        {
            SavePreset(GetDefaultFileName(), false);
        }

        /// <summary>
        /// Serializes the current dock layout as UTF-16 XML into memory, rewinds the stream and
        /// reads it back as a string. FillLayoutOptions stores this string in the options, and
        /// LoadDockContent accepts the same kind of string.
        /// </summary>
        private string DockContentToString()
        {
            MemoryStream ms = new MemoryStream();
            this.dockPanel.SaveAsXml(ms, System.Text.UnicodeEncoding.Unicode, true);
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            System.IO.StreamReader sr = new System.IO.StreamReader(ms);
            string result = sr.ReadToEnd();
            sr.Close();
            ms.Close();
            return result;
        }

		/// <summary>
		/// A lock on project changes cancels every close. Otherwise, for a non-embedded form,
		/// hiding on exit or declining the COM warning cancels it, and then unsaved options are
		/// offered for saving. Only when the close goes ahead are the script stopped, the default
		/// preset saved and the forms deinitialized, each failure being logged so the next step
		/// still runs.
		/// </summary>
		private void MainFormFormClosing(object sender, FormClosingEventArgs e)
		{
            if (this.lockProjectChangesAndExit)
            {
                e.Cancel = true;
            }
            else
            {
                // Embedded forms skip the hide-on-exit rule, the COM warning and the save prompt,
                // but still run the shutdown steps below.
                if (!IsEmbedded)
                {
                    // Hiding and cancelling keeps the form and process alive and skips the
                    // shutdown steps below.
                    if (Program.HideOnExit)
                    {
                        e.Cancel = true;
                        this.Hide();
                        return;
                    }
                    else
                    {
                        if (!Program.CanClose)
                        {
                            if (MessageBox.Show("Warning!" + Environment.NewLine + Environment.NewLine + "The program was started as a COM/DCOM server. If You close the program the host program can fail.", "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
                            {
                                e.Cancel = true;
                                return;
                            }
                        }
                    }
                    // onlyLayoutChanged picks the wording. Cancel stops the close, Yes saves to
                    // the current preset (or asks for a file when there is none), and No closes
                    // without saving it.
                    if (!ignoreChanges && !Program.IsEmbeddedTool)
                    {
                        CheckOptionsChanged();
                        if (optionsChanged)
                        {
                            switch (MessageBox.Show((onlyLayoutChanged ? "The Layout was" : "The Options were") + " changed. Save changes to " + currentPreset + "?", "Options changed", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                            {
                                case DialogResult.Cancel:
                                    e.Cancel = true;
                                    return;
                                case DialogResult.Yes:
                                    TrySaveCurrentPreset();
                                    break;
                                case DialogResult.No:
                                    break;
                            }
                        }
                    }
                }
                this.ScriptEngine.TryStopScript();
                try
                {
                    // The default preset is saved on every completed close, whatever the answer to
                    // the prompt above.
                    SavePreset();
                }
                catch (Exception x)
                {
                    Logger.Log(GetType().ToString(), LogLevel.Error, x);
                    Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, x.StackTrace);
                }
                try
                {
                    DeinitializeMainForm();
                }
                catch (Exception x)
                {
                    Logger.Log(GetType().ToString(), LogLevel.Error, x);
                    Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, x.StackTrace);
                }
            }
		}

        /// <summary>
        /// Asks each registered form to write its state into Options, passing withLayout through
        /// unchanged; it runs before every serialization of Options in this class.
        /// </summary>
        protected virtual void UpdateOptions(bool withLayout)
        {
            for(int i = 0; i < this.LORREVEXForms.Count; i++)
            {
                this.LORREVEXForms[i].UpdateOptions(withLayout);
            }
        }

        /// <summary>
        /// Overridable shutdown step, called last while closing; the base version only
        /// deinitializes the forms.
        /// </summary>
        protected virtual void DeinitializeMainForm()
        {
            this.DeinitializeForms();
        }

		private void OptionsToolStripMenuItemClick(object sender, EventArgs e)
		{
            try
            {
                ShowOptions();
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
		}

        /// <summary>
        /// Builds the dialog from Program.OptionsDialogType, which needs a public constructor
        /// taking (MainForm, string), and hands it the current setup string. On OK the edited setup
        /// is loaded under the preset name captured beforehand, and lastLoadedOptions is set to the
        /// setup from before the dialog, not to the edited one. A non-embedded tool then offers to
        /// save if options changed; the prompt has no Cancel because the new setup is already
        /// applied.
        /// </summary>
        private void ShowOptions()
        {
            string lastPreset = currentPreset;
            string setup = this.GetSetup();
            ConstructorInfo constructor = this.Program.OptionsDialogType.GetConstructor(new Type[] { typeof(MainForm), typeof(string) });
            OptionsDialog optionsDialog = (OptionsDialog)constructor.Invoke(new object[] { this, setup });
            if (optionsDialog.TopMost != TopMost)
            {
                optionsDialog.TopMost = TopMost;
            }
            if (optionsDialog.ShowOptionsDialog(this.Program.OptionsType) == DialogResult.OK)
            {
                ClearLastError();
                LoadPresetFromString(optionsDialog.Setup, lastPreset);
                lastLoadedOptions = setup;
                if (!this.Program.IsEmbeddedTool)
                {
                    this.CheckOptionsChanged();
                    if (this.optionsChanged)
                    {
                        if (MessageBox.Show((onlyLayoutChanged ? "The Layout was" : "The Options were") + " changed. Save changes to " + currentPreset + "?", "Options changed", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            TrySaveCurrentPreset();
                        }
                    }
                }
            }
        }

		private void SaveToolStripMenuItemClick(object sender, EventArgs e)
		{
			TrySaveCurrentPreset();
		}

        /// <summary>
        /// Asks for a file name; only OK saves the preset, makes that file the current preset and
        /// calls AdjustLastLoadedOptions.
        /// </summary>
        private void TrySave()
        {
            try
            {
                if (saveProjectDialog.ShowDialog() == DialogResult.OK)
			    {
				    SavePreset(saveProjectDialog.FileName, true);
                    this.AdjustLastLoadedOptions();
			    }
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
        }

        /// <summary>
        /// Saves to currentPreset when one is set; when currentPreset is empty it falls back to the
        /// file dialog in TrySave. Errors are logged.
        /// </summary>
        private void TrySaveCurrentPreset()
        {
            try
            {
                if (currentPreset != string.Empty)
                {
                    SavePreset(currentPreset, true);
                    this.AdjustLastLoadedOptions();
                }
                else
                {
                    TrySave();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
        }

		/// <summary>
		/// Offers to save changed options first: Cancel aborts the load, Yes saves and continues,
		/// No continues. The title is set each time because openProjectDialog is shared with the
		/// import command.
		/// </summary>
		private void LoadToolStripMenuItemClick(object sender, EventArgs e)
		{
            try
            {
                this.CheckOptionsChanged();
                if (this.optionsChanged)
                {
                    switch (MessageBox.Show((onlyLayoutChanged ? "The Layout was" : "The Options were") + " changed. Save changes to " + currentPreset + "?", "Options changed", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                    {
                        case DialogResult.Cancel:
                            return;
                        case DialogResult.Yes:
                            TrySaveCurrentPreset();
                            break;
                        case DialogResult.No:
                            break;
                    }

                }
                this.openProjectDialog.Title = "Load project";
                if (openProjectDialog.ShowDialog() == DialogResult.OK)
                {
                    string fileName = this.openProjectDialog.FileName;
                    this.LoadPresetFromFile(fileName, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
		}

        /// <summary>
        /// Uses the same open dialog as the Load command but passes the chosen file to
        /// LoadDockContentFromFile instead of loading the whole preset.
        /// </summary>
        private void ImportToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                this.openProjectDialog.Title = "Import window positions from project";
                if (openProjectDialog.ShowDialog() == DialogResult.OK)
                {
                    string fileName = this.openProjectDialog.FileName;
                    this.LoadDockContentFromFile(fileName);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
        }

		private void ExitToolStripMenuItemClick(object sender, EventArgs e)
		{
            try
            {
                // Close goes through MainFormFormClosing, so the lock, hide-on-exit and save
                // prompt still apply.
                this.Close();
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
		}

		private void HideAll()
		{
			foreach (LORREVEXForm lorrevexForm in this.LORREVEXForms)
			{
				// DockForms are hidden through the DockForm type, so a Hide declared on DockForm
				// is the one that runs; other forms use the Form method.
				if (typeof(DockForm).IsAssignableFrom(lorrevexForm.GetType()))
				{
					((DockForm)lorrevexForm).Hide();
				}
				else
				{
					lorrevexForm.Hide();
				}
			}
		}

		private void AboutToolStripMenuItemClick(object sender, EventArgs e)
		{
            try
            {
                AboutBox aboutBox = new AboutBox(this.Program);
                aboutBox.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
		}

		/// <summary>
		/// Writes four gzip-compressed libraries from RunTimeResource into DataPath when they are
		/// missing. Each goes through TryCreateFileFromResource, which swallows its own errors, so
		/// one failure does not stop the others. COM registration calls this before registering.
		/// </summary>
		private void InitFastReportRunTime()
		{
			try
			{
                TryCreateFileFromResource("FastReport.Bars.dll", LORREVEX.RunTime.RunTimeResource.FastReport_Bars);
                TryCreateFileFromResource("FastReport.Editor.dll", LORREVEX.RunTime.RunTimeResource.FastReport_Editor);
                TryCreateFileFromResource("FastReport.dll", LORREVEX.RunTime.RunTimeResource.FastReport);
                TryCreateFileFromResource("System.Windows.Forms.DataVisualization.dll", LORREVEX.RunTime.RunTimeResource.System_Windows_Forms_DataVisualization);
			}
			catch (Exception ex)
			{
				Logger.Log(GetType().ToString(), LogLevel.Error, ex);
				Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
			}
		}

		/// <summary>
		/// GZip-compresses raw into a new array. leaveOpen is true so that disposing the
		/// GZipStream, which writes the remaining data and the footer, does not close memory before
		/// ToArray reads it; reading memory inside the inner using would give an incomplete stream.
		/// </summary>
		public static byte[] Compress(byte[] raw)
		{
			using (MemoryStream memory = new MemoryStream())
			{
				using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(memory,
					System.IO.Compression.CompressionMode.Compress, true))
				{
					gzip.Write(raw, 0, raw.Length);
				}
				return memory.ToArray();
			}
		}

		/// <summary>
		/// Inflates a gzip byte array by reading chunks of up to 4096 bytes until Read returns 0.
		/// Read may return fewer bytes than requested before the end, which the loop tolerates
		/// because it only stops on 0; for 10000 decompressed bytes the memory stream ends up
		/// holding all 10000.
		/// </summary>
		private static byte[] Decompress(byte[] gzip)
		{
			using (System.IO.Compression.GZipStream stream = new System.IO.Compression.GZipStream(new MemoryStream(gzip),
				System.IO.Compression.CompressionMode.Decompress))
			{
				const int size = 4096;
				byte[] buffer = new byte[size];
				using (MemoryStream memory = new MemoryStream())
				{
					int count = 0;
					do
					{
						count = stream.Read(buffer, 0, size);
						if (count > 0)
						{
							memory.Write(buffer, 0, count);
						}
					}
					while (count > 0);
					return memory.ToArray();
				}
			}
		}

		/// <summary>
		/// Writes the decompressed buffer to DataPath\fileName only when no file of that name
		/// exists, so an existing file is never replaced. Any error, such as corrupt data or a
		/// missing directory, is swallowed.
		/// </summary>
		protected void TryCreateFileFromResource(string fileName, byte[] buffer)
		{
			try
			{
				fileName = this.Program.DataPath + @"\" + fileName;
				if (!File.Exists(fileName))
				{
					byte[] content = Decompress(buffer);
					Stream fileStream = File.Create(fileName);
					fileStream.Write(content, 0, content.GetLength(0));
					fileStream.Close();
				}
			}
			catch
			{
			}
		}

        /// <summary>
        /// Writes Program.Help to DataPath\&lt;AssemblyTitle&gt;.chm on every call, replacing any
        /// existing file, then opens it through the shell with Process.Start. If the write fails,
        /// the error is ignored and the start still runs on whatever file is there.
        /// </summary>
        public virtual void ContentToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                string fileName = this.Program.DataPath + @"\" + AssemblyTitle + ".chm";
                try
                {
                    Stream fileStream = File.Create(fileName);
                    fileStream.Write(this.Program.Help, 0, this.Program.Help.GetLength(0));
                    fileStream.Close();
                }
                catch
                {
                }
                System.Diagnostics.Process.Start(fileName);
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
        }

		private void ClearToolStripMenuItemClick(object sender, EventArgs e)
		{
            try
            {
                ClearLastError();
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.Debug, ex.StackTrace);
            }
		}

		private void CloseAllToolStripMenuItemClick(object sender, EventArgs e)
		{
            try
            {
                // Hides all forms without removing any of them from LORREVEXForms.
                this.HideAll();
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
		}

		private void ScriptToolStripMenuItemClick(object sender, EventArgs e)
		{
            try
            {
                this.ScriptEngine.Show(this.dockPanel);
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
		}

        /// <summary>
        /// Copies the main form's state into Options.MainFormLayout before saving. A minimized
        /// window is recorded as Normal so it does not reopen minimized, and location and size are
        /// taken only in Normal state, so a maximized window keeps the bounds stored earlier.
        /// Embedded forms record only the dock layout.
        /// </summary>
        private void FillLayoutOptions()
        {
            if (!IsEmbedded)
            {
                this.Options.MainFormLayout.WindowState = (this.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : this.WindowState);
                if (this.WindowState == FormWindowState.Normal)
                {
                    this.Options.MainFormLayout.Location = new MainFormLayout.PointInt(Location.X, Location.Y);
                    this.Options.MainFormLayout.Size = new MainFormLayout.SizeInt(Size.Width, Size.Height);
                }
                this.Options.MainFormLayout.ShowMainMenu = showMainMenuToolStripMenuItem.Checked;
            }
            this.Options.MainFormLayout.DockContent = this.DockContentToString();
        }

		private void ScriptRunToolStripMenuItemClick(object sender, EventArgs e)
		{
            try
            {
                // TryStartAutoSave runs before the script starts.
                TryStartAutoSave();
                ScriptEngine.RunScriptFromMainMenu();
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
		}

		private void ScriptStopToolStripMenuItemClick(object sender, EventArgs e)
		{
            try
            {
                this.ScriptEngine.TryStopScript();
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
		}

        /// <summary>
        /// Expects sender to be a ToolStripMenuItem whose Tag was set by AddDockForm; any other
        /// sender makes the cast throw, and the catch logs it. A tagged form that is not a DockForm
        /// is not shown.
        /// </summary>
        private void DockFormToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                LORREVEXForm lorrevexForm = (LORREVEXForm)((ToolStripMenuItem)sender).Tag;
                if (typeof(DockForm).IsAssignableFrom(lorrevexForm.GetType()))
                {
                    DockForm dockForm = (DockForm)lorrevexForm;
                    // An embedded form is first taken back out: hidden, reparented to the desktop
                    // window, and given back its stored border style, location and size, with both
                    // embed flags cleared.
                    if (dockForm.IsEmbedded)
                    {
                        dockForm.Hide();
                        dockForm.ParentWindow = LORREVEXForm.GetDesktopWindow();
                        dockForm.FormBorderStyle = dockForm.OldFormBorderStyle;
                        dockForm.Location = dockForm.OldLocation;
                        dockForm.Size = dockForm.OldSize;
                        dockForm.IsEmbedded = false;
                        dockForm.IsDockFull = false;
                    }
                    // Tools-menu forms are undocked and run as modal dialogs; the rest are shown
                    // in the dock panel, or as floating windows when the panel is disabled.
                    if (dockForm.ShowModalFromToolsMenu)
                    {
                        dockForm.Hide();
                        dockForm.UnDock();
                        dockForm.ShowDialog();
                    }
                    else
                    {
                        if (this.dockPanel.Enabled)
                        {
                            dockForm.Show(this.dockPanel);
                        }
                        else
                        {
                            dockForm.Show(dockPanel, DockState.Float);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.Debug, ex.StackTrace);
            }
        }
        
		private void LoadToolStripMenuItem1Click(object sender, EventArgs e)
		{
            try
            {
                ScriptEngine.LoadScript();
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
		}

		private void SaveToolStripMenuItem1Click(object sender, EventArgs e)
		{
            try
            {
                ScriptEngine.SaveScript();
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
            }
		}

        /// <summary>
        /// Refreshes the menu for the current test mode, then pushes userLevel and TestMode to
        /// every registered DockForm; other form types are not updated.
        /// </summary>
        protected virtual void UpdateRemoteMode()
        {
            this.UpdateMenuMode();
            foreach (LORREVEXForm lorrevexForm in this.LORREVEXForms)
            {
                if (typeof(DockForm).IsAssignableFrom(lorrevexForm.GetType()))
                {
                    ((DockForm)lorrevexForm).UserLevel = this.userLevel;
                    ((DockForm)lorrevexForm).TestMode = this.TestMode;
                }
            }
        }

        private void UpdateMenuMode()
        {
            // isLocal is true only outside remote test modes. Locking project changes also disables
            // the setup, load, restore, presets and exit items, but not save.
            bool isLocal = this.TestMode == TestMode.None;

            this.setupToolStripMenuItem.Enabled = this.lockProjectChangesAndExit ? false : isLocal; 
            this.localToolStripMenuItem.Checked = isLocal;
            this.saveToolStripMenuItem.Enabled = isLocal;
            this.loadToolStripMenuItem.Enabled = this.lockProjectChangesAndExit ? false : isLocal; 
            this.restoreToolStripMenuItem.Enabled = this.lockProjectChangesAndExit ? false : isLocal; 
            this.presetsToolStripMenuItem.Enabled = this.lockProjectChangesAndExit ? false : isLocal; 
            this.exitToolStripMenuItem.Enabled = this.lockProjectChangesAndExit ? false : isLocal; 
            // Checked and enabled are opposites for the local item: in local mode it is checked
            // but disabled, and in any test mode it is unchecked and enabled.
            this.localToolStripMenuItem.Enabled = !isLocal;
        }

		/// <summary>
		/// After confirmation, extracts the runtime libraries into DataPath, then registers the
		/// main form's assembly; the returned bool picks the message shown, and an exception is
		/// logged and shows the same failure message.
		/// </summary>
		private void RegisterComServerToolStripMenuItemClick(object sender, EventArgs e)
		{
            try
            {
                if (MessageBox.Show("Do you want to register this server for COM interoperability?" + Environment.NewLine + Environment.NewLine + "Please note:" + Environment.NewLine + Environment.NewLine + "All programs will then use this server for remote control!" + Environment.NewLine + Environment.NewLine + "Administrator rights to perform this operation are required.", "Register COM server", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    InitFastReportRunTime();
                    if (TestManager.Compiler.Register(Program.MainFormType.Assembly.Location, true))
                    {
                        MessageBox.Show("Server successfully registered for COM interoperability.", "Register COM server", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show("Can't register server!", "Register COM server", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(GetType().ToString(), LogLevel.Error, ex);
                Logger.Log(GetType().ToString(), LogLevel.ErrorTrace, ex.StackTrace);
                MessageBox.Show("Can't register server!", "Register COM server", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
		}

        /// <summary>
        /// Does nothing for an embedded tool. Order matters: forms write their state into Options,
        /// the layout is captured, the script engine gets its save step, and only then is the file
        /// written. With adjustCurrentPreset true the file becomes currentPreset and the title is
        /// refreshed; the close-time default save passes false.
        /// </summary>
        public void SavePreset(string fileName, bool adjustCurrentPreset)
        {
            if (!this.Program.IsEmbeddedTool)
            {
                this.UpdateOptions(true);
                this.FillLayoutOptions();
                if (this.ScriptEngine != null)
                {
                    ScriptEngine.OnPresetSave();
                }
                this.Options.SaveToFile(fileName);
                if (adjustCurrentPreset)
                {
                    this.currentPreset = fileName;
                    this.UpdateTitle(string.Empty);
                }
            }
        }

        /// <summary>
        /// Returns the full options, including the current window and dock layout, as a string;
        /// ShowOptions hands this string to the dialog.
        /// </summary>
        public string GetSetup()
        {
            this.UpdateOptions(true);
            this.FillLayoutOptions();
            return this.Options.SaveToString();
        }

        /// <summary>
        /// Serializes the options with a default MainFormLayout in place of the real one, then puts
        /// the real one back, so the live Options keep their layout. Forms are asked for their
        /// state without layout, while FillLayoutOptions still refreshes the stored layout first.
        /// </summary>
        public string GetSetupWithoutLayout()
        {
            this.UpdateOptions(false);
            this.FillLayoutOptions();
            MainFormLayout layout = this.Options.MainFormLayout;
            this.Options.MainFormLayout = new MainFormLayout();
            string result = this.Options.SaveToString();
            this.Options.MainFormLayout = layout;
            return result;
        }
	}
}
