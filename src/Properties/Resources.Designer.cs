namespace LORREVEX.Properties
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LORREVEX.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap amber_on_16
        {
            get
            {
                object obj = ResourceManager.GetObject("amber_on_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap green_off_16
        {
            get
            {
                object obj = ResourceManager.GetObject("green_off_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap green_on_16
        {
            get
            {
                object obj = ResourceManager.GetObject("green_on_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static byte[] Help
        {
            get
            {
                object obj = ResourceManager.GetObject("Help", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static System.Drawing.Bitmap red_on_16
        {
            get
            {
                object obj = ResourceManager.GetObject("red_on_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap white_off_16
        {
            get
            {
                object obj = ResourceManager.GetObject("white_off_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap white_on_16
        {
            get
            {
                object obj = ResourceManager.GetObject("white_on_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap yellow_on_16
        {
            get
            {
                object obj = ResourceManager.GetObject("yellow_on_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string FileNotFoundMessage
        {
            get
            {
                return ResourceManager.GetString("FileNotFoundMessage", resourceCulture);
            }
        }

        internal static string FilterFileBTL
        {
            get
            {
                return ResourceManager.GetString("FilterFileBTL", resourceCulture);
            }
        }

        internal static string NoFileNameMessage
        {
            get
            {
                return ResourceManager.GetString("NoFileNameMessage", resourceCulture);
            }
        }
    }
}
