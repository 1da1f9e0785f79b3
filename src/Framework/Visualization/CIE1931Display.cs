/*
 * Fills the background of a PolygonDisplay with a chromaticity image computed pixel by pixel. Each
 * pixel's position within the axis ranges XMin to XMax and YMin to YMax becomes x and y, with z =
 * 100 - x - y. ConvertXyztoRGB turns these into RGB through the 3x3 colorMatrix, and the result is
 * scaled so its brightest channel equals Gamma. AdjustImage rebuilds the bitmap on construction,
 * on resize and on scale change, and whenever ColorMatrix, Gamma or ShowCIE1931 changes while the
 * image is shown.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;

namespace LORREVEX.Framework.Visualization
{
	/// <summary>
	/// Polygon display with a CIE1931 color background.
	/// </summary>
	[ToolboxBitmap(typeof(Led), "CIE1931Display.bmp")]
	public class CIE1931Display : PolygonDisplay
	{

		#region Member variables
		private bool showCIE1931;
		private byte gamma;
		/// <summary>
		/// Row-major 3x3: row r is matrix[3r] to matrix[3r+2] and yields output channel r (red,
		/// green, blue).
		/// </summary>
		private double[] colorMatrix;
		private IContainer components = null;
		#endregion Member variables
		#region Constructor/Destructor

		public CIE1931Display()
		{
			colorMatrix = new double[9] {1.8464881, -0.5521299, -0.2766458, -0.982663, 2.0044755, -0.0690396, 0.0736477, -0.145302, 1.3018376};
			showCIE1931 = true;
			gamma = 255;
			InitializeComponent();
			// InitializeComponent sets the size before it hooks Resize, so this explicit call
			// builds the first image.
			AdjustImage();
		}
		#endregion Constructor/Destructor

		/// <summary>
		/// Gets or sets the 3x3 color matrix
		/// </summary>
		[Category("CIE1931Display")]
		public double[] ColorMatrix
		{
			get
			{
				return colorMatrix;
			}
			set
			{
				// Compared by reference, so assigning the same array again after editing its
				// elements does not rebuild the image.
				if (value != colorMatrix)
				{
					if (value.Length != 9)
					{
						throw (new System.ArgumentException ("Wrong color matrix length (must be nine)"));
					}
					colorMatrix = value;
					if (showCIE1931)
					{
						AdjustImage();
						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the gamma used to display CIE1931
		/// </summary>
		[Category("CIE1931Display")]
		public byte Gamma
		{
			get
			{
				return gamma;
			}
			set
			{
				if (gamma != value)
				{
					gamma = value;
					if (showCIE1931)
					{
						AdjustImage();
						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the flag which decides to display CIE1931
		/// </summary>
		[Category("CIE1931Display")]
		public bool ShowCIE1931
		{
			get
			{
				return showCIE1931;
			}
			set
			{
				if (showCIE1931 != value)
				{
					showCIE1931 = value;
					if (showCIE1931)
					{
						AdjustImage();
						Invalidate();
					}
					else
					{
						base.Image = null;
						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Shows the CIE image
		/// </summary>		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Image Image
		{
			// There is no setter; only AdjustImage sets the image, through base.Image.
			get
			{
				return base.Image;
			}
		}

		private void AdjustImage()
		{
			if (!showCIE1931)
			{
				base.Image = null;
				return;
			}

			// The image leaves BoarderSpace free on each side; a control no larger than twice that
			// keeps its current image.
			float border = 2 * BoarderSpace;
			int imageWidth = Convert.ToInt32(ClientRectangle.Width - border);
			int imageHeight = Convert.ToInt32(ClientRectangle.Height - border);

			if (imageWidth > 0 && imageHeight > 0)
			{
				Bitmap bitmap = new Bitmap (imageWidth, imageHeight, PixelFormat.Format32bppArgb);

				for (int x = 0; x < imageWidth; x++)
				{
					for (int y = 0; y < imageHeight; y++)
					{
						Color pixelColor;
						try
						{
							double valueX = XMin*100 + (((double)x / imageWidth)	* (100 * (XMax - XMin)));
							// Rows run top to bottom while y grows upward: row 0 maps to YMax*100
							// and the bottom edge to YMin*100. For example, with XMin 0 and XMax
							// 0.8, column 50 of 100 gives valueX 40.
							double valueY = YMin*100 + (((double)(100 - (100 * ((double)y / imageHeight)))) * (YMax - YMin));				
							double valueZ = 100 - (valueX + valueY);

							int[] rgb = ConvertXyztoRGB(new double[] {valueX, valueY, valueZ}, colorMatrix);
							rgb[0] = Math.Max(0, Math.Min(255, rgb[0]));
							rgb[1] = Math.Max(0, Math.Min(255, rgb[1]));
							rgb[2] = Math.Max(0, Math.Min(255, rgb[2]));

							// For example, (255,128,0) with gamma 128 becomes (128,64,0). If all
							// three channels are 0, brightest is 0; any exception from that division
							// lands in the catch, which paints the pixel black.
							double brightest = Math.Max(Math.Max(rgb[0], rgb[1]), rgb[2]);
							pixelColor = Color.FromArgb(255, (int) ((rgb[0] / brightest) * gamma), (int) ((rgb[1] / brightest) * gamma), (int) ((rgb[2] / brightest) * gamma));
						}
						catch (Exception)
						{
							// Color.FromArgb throws for channel values outside 0 to 255, so a
							// pixel whose scaled values fall out of range is painted black.
							pixelColor = Color.Black;
						}
						bitmap.SetPixel(x, y, pixelColor);
					}
				}
				base.Image = bitmap;
			}
		}

		private static int[] ConvertXyztoRGB(double[] xyz, double[] matrix)
		{
			double[] scaledXyz = new double[3];
			double[] factor = new double[3];
			int[] returnValues = new int[3];
			for(int y = 0; y < 3; y++)
			{
				scaledXyz[y] = xyz[y] / 100;
			}

			for (int y = 0; y < 3; y++)
			{
				// For example, xyz (40, 40, 20) with the default first row gives 0.4*1.8464881 +
				// 0.4*(-0.5521299) + 0.2*(-0.2766458) = 0.4624, which times 255 is 117.9 and
				// rounds to 118.
				factor[y] = scaledXyz[0] * matrix[y * 3] + scaledXyz[1] * matrix[1 + y * 3] + scaledXyz[2] * matrix[2 + y * 3] * 1;
				returnValues[y] = Convert.ToInt32(factor[y] * 255);
			}

			return returnValues;
		}
		private void CIE1931DisplayResize(object sender, System.EventArgs e)
		{
			AdjustImage();
		}
		
		private void CIE1931DisplayScaleChanged(object sender, System.EventArgs e)
		{
			if (showCIE1931)
			{
				AdjustImage();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// CIE1931Display
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "CIE1931Display";
			this.Size = new System.Drawing.Size(419, 251);

			this.ScaleChanged += new PolygonDisplay.ScaleChangedEventHandler(CIE1931DisplayScaleChanged);
			this.Resize += new System.EventHandler(this.CIE1931DisplayResize);
			this.ResumeLayout(false);		
		}

		#endregion Component Designer generated code
	}
}
