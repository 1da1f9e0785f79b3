/*
 * Edits one user screen by changing its UserScreenOptions.UserControls list; the designer never
 * moves the screen's own controls. After each change the screen rebuilds itself through
 * CreateControls, and LoadControls refills the canvas with fresh copies made by
 * UserScreen.CreateControl. Each copy keeps its options entry in Tag, so a drag, a selection or
 * Delete knows which entry to change. While the designer is open, the menu item that opened it
 * stays disabled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LORREVEX.Framework.Options;
using LORREVEX.Framework.Visualization;

namespace LORREVEX.Framework.Forms
{
	/// <summary>
	/// The designer window of one user screen, opened from Visualization → Designer: adds controls
	/// of the listed types to the screen; a click selects a control, dragging moves it and Delete
	/// removes it. Each change is written to the screen's UserScreenOptions and the screen is
	/// rebuilt from them.
	/// </summary>
	public class Designer : Form
	{
		readonly UserScreen userScreen;
		readonly ToolStripMenuItem toolStripMenuItem;
		/// <summary>
		/// The two built-in types come first and user types are added after them without
		/// duplicates. The list box shows the types in this same order, so a list box index is also
		/// an index into this list.
		/// </summary>
		readonly List<Type> controlTypes = new List<Type> { typeof(DigitalIoControlEx), typeof(AnalogInputControl) };
		readonly ListBox typesListBox;
		readonly Button addButton;
		readonly Panel canvas;
		readonly Label statusLabel;
		Control selected;
		Point dragStart;
		bool dragging;

		public Designer(LORREVEX.Framework.Logger.Logger logger, UserScreen userScreen, ToolStripMenuItem toolStripMenuItem, ScriptEngine scriptEngine, Type[] userControls)
		{
			this.userScreen = userScreen;
			this.toolStripMenuItem = toolStripMenuItem;
			foreach (Type type in userControls)
			{
				if (!controlTypes.Contains(type))
				{
					controlTypes.Add(type);
				}
			}
			Text = "Designer - " + userScreen.Text;
			// The size it has when it is not maximized.
			Size = new Size(800, 500);
			KeyPreview = true;

			typesListBox = new ListBox();
			typesListBox.Dock = DockStyle.Fill;
			typesListBox.IntegralHeight = false;
			foreach (Type type in controlTypes)
			{
				typesListBox.Items.Add(type.Name);
			}
			typesListBox.SelectedIndex = 0;
			typesListBox.DoubleClick += AddButtonClick;

			addButton = new Button();
			addButton.Dock = DockStyle.Bottom;
			addButton.Text = "Add";
			addButton.Click += AddButtonClick;

			Panel typesPanel = new Panel();
			typesPanel.Dock = DockStyle.Left;
			typesPanel.Width = 180;
			typesPanel.Controls.Add(typesListBox);
			typesPanel.Controls.Add(addButton);

			canvas = new Panel();
			canvas.Dock = DockStyle.Fill;
			canvas.BorderStyle = BorderStyle.Fixed3D;
			canvas.MouseDown += CanvasMouseDown;

			statusLabel = new Label();
			statusLabel.Dock = DockStyle.Bottom;
			statusLabel.Height = 20;

			// Docking works in reverse order of adding. The status label docks first, then the
			// left panel, and the Fill canvas last, so it takes the space the other two leave. In
			// typesPanel the list box is added before the button for the same reason.
			Controls.Add(canvas);
			Controls.Add(typesPanel);
			Controls.Add(statusLabel);

			// One designer a screen: its menu item is enabled again when this one closes.
			toolStripMenuItem.Enabled = false;
			FormClosed += (sender, e) => toolStripMenuItem.Enabled = true;
			LoadControls();
		}

		/// <summary>
		/// Closes the designer when the main form's forms are deinitialized.
		/// </summary>
		public void Deinitialize()
		{
			Close();
		}

		/// <summary>
		/// Rebuilds the screen and the designer's copy of it from the options.
		/// </summary>
		void LoadControls()
		{
			userScreen.CreateControls();
			selected = null;
			// Disposing a control also removes it from canvas.Controls, so this loop ends when the
			// canvas is empty. The selection was cleared just before, because the selected control
			// is one of those being disposed.
			while (canvas.Controls.Count > 0)
			{
				canvas.Controls[0].Dispose();
			}
			foreach (UserScreenControlOptions userControl in userScreen.UserScreenOptions.UserControls)
			{
				Control control = UserScreen.CreateControl(userControl);
				if (control != null)
				{
					control.Tag = userControl;
					control.MouseDown += ControlMouseDown;
					control.MouseMove += ControlMouseMove;
					control.MouseUp += ControlMouseUp;
					canvas.Controls.Add(control);
				}
			}
			ShowStatus();
		}

		void AddButtonClick(object sender, EventArgs e)
		{
			// Math.Max maps a SelectedIndex of -1 to the first type. The new name is the type name
			// with its first letter lowered plus the first free number: with "digitalIoControlEx1"
			// taken, DigitalIoControlEx gives "digitalIoControlEx2".
			Type type = controlTypes[Math.Max(typesListBox.SelectedIndex, 0)];
			List<UserScreenControlOptions> userControls = userScreen.UserScreenOptions.UserControls;
			string baseName = char.ToLower(type.Name[0]) + type.Name.Substring(1);
			int number = 1;
			while (userControls.Exists(userControl => userControl.Name == baseName + number))
			{
				number++;
			}
			// Placed below the lowest control, so that it covers none.
			int top = 10;
			foreach (UserScreenControlOptions userControl in userControls)
			{
				// An entry at Y 10 that is 30 high moves top to 45.
				top = Math.Max(top, userControl.Location.Y + userControl.Size.Height + 5);
			}
			Size size;
			// A throwaway instance is created only to read the type's default size, and it is
			// disposed straight after.
			using (Control control = (Control)Activator.CreateInstance(type))
			{
				size = control.Size;
			}
			UserScreenControlOptions added = new UserScreenControlOptions
			{
				TypeName = type.FullName,
				Name = baseName + number,
				Location = new MainFormLayout.PointInt(10, top),
				Size = new MainFormLayout.SizeInt(size.Width, size.Height)
			};
			userControls.Add(added);
			LoadControls();
			// The new entry is last in the options list, so its copy is the last one LoadControls
			// adds to the canvas.
			SelectControl(canvas.Controls[canvas.Controls.Count - 1]);
		}

		void CanvasMouseDown(object sender, MouseEventArgs e)
		{
			SelectControl(null);
		}

		void ControlMouseDown(object sender, MouseEventArgs e)
		{
			SelectControl((Control)sender);
			if (e.Button == MouseButtons.Left)
			{
				dragging = true;
				// Mouse coordinates are relative to the control itself. Grabbed at (5, 5) and
				// moved to (12, 9), a control at Left 100 moves to Left 107 and 4 pixels down.
				// Both coordinates are clamped at 0.
				dragStart = e.Location;
			}
		}

		void ControlMouseMove(object sender, MouseEventArgs e)
		{
			if (dragging && sender == selected)
			{
				selected.Location = new Point(Math.Max(0, selected.Left + e.X - dragStart.X), Math.Max(0, selected.Top + e.Y - dragStart.Y));
				ShowStatus();
			}
		}

		void ControlMouseUp(object sender, MouseEventArgs e)
		{
			if (dragging && sender == selected)
			{
				dragging = false;
				UserScreenControlOptions userControl = (UserScreenControlOptions)selected.Tag;
				// The options entry and the screen change only when the control really moved, so a
				// plain click rebuilds nothing.
				if (selected.Left != userControl.Location.X || selected.Top != userControl.Location.Y)
				{
					userControl.Location = new MainFormLayout.PointInt(selected.Left, selected.Top);
					userScreen.CreateControls();
				}
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// KeyPreview, set in the constructor, lets the form see Delete even while a child
			// control has focus.
			if (e.KeyCode == Keys.Delete && selected != null)
			{
				userScreen.UserScreenOptions.UserControls.Remove((UserScreenControlOptions)selected.Tag);
				LoadControls();
				e.Handled = true;
			}
		}

		void SelectControl(Control control)
		{
			if (selected != null)
			{
				// The old selection gets the canvas colour back.
				selected.BackColor = canvas.BackColor;
			}
			selected = control;
			if (selected != null)
			{
				selected.BackColor = Color.LightSkyBlue;
			}
			ShowStatus();
		}

		void ShowStatus()
		{
			if (selected == null)
			{
				statusLabel.Text = "Add a control from the list; click a control to select it, drag it to move it, Delete removes it.";
			}
			else
			{
				statusLabel.Text = string.Format("{0} ({1}) at {2}, {3}", selected.Name, selected.GetType().Name, selected.Left, selected.Top);
			}
		}
	}
}
