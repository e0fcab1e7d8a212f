/*
 * Displays an image's basic attributes and its embedded property items in two list views on
 * separate tabs. loadImage keeps the image and fills both lists in one pass through
 * loadImageAttribute. The basic facts come from Image members and getImageFormat. Each property
 * item is turned into a name and a display value by PropertyItemFormat.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace torveren
{
	/// <summary>
	/// Summary description for ImageProperty.
	/// </summary>
	public class ImageProperty : System.Windows.Forms.Form
	{
        /// <summary>
        /// Set by loadImage. loadImageAttribute reads it, so it must be assigned first.
        /// </summary>
        private Image m_Image;
        private System.Windows.Forms.TabControl tabProperty;
        private System.Windows.Forms.TabPage tabAttribute;
        private System.Windows.Forms.TabPage tabMetaData;
        private System.Windows.Forms.ListView lvwAttribute;
        private System.Windows.Forms.ListView lvwMetaData;
        private System.ComponentModel.Container components = null;

		public ImageProperty()
		{
			InitializeComponent();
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
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageProperty));
            this.tabProperty = new System.Windows.Forms.TabControl();
            this.tabAttribute = new System.Windows.Forms.TabPage();
            this.lvwAttribute = new System.Windows.Forms.ListView();
            this.tabMetaData = new System.Windows.Forms.TabPage();
            this.lvwMetaData = new System.Windows.Forms.ListView();
            this.tabProperty.SuspendLayout();
            this.tabAttribute.SuspendLayout();
            this.tabMetaData.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabProperty
            // 
            this.tabProperty.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.tabAttribute,
            this.tabMetaData});
            this.tabProperty.Location = new System.Drawing.Point(8, 8);
            this.tabProperty.Name = "tabProperty";
            this.tabProperty.SelectedIndex = 0;
            this.tabProperty.Size = new System.Drawing.Size(456, 328);
            this.tabProperty.TabIndex = 0;
            // 
            // tabAttribute
            // 
            this.tabAttribute.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.lvwAttribute});
            this.tabAttribute.Location = new System.Drawing.Point(4, 25);
            this.tabAttribute.Name = "tabAttribute";
            this.tabAttribute.Size = new System.Drawing.Size(448, 299);
            this.tabAttribute.TabIndex = 1;
            this.tabAttribute.Text = "Image Attribute";
            // 
            // lvwAttribute
            // 
            this.lvwAttribute.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwAttribute.MultiSelect = false;
            this.lvwAttribute.Name = "lvwAttribute";
            this.lvwAttribute.Size = new System.Drawing.Size(448, 299);
            this.lvwAttribute.TabIndex = 0;
            this.lvwAttribute.View = System.Windows.Forms.View.Details;
            // 
            // tabMetaData
            // 
            this.tabMetaData.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.lvwMetaData});
            this.tabMetaData.Location = new System.Drawing.Point(4, 25);
            this.tabMetaData.Name = "tabMetaData";
            this.tabMetaData.Size = new System.Drawing.Size(448, 299);
            this.tabMetaData.TabIndex = 0;
            this.tabMetaData.Text = "Meta Data";
            // 
            // lvwMetaData
            // 
            this.lvwMetaData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvwMetaData.MultiSelect = false;
            this.lvwMetaData.Name = "lvwMetaData";
            this.lvwMetaData.Size = new System.Drawing.Size(448, 299);
            this.lvwMetaData.TabIndex = 1;
            this.lvwMetaData.View = System.Windows.Forms.View.Details;
            // 
            // ImageProperty
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(472, 344);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.tabProperty});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ImageProperty";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Image Property";
            this.tabProperty.ResumeLayout(false);
            this.tabAttribute.ResumeLayout(false);
            this.tabMetaData.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        public void loadImage(Image img)
        {

            // Columns and rows are added without clearing, so a second call on the same form
            // appends a second set.
            m_Image = img;
            loadImageAttribute();
        }

        private void loadImageAttribute()
        {
            ListViewItem oListViewItem;

            // Holds the IDs of every property item stored in the image. An image with none gives
            // an empty metadata list but still fills the attribute tab.
            int[] arrItems = m_Image.PropertyIdList;
            // Has the same length as arrItems and is filled by index. Slot i holds the item for
            // arrItems[i], or stays null when reading it fails.
            PropertyItem[] arrPropertyItem = new PropertyItem[arrItems.Length];

            int idxItem = 0;
            string sName = "";
            string sValue = "";

            PropertyItemFormat oPIF = new PropertyItemFormat();

            // A width of -2 sizes each column to fit its header text.
            lvwAttribute.Columns.Add("Attribute", -2, HorizontalAlignment.Left);
            lvwAttribute.Columns.Add("Value", -2, HorizontalAlignment.Left);
            //Show basic Image attribute in listview control
            oListViewItem = new ListViewItem("Format", 0);
            oListViewItem.SubItems.Add(getImageFormat(m_Image.RawFormat));
            lvwAttribute.Items.Add(oListViewItem);
            
            oListViewItem = new ListViewItem("Width", 1);
            oListViewItem.SubItems.Add("" + m_Image.Width);
            lvwAttribute.Items.Add(oListViewItem);

            oListViewItem = new ListViewItem("Height", 0);
            oListViewItem.SubItems.Add("" + m_Image.Height);
            lvwAttribute.Items.Add(oListViewItem);

            oListViewItem = new ListViewItem("Horizontal Resolution", 0);
            oListViewItem.SubItems.Add("" + m_Image.HorizontalResolution);
            lvwAttribute.Items.Add(oListViewItem);

            oListViewItem = new ListViewItem("Vertical Resolution", 0);
            oListViewItem.SubItems.Add("" + m_Image.VerticalResolution);
            lvwAttribute.Items.Add(oListViewItem);

            lvwMetaData.Columns.Add("Attribute", -2, HorizontalAlignment.Left);
            lvwMetaData.Columns.Add("Value", -2, HorizontalAlignment.Left);

            //Show Others Image attribute in listview control
            foreach (int iPropertyId in arrItems)
            {
                // A failure reading or formatting one property drops only that row, and the loop
                // moves on to the next ID.
                try
                {
                    arrPropertyItem[idxItem] = m_Image.GetPropertyItem(iPropertyId);

                    // The value is formatted first. getPropertyNameByID then receives both the
                    // name and the value by reference, so it sets the name and can replace the
                    // formatted value.
                    sValue = oPIF.FormatValue(arrPropertyItem[idxItem]);
                    oPIF.getPropertyNameByID(iPropertyId, ref sName, ref sValue);
                    oListViewItem = new ListViewItem(sName, 0);
                    oListViewItem.SubItems.Add(sValue);
                    lvwMetaData.Items.Add(oListViewItem);
                }
                catch (Exception)
                {
                }
                // Incremented outside the try so the array index stays in step with the ID even
                // after a failure.
                idxItem++;
            }

            // Set after filling, widening the value column beyond its header-based width so longer
            // values show.
            lvwMetaData.Columns[1].Width = 270;
        }

        /// <summary>
        /// Compares the raw format against ten standard ImageFormat values using Equals and returns
        /// a short name. Any other format yields "unidentified format".
        /// </summary>
        private string getImageFormat(ImageFormat imgFormat)
        {
            string sImageFormat = "unidentified format";
            if (imgFormat.Equals(ImageFormat.Bmp))
                sImageFormat = "BMP";
            else if (imgFormat.Equals(ImageFormat.Emf))
                sImageFormat = "EMF";
            else if (imgFormat.Equals(ImageFormat.Exif))
                sImageFormat = "EXIF";
            else if (imgFormat.Equals(ImageFormat.Gif))
                sImageFormat = "GIF";
            else if (imgFormat.Equals(ImageFormat.Icon))
                sImageFormat = "Icon";
            else if (imgFormat.Equals(ImageFormat.Jpeg))
                sImageFormat = "JPEG";
            else if (imgFormat.Equals(ImageFormat.MemoryBmp))
                sImageFormat = "MemoryBMP";
            else if (imgFormat.Equals(ImageFormat.Png))
                sImageFormat = "PNG";
            else if (imgFormat.Equals(ImageFormat.Tiff))
                sImageFormat = "TIFF";
            else if (imgFormat.Equals(ImageFormat.Wmf))
                sImageFormat = "WMF";
            return sImageFormat;
        }

    }// class
}// namespace    
