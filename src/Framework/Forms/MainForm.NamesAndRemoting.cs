/*
 * Lets other code drive the main window. It covers the window's title, size, parent window and
 * topmost state, and keeps them in step on the dock forms it hosts. Incoming remote events go into
 * a first-in first-out string queue that callers poll. Virtual interface names are registered per
 * level and then checked by probing this form's get and set methods, which yields the full list of
 * dotted names. Calls to other tool monitors go out over IPC or TCP remoting. Incoming remoting
 * calls are queued and run on the UI thread. Setup is saved to the registry as XML on request, and
 * a timer auto-saves it to a folder that keeps its newest ten files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using LORREVEX.Framework.Interface;
using System.Diagnostics;
using LORREVEX.Framework.Options;
using WeifenLuo.WinFormsUI.Docking;
using Microsoft.Win32;
using System.Xml;

namespace LORREVEX.Framework.Forms
{
    public partial class MainForm : LORREVEXForm
    {
        #region User Interface

        /// <summary>
        /// Renames every hosted dock form whose persist string or current Text equals title,
        /// setting both TabText and Text to value. Because Text changes, a later call can still
        /// find the form by its persist string or by the new text, but not by the old text.
        /// </summary>
        public void SetWindowTitle(string title, string value)
        {
            foreach (LORREVEXForm lorrevexForm in this.LORREVEXForms)
            {
                if (typeof(DockForm).IsAssignableFrom(lorrevexForm.GetType()))
                {
                    DockForm dockForm = (DockForm)lorrevexForm;
                    if (dockForm.GetPersistString() == title || dockForm.Text == title)
                    {
                        dockForm.TabText = value;
                        dockForm.Text = value;
                    }
                }
            }
        }

        public string GetVersionString()
        {
            return this.Program.MainFormType.Assembly.GetName().Version.ToString();
        }

        public int GetVersion()
        {
            Version version = this.Program.MainFormType.Assembly.GetName().Version;
            int versionValue = version.Major * 1000000;
            versionValue += version.Minor * 10000;
            versionValue += version.Build * 100;
            versionValue += version.Revision;
            return versionValue;
        }

        public void ResizeEmbeddedForms(int width, int height)
        {
            // The size is only applied when this form runs embedded in another window. Outside
            // that mode the call does nothing.
            if (this.IsEmbedded)
            {
                Size size = new Size(width, height);
                if (this.Size != size)
                {
                    this.Size = size;
                }
            }
        }

        public void ResizeEmbeddedFormsEx(int width, int height)
        {
            // Only dock forms that are embedded and marked IsDockFull take the new size. Other
            // dock forms keep their own size.
            foreach (LORREVEXForm lorrevexForm in this.LORREVEXForms)
            {
                if (typeof(DockForm).IsAssignableFrom(lorrevexForm.GetType()))
                {
                    DockForm dockForm = (DockForm)lorrevexForm;
                    if (dockForm.IsEmbedded)
                    {
                        if (dockForm.IsDockFull)
                        {
                            Size size = new Size(width, height);
                            if (dockForm.Size != size)
                            {
                                dockForm.Size = size;
                            }
                        }
                    }
                }
            }
        }

        public void HideEmbeddedForms()
        {
            // Hide dock forms
            foreach (LORREVEXForm lorrevexForm in this.LORREVEXForms)
            {
                // Each embedded dock form is hidden first, then moved back under the desktop
                // window and given back the border style it had before it was embedded. Its
                // embedded and dock-full flags are then cleared, so the resize and reparent
                // methods skip it until it is embedded again.
                if (typeof(DockForm).IsAssignableFrom(lorrevexForm.GetType()))
                {
                    DockForm dockForm = (DockForm)lorrevexForm;
                    if (dockForm.IsEmbedded)
                    {
                        dockForm.Hide();
                        dockForm.ParentWindow = GetDesktopWindow();
                        dockForm.FormBorderStyle = dockForm.OldFormBorderStyle;
                        dockForm.IsEmbedded = false;
                        dockForm.IsDockFull = false;
                    }
                }
            }
            // The main form drops out of embedded mode last. The call with a zero handle, zero
            // bounds and both flags false is how it reports that it is no longer shown inside a
            // host.
            if (this.IsEmbedded)
            {
                this.visible = false;
                this.Hide();

                ShowToolmonitorEmbedded(IntPtr.Zero, 0, 0, 0, 0, false, false);
            }
        }

        public void ChangeParent(IntPtr handle)
        {
            // Change parent dock forms
            foreach (LORREVEXForm lorrevexForm in this.LORREVEXForms)
            {
                if (typeof(DockForm).IsAssignableFrom(lorrevexForm.GetType()))
                {
                    DockForm dockForm = (DockForm)lorrevexForm;
                    if (dockForm.IsEmbedded)
                    {
                        // A zero handle means "no host", so the embedded form falls back to the
                        // desktop window as its parent.
                        dockForm.ParentWindow = (handle != IntPtr.Zero) ? handle : GetDesktopWindow();
                    }
                }
            }
            if (this.IsEmbedded)
            {
                // The main form follows the same rule. It only moves when it is itself embedded.
                this.ParentWindow = (handle != IntPtr.Zero) ? handle : GetDesktopWindow();
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Takes the oldest queued event, or returns an empty string when the queue is empty. If
        /// more events are still waiting, the newEvent flag is set again, so the next HasEvents
        /// call reports true and a poller keeps draining until the queue is empty.
        /// </summary>
        public string GetNextEvent()
        {
            string value;
            if (eventList.Count > 0)
            {
                value = eventList[0];
                eventList.RemoveAt(0);
                if (eventList.Count > 0)
                {
                    newEvent = true;
                }
            }
            else
            {
                value = string.Empty;
            }
            return value;
        }

        public int GetEventCount()
        {
            // This is the number of events still waiting. GetNextEvent lowers it by one per call.
            return eventList.Count;
        }

        public void ClearEvents()
        {
            // Clears the pending flag together with the queue, so HasEvents does not report events
            // that were thrown away.
            this.newEvent = false;
            eventList.Clear();
        }

        /// <summary>
        /// Reads and resets the flag in one call. Two HasEvents calls in a row with no new event
        /// return true and then false, even if events are still queued.
        /// </summary>
        public bool HasEvents()
        {
            bool value = newEvent;
            newEvent = false;
            return value;
        }

        /// <summary>
        /// An event that is already waiting is not queued a second time, but the flag is raised
        /// either way. A repeated remote event therefore still wakes the poller, and it shows up
        /// only once in the queue.
        /// </summary>
        public void SetRemoteEvent(string value)
        {
            if (!eventList.Contains(value))
            {
                eventList.Add(value);
            }
            newEvent = true;
        }

        private void SaveAsToolStripMenuItemClick(object sender, EventArgs e)
        {
            this.TrySave();
        }
        #endregion

        #region Form Overrides

        public virtual bool VisualizationActive()
        {
            // Visualization counts as active once the script engine options set up at least one
            // user screen.
            return this.Options.ScriptEngineOptions.NumberUserScreens > 0;
        }
        #endregion

        #region Report
        /// <summary>
        /// The base form returns no report data. Derived main forms override this to return a
        /// DataSet.
        /// </summary>
        public virtual DataSet GetReportData()
        {
            return null;
        }
        #endregion

        #region Layout

        private void MainFormResizeBegin(object sender, EventArgs e)
        {
            // Each resize step restarts the timer, so the heavier layout work waits until resize
            // steps stop arriving for one timer interval.
            try
            {
                this.resizeTimer.Stop();
                this.resizeTimer.Start();
            }
            catch (Exception ex)
            {
                this.Logger.Log(this.GetType().ToString(), LogLevel.Error, ex);
                this.Logger.Log(this.GetType().ToString(), LogLevel.Debug, ex.StackTrace);
            }
        }

        private void MainFormResizeEnd(object sender, EventArgs e)
        {
            try
            {
                // The layout is not adjusted before the form is initialized, because the panels it
                // sizes may not be ready yet. Stopping the timer here keeps a pending tick from
                // repeating the same work.
                if (this.IsInitialized)
                {
                    this.resizeTimer.Stop();
                    this.AdjustDockPanelSize();
                    this.AdjustStatusLabel();
                }
            }
            catch (Exception ex)
            {
                this.Logger.Log(this.GetType().ToString(), LogLevel.Error, ex);
                this.Logger.Log(this.GetType().ToString(), LogLevel.Debug, ex.StackTrace);
            }
        }

        private void ResizeTimerTick(object sender, EventArgs e)
        {
            try
            {
                // The tick does the same work as the end of a resize, so the layout also catches
                // up when resize steps pause, or when the size changes without a ResizeEnd event,
                // as happens with maximize.
                if (this.IsInitialized)
                {
                    this.resizeTimer.Stop();
                    this.AdjustDockPanelSize();
                    this.AdjustStatusLabel();
                }
            }
            catch (Exception ex)
            {
                this.Logger.Log(this.GetType().ToString(), LogLevel.Error, ex);
                this.Logger.Log(this.GetType().ToString(), LogLevel.Debug, ex.StackTrace);
            }
        }

        private void AdjustDockPanelSize()
        {
            // The dock panel is kept exactly as large as the client area of the base panel that
            // holds it.
            if (this.dockPanel.Size != this.mainFormBasePanel.ClientSize)
            {
                this.dockPanel.Size = this.mainFormBasePanel.ClientSize;
            }
        }
        #endregion

        #region RemotingInterface Implementation
        private void MainFormResize(object sender, EventArgs e)
        {
            // Plain Resize events restart the same timer as ResizeBegin, so every change of size
            // leads to one delayed layout pass.
            try
            {
                resizeTimer.Stop();
                resizeTimer.Start();
            }
            catch (Exception ex)
            {
                this.Logger.Log(this.GetType().ToString(), LogLevel.Error, ex);
                this.Logger.Log(this.GetType().ToString(), LogLevel.Debug, ex.StackTrace);
            }
        }

        public List<LORREVEXForm> GetLORREVEXForms()
        {
            // Returns the live list the form keeps, not a copy. Changes made by the caller show up
            // in the form.
            return this.LORREVEXForms;
        }

        public void SetPos(int x, int y)
        {
            // The location is only assigned when it actually differs from the current one.
            Point point = new Point(x, y);
            if (this.Location != point)
            {
                this.Location = point;
            }
        }

        public void SetSize(int w, int h)
        {
            Size size = new Size(w, h);
            if (this.Size != size)
            {
                this.Size = size;
            }
        }

        public void SetTopMost(bool value)
        {
            // The form, every floating dock window, every hosted form and the form that holds each
            // dock form's pane all get the same TopMost value. Without this, floating panes would
            // drop behind the main window or rise above it.
            if (this.TopMost != value)
            {
                this.TopMost = value;
            }
            foreach (DockPane pane in this.dockPanel.Panes)
            {
                if (pane != null)
                {
                    if (pane.IsFloat)
                    {
                        Form form = pane.FloatWindow;
                        if (form != null)
                        {
                            if (form.TopMost != value)
                            {
                                form.TopMost = value;
                            }
                        }
                    }
                }
            }
            foreach (LORREVEXForm lorrevexForm in this.LORREVEXForms)
            {
                if (lorrevexForm != null)
                {
                    if (lorrevexForm.TopMost != value)
                    {
                        lorrevexForm.TopMost = value;
                    }
                    if (typeof(DockForm).IsAssignableFrom(lorrevexForm.GetType()))
                    {
                        DockForm dockForm = (DockForm)lorrevexForm;
                        // A docked form's pane can sit in a form other than the form itself, for
                        // example a floating window, so that parent form gets the value too.
                        DockPane pane = dockForm.Pane;
                        if (pane != null)
                        {
                            Form form = pane.ParentForm;
                            if (form != null)
                            {
                                if (form.TopMost != value)
                                {
                                    form.TopMost = value;
                                }
                            }
                        }
                    }
                }
            }
        }

        protected static string GetAttribute(ref string name)
        {
            // Splits only at the first dot, so "Motor.Speed.X" leaves name as "Motor" and returns
            // "Speed.X". A name with no dot is trimmed in place and the method returns an empty
            // string.
            string[] args = name.Split(new char[] { '.' }, 2);
            name = args[0].Trim();
            return args.Length > 1 ? args[1].Trim() : string.Empty;
        }

        /// <summary>
        /// End-user docking is allowed only when the form is not embedded, and never on Mono,
        /// where the dock panel refuses it. It is switched off whenever the form is hidden.
        /// </summary>
        public new void Show()
        {
            this.dockPanel.AllowEndUserDocking = !this.IsEmbedded && !Win32Helper.IsRunningOnMono;
            base.Show();
        }

        public new void Hide()
        {
            this.dockPanel.AllowEndUserDocking = false;
            base.Hide();
        }

        public virtual Control GetUserScreenControl(string userScreen, string controlName)
        {
            // Matches a user screen by either its default name or its card name, and the first
            // match wins. If nothing matches, or the user screen list is null, the method throws
            // with a message telling the user to update the controls in the script editor.
            if (this.UserScreen != null)
            {
                foreach (UserScreen userScreenControl in this.UserScreen)
                {
                    if (userScreenControl != null)
                    {
                        UserScreenOptions options = userScreenControl.UserScreenOptions;
                        if (options.DefaultName == userScreen || options.CardName == userScreen)
                        {
                            return userScreenControl.GetControl(controlName);
                        }
                    }
                }
            }
            throw new Exception("User screen not found " + userScreen + ". Please, update user screen controls in script editor.");
        }

        public virtual List<MainForm.UserScreenControls> GetUserScreenControls()
        {
            // Builds one entry per non-null user screen, each labelled with its card name. The
            // list is empty when there are no user screens.
            List<MainForm.UserScreenControls> returnedControl = new List<MainForm.UserScreenControls>();
            //Get user screen controls on main form
            if (this.UserScreen != null)
            {
                foreach (UserScreen userScreenControl in this.UserScreen)
                {
                    if (userScreenControl != null)
                    {
                        returnedControl.Add(new UserScreenControls()
                        {
                            Controls = userScreenControl.GetControls(),
                            UserScreenName = userScreenControl.UserScreenOptions.CardName
                        });
                    }
                }
            }
            return returnedControl;
        }

        public List<ValidVirtualInterfaceName> GetAllValidVirtualInterfaceNames()
        {
            // The main form's own names come first, then the names of each Card in the order the
            // form list holds them. Because GetValidVirtualInterfaceNames throws on any unused
            // registration, this method can throw too.
            List<ValidVirtualInterfaceName> validNames = new List<ValidVirtualInterfaceName>();

            validNames.AddRange(this.GetValidVirtualInterfaceNames());

            // In MainForm
            foreach (LORREVEXForm lorrevexForm in this.LORREVEXForms)
            {
                if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
                {
                    Card card = (Card)lorrevexForm;
                    validNames.AddRange(card.GetValidVirtualInterfaceNames());
                }
            }

            return validNames;
        }

        public void RegisterVirtualInterfaceNames()
        {
            // This rebuilds the registered names of the main form and of every Card. Without it,
            // GetValidVirtualInterfaceNames has nothing to probe, or probes stale names.
            this.RegisterVirtualInterface();
            foreach (LORREVEXForm lorrevexForm in this.LORREVEXForms)
            {
                if (typeof(Card).IsAssignableFrom(lorrevexForm.GetType()))
                {
                    Card card = (Card)lorrevexForm;
                    card.RegisterVirtualInterface();
                }
            }
        }

        protected void RegisterVirtualInterfaceName(string name)
        {
            // String registrations default to canFollowed true, extended false and specialName
            // false, and the longer overloads override these in order.
            this.registeredNames.Add(new VirtualInterfaceRegisteredName(name, 0, true, false, false));
        }

        protected void RegisterVirtualInterfaceName(string name, int level)
        {
            this.registeredNames.Add(new VirtualInterfaceRegisteredName(name, level, true, false, false));
        }

        protected void RegisterVirtualInterfaceName(string name, int level, bool canFollowed)
        {
            this.registeredNames.Add(new VirtualInterfaceRegisteredName(name, level, canFollowed, false, false));
        }

        protected void RegisterVirtualInterfaceName(string name, int level, bool canFollowed, bool extended)
        {
            this.registeredNames.Add(new VirtualInterfaceRegisteredName(name, level, canFollowed, extended, false));
        }

        protected void RegisterVirtualInterfaceName(string name, int level, bool canFollowed, bool extended, bool specialName)
        {
            this.registeredNames.Add(new VirtualInterfaceRegisteredName(name, level, canFollowed, extended, specialName));
        }

        protected void RegisterVirtualInterfaceName(Type type)
        {
            // Registers every member name of an enum at the given level. The one- and two-argument
            // overloads pass extended as true, while the three-argument overload passes false.
            this.RegisterEnum(type, 0, true, true);
        }

        protected void RegisterVirtualInterfaceName(Type type, int level)
        {
            this.RegisterEnum(type, level, true, true);
        }

        protected void RegisterVirtualInterfaceName(Type type, int level, bool canFollowed)
        {
            this.RegisterEnum(type, level, canFollowed, false);
        }

        protected void RegisterVirtualInterfaceName(Type type, int level, bool canFollowed, bool extended)
        {
            this.RegisterEnum(type, level, canFollowed, extended);
        }

        private void RegisterEnum(Type type, int level, bool canFollowed, bool extended)
        {
            // Only types whose direct base type is named "Enum" are expanded. Any other type
            // registers nothing and raises no error.
            if (type.BaseType != null)
            {
                if (type.BaseType.Name == "Enum")
                {
                    foreach (System.Reflection.FieldInfo fieldInfo in type.GetFields())
                    {
                        // Enum types expose the hidden instance field value__, which is marked as
                        // a special name. This check leaves it out, so only the real members are
                        // registered.
                        if (!fieldInfo.IsSpecialName)
                        {
                            this.registeredNames.Add(new VirtualInterfaceRegisteredName(fieldInfo.Name, level, canFollowed, extended, false));
                        }
                    }
                }
            }
        }

        public List<ValidVirtualInterfaceName> GetValidVirtualInterfaceNames()
        {
            List<ValidVirtualInterfaceName> validNames = new List<ValidVirtualInterfaceName>();

            // Builds dotted candidates up to four levels deep. Each level-0 name is joined with
            // every level-1 name, those with every level-2 name, and so on, and a candidate is
            // kept only if probing finds at least one access type for it. A level goes deeper only
            // when its name may be followed and CanFollowing agrees. For example, "A" and "B" give
            // "A.B" before "A.B.C" is tried.
            foreach (VirtualInterfaceRegisteredName lvl1Name in this.registeredNames)
            {
                if ((lvl1Name.Level == 0) && (!lvl1Name.SpecialName))
                {
                    if (this.TryAddValidVirtualInterfaceName(lvl1Name.Name, validNames))
                    {
                        // Used marks that a registration took part in at least one valid name. For
                        // combined names, every level that formed the accepted name is marked.
                        lvl1Name.Used = true;
                    }

                    if (lvl1Name.CanFollowed && this.CanFollowing(lvl1Name.Name))
                    {
                        foreach (VirtualInterfaceRegisteredName lvl2Name in this.registeredNames)
                        {
                            if ((lvl2Name.Level == 1) && (!lvl2Name.SpecialName))
                            {
                                var name2 = lvl1Name.Name + '.' + lvl2Name.Name;
                                if (this.TryAddValidVirtualInterfaceName(name2, validNames))
                                {
                                    lvl1Name.Used = true;
                                    lvl2Name.Used = true;
                                }
                                if (lvl2Name.CanFollowed && this.CanFollowing(name2))
                                {
                                    foreach (VirtualInterfaceRegisteredName lvl3Name in this.registeredNames)
                                    {
                                        if ((lvl3Name.Level == 2) && (!lvl3Name.SpecialName))
                                        {
                                            var name3 = name2 + '.' + lvl3Name.Name;
                                            if (this.TryAddValidVirtualInterfaceName(name3, validNames))
                                            {
                                                lvl1Name.Used = true;
                                                lvl2Name.Used = true;
                                                lvl3Name.Used = true;
                                            }
                                            if (lvl3Name.CanFollowed && this.CanFollowing(name3))
                                            {
                                                foreach (VirtualInterfaceRegisteredName lvl4Name in this.registeredNames)
                                                {
                                                    if ((lvl4Name.Level == 3) && (!lvl4Name.SpecialName))
                                                    {
                                                        if (this.TryAddValidVirtualInterfaceName(name3 + '.' + lvl4Name.Name, validNames))
                                                        {
                                                            lvl1Name.Used = true;
                                                            lvl2Name.Used = true;
                                                            lvl3Name.Used = true;
                                                            lvl4Name.Used = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }

            // Special names are added at the end
            foreach (VirtualInterfaceRegisteredName lvlName in this.registeredNames)
            {
                // Special names skip the level combination and are probed exactly as they were
                // registered, after all the combined names.
                if (lvlName.SpecialName)
                {
                    if (this.TryAddValidVirtualInterfaceName(lvlName.Name, validNames))
                    {
                        lvlName.Used = true;
                    }
                }
            }

            // Check if all names registed has been used
            foreach (var name in this.registeredNames)
                if (!name.Used)
                    throw new Exception("Register name not used: MainFom/" + name.Name);

            return validNames;
        }

        private bool CanFollowing(string name)
        {
            bool returnValue = false;
            try
            {
                // Probes the name with the dummy segment "._" added. If the probe finds no access
                // type, or throws, a deeper segment may still form a valid name, so deeper levels
                // are tried.
                returnValue = this.GetVirtualInterfaceType(name + "._") == VirtualInterfaceType.None;
            }
            catch (Exception)
            {
                returnValue = true;
            }
            return returnValue;
        }

        private bool TryAddValidVirtualInterfaceName(string name, List<ValidVirtualInterfaceName> validNames)
        {
            bool returnValue = false;
            // Adds the name only when the probe finds at least one access type, and returns true
            // when it was added.
            VirtualInterfaceType virtualInterfaceType = this.GetVirtualInterfaceType(name);
            if (virtualInterfaceType != VirtualInterfaceType.None)
            {
                validNames.Add(new ValidVirtualInterfaceName(string.Empty, name, virtualInterfaceType));
                returnValue = true;
            }
            return returnValue;
        }

        private VirtualInterfaceType GetVirtualInterfaceType(string name)
        {
            VirtualInterfaceType virtualInterfaceType = VirtualInterfaceType.None;
            try
            {
                // Each call uses this form's own set and get overloads with the two trailing flags
                // set to true, and a result above zero adds that access kind to the flags. An
                // exception in any probe throws away the flags gathered so far and gives None.
                if (this.SetEvent(name, true, true) > 0)
                {
                    virtualInterfaceType |= VirtualInterfaceType.SetEvent;
                }
                if (this.SetValue(name, string.Empty, true, true) > 0)
                {
                    virtualInterfaceType |= VirtualInterfaceType.SetValue;
                }
                if (this.SetStream(name, new double[0], true, true) > 0)
                {
                    virtualInterfaceType |= VirtualInterfaceType.SetStream;
                }
                if (this.SetStream(name, new string[0], true, true) > 0)
                {
                    virtualInterfaceType |= VirtualInterfaceType.SetStringStream;
                }
                string text;
                if (this.GetValue(name, out text, true, true) > 0)
                {
                    virtualInterfaceType |= VirtualInterfaceType.GetString;
                }
                double value;
                if (this.GetValue(name, out value, true, true) > 0)
                {
                    virtualInterfaceType |= VirtualInterfaceType.GetValue;
                }
                double[] values;
                if (this.GetStream(name, out values, true, true) > 0)
                {
                    virtualInterfaceType |= VirtualInterfaceType.GetStream;
                }
                string[] texts;
                if (this.GetStream(name, out texts, true, true) > 0)
                {
                    virtualInterfaceType |= VirtualInterfaceType.GetStringStream;
                }
            }
            catch
            {
                virtualInterfaceType = VirtualInterfaceType.None;
            }
            return virtualInterfaceType;
        }

        public virtual void RegisterVirtualInterface()
        {
            // Clearing first means that calling this again replaces the list instead of adding
            // duplicates. "InterfaceType.InterfaceName" is registered as a single level-0 name
            // that already contains a dot.
            this.registeredNames.Clear();
            this.RegisterVirtualInterfaceName("TraceLevel", 0);
            this.RegisterVirtualInterfaceName("LogLevel", 0);
            this.RegisterVirtualInterfaceName("ClearEvents", 0);
            this.RegisterVirtualInterfaceName("CurrentPreset", 0);
            this.RegisterVirtualInterfaceName("NextEvent", 0);
            this.RegisterVirtualInterfaceName("InterfaceNames", 0);
            this.RegisterVirtualInterfaceName("EventCount", 0);
            this.RegisterVirtualInterfaceName("InterfaceType.InterfaceName", 0);
            this.RegisterVirtualInterfaceName("ShowMainMenu", 0);
            this.RegisterVirtualInterfaceName("HideMainMenu", 0);
        }

        public bool IsRemoteToolmonitor(ref string name, out string toolMonitor)
        {
            bool returnValue = false;
            toolMonitor = string.Empty;
            // A name such as "//host:8080/Speed" gives toolMonitor "host:8080" and leaves name as
            // "Speed". The index check needs at least one character between the leading slashes
            // and the next slash, so "///Speed" is not treated as remote and name is left
            // unchanged.
            if (name.StartsWith("//"))
            {
                int index = name.IndexOf("/", 2);
                if (index >= 3)
                {
                    toolMonitor = name.Substring(2, index - 2);
                    name = name.Substring(index + 1);
                    returnValue = true;
                }
            }
            return returnValue;
        }

        private void InitClientChannel()
        {
            // The client channels are created and registered once, on the first outgoing call. The
            // null checks keep later calls from registering the same channel again.
            if (this.ipcChannel == null)
            {
                this.ipcChannel = new IpcChannel();
                ChannelServices.RegisterChannel(this.ipcChannel, false);
            }
            if (this.tcpChannel == null)
            {
                this.tcpChannel = new TcpChannel();
                ChannelServices.RegisterChannel(this.tcpChannel, false);
            }
        }

        private static void SetValueRemote(string toolMonitor, string name, double value)
        {
            RemotingInterface remotingInterface = GetRemotingInterface(toolMonitor);
            remotingInterface.SetValue(name, value);
        }

        private static RemotingInterface GetRemotingInterface(string toolMonitor)
        {
            return (RemotingInterface)Activator.GetObject(typeof(RemotingInterface), string.Format("{0}{1}/RemotingInterface", (toolMonitor.Contains(":")) ? "tcp://" : "ipc://", toolMonitor));
        }

        public void SetValue(string toolMonitor, string name, double value)
        {
            this.InitClientChannel();
            SetDoubleValueRemoteDelegate setValueRemote = new SetDoubleValueRemoteDelegate(MainForm.SetValueRemote);
            // The remote call runs on a delegate worker thread. This thread waits in Wait, which
            // keeps handling queued remoting calls meanwhile. EndInvoke then rethrows any
            // exception from the remote side here.
            IAsyncResult asyncResult = setValueRemote.BeginInvoke(toolMonitor, name, value, null, null);
            while (!asyncResult.IsCompleted)
                this.Wait(asyncResult);
            setValueRemote.EndInvoke(asyncResult);
        }

        private static void SetValueRemote(string toolMonitor, string name, string value)
        {
            RemotingInterface remotingInterface = GetRemotingInterface(toolMonitor);
            remotingInterface.SetValue(name, value);
        }

        public void SetValue(string toolMonitor, string name, string value)
        {
            this.InitClientChannel();
            SetStringValueRemoteDelegate setValueRemote = new SetStringValueRemoteDelegate(MainForm.SetValueRemote);
            IAsyncResult asyncResult = setValueRemote.BeginInvoke(toolMonitor, name, value, null, null);
            // The same pattern is used as for the double overload: run the call on a worker, drain
            // the queue while waiting, then let EndInvoke pass on any remote failure.
            this.Wait(asyncResult);
            setValueRemote.EndInvoke(asyncResult);
        }

        private static void SetEventRemote(string toolMonitor, string name)
        {
            RemotingInterface remotingInterface = GetRemotingInterface(toolMonitor);
            remotingInterface.SetEvent(name);
        }

        public void SetEvent(string toolMonitor, string name)
        {
            this.InitClientChannel();
            SetEventRemoteDelegate setEventRemote = new SetEventRemoteDelegate(MainForm.SetEventRemote);
            // Raises the named event on the target instance and waits in the same way until the
            // call has finished.
            IAsyncResult asyncResult = setEventRemote.BeginInvoke(toolMonitor, name, null, null);
            this.Wait(asyncResult);
            setEventRemote.EndInvoke(asyncResult);
        }

        private void Wait(IAsyncResult asyncResult)
        {
            // The handle is checked every millisecond, and the remoting invoke queue is drained
            // between checks. If this runs on the UI thread, calls queued by RemotingInvoke are
            // still served while the outgoing call is pending, including a call coming back from
            // the other instance. Without this, such a call would wait forever.
            while (!asyncResult.AsyncWaitHandle.WaitOne(1, false))
            {
                HandleRemotingInvokeList();
            }
        }

        private static void SetStreamRemote(string toolMonitor, string name, double[] value)
        {
            RemotingInterface remotingInterface = GetRemotingInterface(toolMonitor);
            remotingInterface.SetStream(name, value);
        }

        public void SetStream(string toolMonitor, string name, double[] value)
        {
            this.InitClientChannel();
            SetStreamRemoteDelegate setStreamRemote = new SetStreamRemoteDelegate(MainForm.SetStreamRemote);
            // Sends the whole double array to the target in one remote call.
            IAsyncResult asyncResult = setStreamRemote.BeginInvoke(toolMonitor, name, value, null, null);
            this.Wait(asyncResult);
            setStreamRemote.EndInvoke(asyncResult);
        }

        private static void SetStringStreamRemote(string toolMonitor, string name, string[] value)
        {
            RemotingInterface remotingInterface = GetRemotingInterface(toolMonitor);
            remotingInterface.SetStringStream(name, value);
        }

        public void SetStringStream(string toolMonitor, string name, string[] value)
        {
            this.InitClientChannel();
            SetStringStreamRemoteDelegate setStringStreamRemoteDelegate = new SetStringStreamRemoteDelegate(MainForm.SetStringStreamRemote);
            // Sends the whole string array in one remote call, using the target's SetStringStream
            // method.
            IAsyncResult asyncResult = setStringStreamRemoteDelegate.BeginInvoke(toolMonitor, name, value, null, null);
            this.Wait(asyncResult);
            setStringStreamRemoteDelegate.EndInvoke(asyncResult);
        }

        private static double GetValueRemote(string toolMonitor, string name)
        {
            RemotingInterface remotingInterface = GetRemotingInterface(toolMonitor);
            return remotingInterface.GetValue(name);
        }

        public double GetValue(string toolMonitor, string name)
        {
            this.InitClientChannel();
            GetDoubleValueRemoteDelegate getValueRemote = new GetDoubleValueRemoteDelegate(MainForm.GetValueRemote);
            // Returns the double that the remote GetValue gave. EndInvoke returns the worker's
            // result once Wait has seen the call finish.
            IAsyncResult asyncResult = getValueRemote.BeginInvoke(toolMonitor, name, null, null);
            this.Wait(asyncResult);
            return getValueRemote.EndInvoke(asyncResult);
        }

        private static string GetStringRemote(string toolMonitor, string name)
        {
            RemotingInterface remotingInterface = GetRemotingInterface(toolMonitor);
            return remotingInterface.GetString(name);
        }

        public string GetString(string toolMonitor, string name)
        {
            this.InitClientChannel();
            GetStringValueRemoteDelegate getStringRemote = new GetStringValueRemoteDelegate(MainForm.GetStringRemote);
            // Reads a string value from the target instance, with the same wait pattern.
            IAsyncResult asyncResult = getStringRemote.BeginInvoke(toolMonitor, name, null, null);
            this.Wait(asyncResult);
            return getStringRemote.EndInvoke(asyncResult);
        }

        private static double[] GetStreamRemote(string toolMonitor, string name)
        {
            RemotingInterface remotingInterface = GetRemotingInterface(toolMonitor);
            return remotingInterface.GetStream(name);
        }

        public double[] GetStream(string toolMonitor, string name)
        {
            this.InitClientChannel();
            GetStreamRemoteDelegate getStreamRemote = new GetStreamRemoteDelegate(MainForm.GetStreamRemote);
            // Reads a double array from the target instance.
            IAsyncResult asyncResult = getStreamRemote.BeginInvoke(toolMonitor, name, null, null);
            this.Wait(asyncResult);
            return getStreamRemote.EndInvoke(asyncResult);
        }

        private static string[] GetStringStreamRemote(string toolMonitor, string name)
        {
            RemotingInterface remotingInterface = GetRemotingInterface(toolMonitor);
            return remotingInterface.GetStringStream(name);
        }

        public string[] GetStringStream(string toolMonitor, string name)
        {
            this.InitClientChannel();
            GetStringStreamRemoteDelegate getStringStreamRemote = new GetStringStreamRemoteDelegate(MainForm.GetStringStreamRemote);
            // Reads a string array from the target instance.
            IAsyncResult asyncResult = getStringStreamRemote.BeginInvoke(toolMonitor, name, null, null);
            this.Wait(asyncResult);
            return getStringStreamRemote.EndInvoke(asyncResult);
        }

        private static int GetInterfaceTypeRemote(string toolMonitor, string name)
        {
            RemotingInterface remotingInterface = GetRemotingInterface(toolMonitor);
            return remotingInterface.GetInterfaceType(name);
        }

        public VirtualInterfaceType GetInterfaceType(string toolMonitor, string name)
        {
            this.InitClientChannel();
            GetInterfaceTypeRemoteDelegate getInterfaceTypeRemote = new GetInterfaceTypeRemoteDelegate(MainForm.GetInterfaceTypeRemote);
            IAsyncResult asyncResult = getInterfaceTypeRemote.BeginInvoke(toolMonitor, name, null, null);
            this.Wait(asyncResult);
            // The remote side returns the flags as an int, and the cast turns them back into
            // VirtualInterfaceType flags.
            return (VirtualInterfaceType)getInterfaceTypeRemote.EndInvoke(asyncResult);
        }

        /// <summary>
        /// This is called from a remoting thread. It queues the delegate, asks the UI thread to
        /// drain the queue, and blocks with no timeout until the entry is processed. The result is
        /// therefore always computed on the UI thread, and an exception thrown there is thrown here.
        /// </summary>
        public object RemotingInvoke(Delegate method)
        {
            RemotingInvokeListEntry entry = new RemotingInvokeListEntry(method);
            lock (this.remotingInvokeList)
            {
                this.remotingInvokeList.Add(entry);
            }
            // Posts a request to the UI thread to drain the queue. If the UI thread is blocked in
            // Wait, it drains the queue from there instead, and the posted call later finds the
            // queue empty.
            this.BeginInvoke(new VoidDelegate(this.HandleRemotingInvokeList));
            // The entry's event is only set by HandleRemotingInvokeList, after the delegate has
            // run or failed.
            entry.Event.WaitOne(Timeout.Infinite, false);
            if (entry.Exception != null)
            {
                throw entry.Exception;
            }
            return entry.Result;
        }

        public void HandleRemotingInvokeList()
        {
            RemotingInvokeListEntry entry;
            do
            {
                // The lock is held only while an entry is taken off the queue, not while its
                // delegate runs. Remoting threads can keep adding entries, and the loop picks them
                // up until the queue is empty.
                lock (this.remotingInvokeList)
                {
                    if (this.remotingInvokeList.Count > 0)
                    {
                        entry = this.remotingInvokeList[0];
                        this.remotingInvokeList.RemoveAt(0);
                    }
                    else
                    {
                        entry = null;
                    }
                }
                if (entry != null)
                {
                    Delegate delegateInstance = entry.Delegate;
                    Type delegateType = delegateInstance.GetType();
                    try
                    {
                        // Only these six delegate types are run. An entry with any other delegate
                        // type keeps a null result and is still signalled, so its caller gets null
                        // back.
                        if (delegateType == typeof(VoidDelegate))
                        {
                            ((VoidDelegate)delegateInstance)();
                            entry.Result = null;
                        }
                        else if (delegateType == typeof(DoubleDelegate))
                        {
                            entry.Result = ((DoubleDelegate)delegateInstance)();
                        }
                        else if (delegateType == typeof(StringDelegate))
                        {
                            entry.Result = ((StringDelegate)delegateInstance)();
                        }
                        else if (delegateType == typeof(DoubleArrayDelegate))
                        {
                            entry.Result = ((DoubleArrayDelegate)delegateInstance)();
                        }
                        else if (delegateType == typeof(StringArrayDelegate))
                        {
                            entry.Result = ((StringArrayDelegate)delegateInstance)();
                        }
                        else if (delegateType == typeof(IntDelegate))
                        {
                            entry.Result = ((IntDelegate)delegateInstance)();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Handed to the remoting thread, which throws it to the caller.
                        entry.Exception = ex;
                    }
                    // This releases the remoting thread waiting in RemotingInvoke.
                    entry.Event.Set();
                }
            }
            while (entry != null);
        }
        #endregion

        public void LockProjectChangesAndExit()
        {
            // The flag is set and the menu is refreshed at once, so any menu entries that depend
            // on this lock state update immediately.
            this.lockProjectChangesAndExit = true;
            this.UpdateMenuMode();
        }

        public void UnlockProjectChangesAndExit()
        {
            // Clears the lock flag and refreshes the menu in the same order as locking.
            this.lockProjectChangesAndExit = false;
            this.UpdateMenuMode();
        }

        public bool TrySaveToRegistry(object value, string scope, string control, string property)
        {
            bool returnValue = false;
            try
            {
                StringBuilder stringBuilder = new StringBuilder();
                // Serializes the value as XML with no declaration and no namespace attributes.
                // Newlines become character entities, so the stored text contains no raw line
                // breaks.
                XmlSerializer xmlSerializer = new XmlSerializer(value.GetType());
                XmlWriter writer = XmlWriter.Create(stringBuilder, new XmlWriterSettings() { OmitXmlDeclaration = true, NewLineHandling = NewLineHandling.Entitize });
                xmlSerializer.Serialize(writer, value, new XmlSerializerNamespaces(new XmlQualifiedName[] { new XmlQualifiedName("", "") }));
                // Values are stored under the current user at Software\LORREVEX
                // Elektronik\<assembly title>\<scope>\<control>, with the property as the value
                // name. CreateSubKey creates any missing keys.
                RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(string.Format(@"Software\LORREVEX Elektronik\{0}\{1}\{2}", this.AssemblyTitle, scope, control));
                if (registryKey != null)
                {
                    registryKey.SetValue(property, stringBuilder.ToString(), RegistryValueKind.String);
                    registryKey.Close();
                    returnValue = true;
                }
            }
            catch { }
            return returnValue;
        }

        public object TryLoadFromRegistry(string scope, string control, string property, Type type)
        {
            object returnValue = null;
            try
            {
                // OpenSubKey opens the key read-only. A missing key or value gives null, and so
                // does text that cannot be deserialized into the requested type, because the catch
                // swallows the error.
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(string.Format(@"Software\LORREVEX Elektronik\{0}\{1}\{2}", this.AssemblyTitle, scope, control));
                if (registryKey != null)
                {
                    string value = registryKey.GetValue(property) as string;
                    registryKey.Close();
                    if (value != null)
                    {
                        XmlSerializer xmlSerializer = new XmlSerializer(type);
                        returnValue = xmlSerializer.Deserialize(new StringReader(value));
                    }
                }
            }
            catch { }
            return returnValue;
        }

        #region AutoSave

        private void AutoSaveTimerTick(object sender, EventArgs e)
        {
            try
            {
                // The first tick may come after a shorter interval. From then on the timer is set
                // to five minutes, which is 5 * 60 * 1000 = 300000 ms.
                if (this.autoSaveTimer.Interval < 5 * 60 * 1000)
                {
                    this.autoSaveTimer.Stop();
                    this.autoSaveTimer.Interval = 5 * 60 * 1000;
                    this.autoSaveTimer.Start();
                }
                this.TryStartAutoSave();
            }
            catch (Exception exception)
            {
                this.Logger.Log(this.GetType().ToString(), LogLevel.Warning, exception);
            }
        }

        public void TryStartAutoSave()
        {
            try
            {
                this.StartAutoSave();
            }
            catch (Exception exception)
            {
                this.Logger.Log(this.GetType().ToString(), LogLevel.Warning, exception);
            }
        }

        private void StartAutoSave()
        {
            // The first call only stores the current setup without layout as a baseline and writes
            // nothing. Later calls write a file only when that setup has changed, so layout-only
            // changes never start an auto-save.
            if (this.lastAutoSave == string.Empty)
            {
                this.lastAutoSave = this.GetSetupWithoutLayout();
            }
            else
            {
                string setup = this.GetSetupWithoutLayout();
                if (setup != this.lastAutoSave)
                {
                    this.lastAutoSave = setup;
                    // The path and the full setup with layout are captured on the calling thread.
                    // The file is then written on a delegate worker thread, so the caller does not
                    // wait for disk access.
                    string dataPath = Application.CommonAppDataPath + "\\AutoSave";
                    string setupWithLayout = this.GetSetup();
                    new VoidDelegate(() => this.AutoSave(setupWithLayout, dataPath)).BeginInvoke(null, null);
                }
            }
        }

        private void AutoSave(string setup, string dataPath)
        {
            try
            {
                // A failed save is tried once more after ten seconds. If the second try also
                // fails, the error is dropped and nothing is logged.
                this.TryAutoSave(dataPath, setup);
            }
            catch
            {
                Thread.Sleep(10000);
                try
                {
                    this.TryAutoSave(dataPath, setup);
                }
                catch
                {
                }
            }
        }

        private void TryAutoSave(string dataPath, string setup)
        {
            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }
            // Before writing, the oldest files matching the assembly title are deleted one by one,
            // by creation time, until fewer than ten remain. After the new file is written, the
            // folder holds at most ten auto-saves. The pattern matches any file whose name starts
            // with the assembly title.
            string[] files = Directory.GetFiles(dataPath, this.AssemblyTitle + "*.xml");
            while (files.Length >= 10)
            {
                DateTime minDate = DateTime.MaxValue;
                string minFile = string.Empty;
                foreach (string file in files)
                {
                    DateTime creationTime = File.GetCreationTime(file);
                    if (creationTime < minDate)
                    {
                        minDate = creationTime;
                        minFile = file;
                    }
                }
                if (minFile != string.Empty)
                {
                    File.Delete(minFile);
                }
                files = Directory.GetFiles(dataPath, this.AssemblyTitle + "*.xml");
            }
            // The file name joins the assembly title, the process id and the local time in
            // yyyyMMdd_HHmmss format. Two instances saving in the same second therefore still
            // write to different files.
            string fileName = string.Format("{0}\\{1}_{2}_{3}.xml", dataPath, this.AssemblyTitle, Process.GetCurrentProcess().Id, DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            StreamWriter streamWriter = new StreamWriter(fileName);
            try
            {
                streamWriter.Write(setup);
            }
            finally
            {
                // The writer is closed in the finally block, so the file handle is released even
                // when writing fails.
                streamWriter.Close();
            }
        }
        #endregion
    }
}
