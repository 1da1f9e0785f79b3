/*
 * Builds the USB hub options dialog. It adds one global options control first, then one control
 * per configured hub line, each tied to its line by instance number.
 */
using System;
using System.Windows.Forms;
using LORREVEX.Framework.Forms;
using LORREVEX.Framework.Options;

namespace LORREVEX.Options
{
   public class USBHub8OptionsDialog : OptionsDialog
   {
      USBHub8GlobalOptionsControlBase usbHub8GlobalOptionsControlBase;
      USBHub8OptionsControl[] usbHub8OptionsControls;

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      void InitializeComponent()
      {
         this.SuspendLayout();
         //
         // USBHub8OptionsDialog
         //
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.ClientSize = new System.Drawing.Size(620, 325);
         this.Name = "USBHub8OptionsDialog";
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.ResumeLayout(false);

      }

      System.ComponentModel.IContainer components = null;

      public USBHub8OptionsDialog(MainForm mainForm,
         string defaultFileName) : base(mainForm, defaultFileName)
      {
         // inicializace komponent
         InitializeComponent();
      }

      public override void InitializeDialog()
      {
         // Any exception ends setup silently, leaving the dialog with the controls added before
         // it.
         try
         {
            // Sized for the largest allowed line count, while the loop below fills only the
            // configured count; later slots stay null.
            usbHub8OptionsControls = new USBHub8OptionsControl[USBHub8LinesOptions.MaxCount];

            // insert global instrument options control
            usbHub8GlobalOptionsControlBase =
               new USBHub8GlobalOptionsControlBase();
            AddOptionsControl(usbHub8GlobalOptionsControlBase);

            for (int i = 0; i < ((USBHub8OptionsData)OptionsData).USBHub8GlobalOptions.Count; i++)
            {
               if (((USBHub8OptionsData)OptionsData).USBHub8GlobalOptions.USBHub8LineOptions[i].CardName ==
                   String.Empty)
                  ((USBHub8OptionsData)OptionsData).USBHub8GlobalOptions.USBHub8LineOptions[i].CardName =
                     "USBHub " + (i + 1);

               usbHub8OptionsControls[i] = new USBHub8OptionsControl();
               usbHub8OptionsControls[i].InstanceNumber = i;
               usbHub8OptionsControls[i].InstanceName = "USBHub " + (i + 1);
               AddOptionsControl(usbHub8OptionsControls[i]);
            }
         }
         catch
         {
         }
      }
   }
}
