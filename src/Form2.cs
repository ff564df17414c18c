/*
 * Shows a stereo image pair full screen, one image in each half of a borderless black form, and
 * lets the user page through a list of files. display turns the current file into a left and a
 * right bitmap. The pair comes from an MPO file holding two JPEG streams, from a JPS or PNS file
 * split down the middle, or from two files whose names differ by L and R. For MPO files,
 * get_exif_parallax may set a horizontal crop read from the second image's metadata. The key
 * handlers page through directory with current_dir_entry, swap the boxes, nudge the right box or
 * toggle cross-eyed viewing, and display resets the layout those keys changed. directory must be
 * set before any handler that reads it runs.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace SideBySide3D {
	public class Form2 : Form {
		private System.ComponentModel.IContainer components;

		public PictureBox pictureBox2_r;
		public PictureBox pictureBox2_l;

		/// <summary>
		/// True only while the last MPO's second image carried a readable offset; display clears it
		/// before every load, so other formats are never cropped.
		/// </summary>
		private bool use_parallax;
		/// <summary>
		/// Fraction of image width to crop, for example 0.015 for a stored 1.5; it only matters
		/// while use_parallax is true.
		/// </summary>
		private double parallax;

		/// <summary>
		/// File paths the paging keys walk through; the key handlers read it without a null check.
		/// </summary>
		public List<String> directory;
		/// <summary>
		/// Index into directory; the paging keys wrap it, so it stays between 0 and Count - 1.
		/// </summary>
		public int current_dir_entry;
	/// <summary>
	/// When true, display puts the left image in the right box and the right image in the left box,
	/// and skips vertical stretching.
	/// </summary>
	public bool crosseyed;

/// <summary>
/// True while F has swapped the boxes; display undoes the swap and clears this.
/// </summary>
private bool flipped;
/// <summary>
/// Set by any arrow key and never cleared, so every later display puts both boxes back at their
/// home positions.
/// </summary>
private bool moved;
/// <summary>
/// False until display has run once, so the images set before that are not disposed here.
/// </summary>
private bool own_images;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.pictureBox2_l = new System.Windows.Forms.PictureBox();
			this.pictureBox2_r = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2_l)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2_r)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox2_l
			// 
			this.pictureBox2_l.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
			this.pictureBox2_l.Location = new System.Drawing.Point(0, 0);
			this.pictureBox2_l.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox2_l.Name = "pictureBox2_l";
			this.pictureBox2_l.Size = new System.Drawing.Size(150, 300);
			this.pictureBox2_l.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBox2_l.TabIndex = 0;
			this.pictureBox2_l.TabStop = false;
			// 
			// pictureBox2_r
			// 
			this.pictureBox2_r.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Right)));
			this.pictureBox2_r.Location = new System.Drawing.Point(150, 0);
			this.pictureBox2_r.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox2_r.Name = "pictureBox2_r";
			this.pictureBox2_r.Size = new System.Drawing.Size(150, 300);
			this.pictureBox2_r.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBox2_r.TabIndex = 1;
			this.pictureBox2_r.TabStop = false;
			// 
			// Form2
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(300, 300);
			this.Controls.Add(this.pictureBox2_l);
			this.Controls.Add(this.pictureBox2_r);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "Form2";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SideBySide3D View";
			this.Shown += new System.EventHandler(this.Form2_Shown);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form2_FormClosed);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Form2_KeyPress);
			this.Resize += new System.EventHandler(this.Form2_Resize);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form2_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2_l)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2_r)).EndInit();
			this.ResumeLayout(false);

		}

		public Form2() {
			flipped = false;
			moved = false;
			InitializeComponent();
		}

		/// <summary>
		/// Each box takes half the form width, rounded down; a 1921-pixel form gives two 960-pixel
		/// boxes, with the right one starting at 960.
		/// </summary>
		private void Form2_Resize(object sender, System.EventArgs e) {
			pictureBox2_l.Width = this.Width / 2;
			pictureBox2_r.Left = this.Width / 2;
			pictureBox2_r.Width = this.Width / 2;
		}

		private void Form2_KeyPress(object sender, KeyPressEventArgs e) {
			switch (e.KeyChar) {
				case (char)Keys.Escape:
					this.Close();
					break;

				case 'F':
				case 'f':
					e.Handled = true;
					// F swaps the boxes' left edges, so the images trade sides without being
					// reloaded; pressing it again swaps them back.
					flipped = !flipped;
					int tmp_left = pictureBox2_l.Left;
					pictureBox2_l.Left = pictureBox2_r.Left;
					pictureBox2_r.Left = tmp_left;
					break;

				// X redraws the current file because the cross-eyed choice is applied while
				// display builds the bitmaps; with an empty directory no case matches and the key
				// is ignored.
				case 'X' when directory.Count > 0:
				case 'x' when directory.Count > 0:
					e.Handled = true;
					crosseyed = !crosseyed;
					display(directory[current_dir_entry]);
					break;
			}
		}

		/// <summary>
		/// Maximizing here fires Resize, which splits the screen width between the boxes; the
		/// cursor hidden here is shown again in Form2_FormClosed, so Hide and Show calls stay
		/// paired.
		/// </summary>
		private void Form2_Shown(object sender, System.EventArgs e) {
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			System.Windows.Forms.Cursor.Hide();
		}

		/// <summary>
		/// Decodes one file into left and right bitmaps, resets the box layout, builds the shown
		/// bitmaps for the viewing mode and then releases the previous ones. Only the MPO decode
		/// failure is caught; other load errors propagate to the caller.
		/// </summary>
		private void display(string infile_l) {
			// Cleared first, so only an MPO whose metadata parses turns cropping on.
			use_parallax = false;
			Image inimage;
			Image image_l;
			Image image_r;
			string ext = Path.GetExtension(infile_l);
			if (ext.Equals(".mpo", StringComparison.CurrentCultureIgnoreCase)) {
				// The whole file is read so the first image decodes from the start and the second
				// can be found by scanning the same bytes.
				byte[] bytes = File.ReadAllBytes(infile_l);
				MemoryStream tmp_stream = new MemoryStream(bytes);
				inimage = Image.FromStream(tmp_stream);
				image_l = new Bitmap(inimage);
				inimage.Dispose();
				int index;
				// Scanning starts at 4 so the first image's own start marker at offset 0 is not
				// matched.
				for (index = 4; index < bytes.Length - 4; index++)
				{
					// Stops at the first place where a start marker is directly followed by 0xFF
					// 0xE1; everything from there on is taken as the second image.
					if (bytes[index] == 0xff && bytes[index + 1] == 0xD8 && bytes[index + 2] == 0xff && bytes[index + 3] == 0xE1)
					{
						break;
					}
				}
				// If no marker matched, index ends near the end and these few bytes fail to decode,
				// which lands in the catch below.
				byte[] second_jpg = new byte[bytes.Length - index];
				// Copies the tail from the match to the end; a match at offset 9000 in a
				// 20000-byte file gives an 11000-byte array.
				int j = 0;
				for (; index < bytes.Length; index++)
				{
					second_jpg[j] = bytes[index];
					j++;
				}
				MemoryStream tmp_stream2 = new MemoryStream(second_jpg);
				try {
					inimage = Image.FromStream(tmp_stream2);
					image_r = new Bitmap(inimage);
					// Metadata is read from the second image only; it sets use_parallax and
					// parallax before the branch below uses them.
					get_exif_parallax(inimage.PropertyItems);
					inimage.Dispose();
					tmp_stream.Dispose();
				}
				catch (System.ArgumentException) {
					// Returns before any box changes, so the previous pair stays shown.
					MessageBox.Show(infile_l + "\nThis file do not contain two images, not a valid MPO file", "SideBySide3D Error:", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return;
				}

			}
			else if (ext.Equals(".jps", StringComparison.CurrentCultureIgnoreCase) || ext.Equals(".pns", StringComparison.CurrentCultureIgnoreCase))
			{
				inimage = Image.FromFile(infile_l);
				// Each half is its own bitmap at half the source width; a 1001-wide source gives
				// two 500-wide halves, and its last column is not shown.
				image_l = new Bitmap(inimage.Width / 2, inimage.Height);
				image_r = new Bitmap(inimage.Width / 2, inimage.Height);
				Graphics graph_l = Graphics.FromImage(image_l);
				Graphics graph_r = Graphics.FromImage(image_r);

				// Drawing the full source into the half-width bitmap keeps only its left half,
				// because anything past the bitmap edge is clipped.
				graph_l.DrawImage(inimage, 0, 0, inimage.Width, inimage.Height);
				// Drawing at minus half the width leaves only the right half of the source in this
				// bitmap; the left half went into image_l.
				graph_r.DrawImage(inimage, -inimage.Width/2, 0, inimage.Width, inimage.Height);
				graph_l.Dispose();
				graph_r.Dispose();
				inimage.Dispose();
				
			}
			else {

				inimage = Image.FromFile(infile_l);
				image_l = new Bitmap(inimage);
				// The right file's name is the left one's with the letter of its last "l."
				// replaced and its case kept: img_L.JPG gives img_R.JPG, and img_l.png gives
				// img_r.png.
				int li = infile_l.LastIndexOf("l.", StringComparison.CurrentCultureIgnoreCase);
				string infile_r = infile_l.Substring(0, li);
				if (infile_l.Substring(li, 1) == "L") {
					infile_r += "R";
				}
				else {
					infile_r += "r";
				}
				infile_r += infile_l.Substring(li + 1);

				inimage.Dispose();
				inimage = Image.FromFile(infile_r);
				image_r = new Bitmap(inimage);
				inimage.Dispose();
			}

			// What an earlier display made is released once the new images are shown; the first
			// images come from Form1, which releases its own.
			Image shown_l = own_images ? pictureBox2_l.Image : null;
			Image shown_r = own_images ? pictureBox2_r.Image : null;
			own_images = true;

			// Undoes an F swap so the left box is back on the left before new images go in.
			if (flipped) {
				flipped = false;
				pictureBox2_l.Left = 0;
				pictureBox2_r.Left = this.Width / 2;
			}

			if (moved)
			{
				pictureBox2_l.Left = 0;
				pictureBox2_l.Top = 0;
				pictureBox2_r.Left = this.Width / 2;
				pictureBox2_r.Top = 0;
			}

			// Cross-eyed viewing swaps which box gets which image and keeps the source height.
			if (crosseyed)
			{
				if (use_parallax)
				{
					// Both images lose the same number of columns. With parallax 0.015 and width
					// 4000, px_l is -60 and the output is 3940 wide; a positive value crops the
					// right box's image on its left edge, a negative one crops the left box's
					// image.
					int px_l = -Math.Abs((int) (parallax * image_l.Width));
					int px_r = -Math.Abs((int)(parallax * image_r.Width));
					int width_l = image_l.Width + px_l;
					int width_r = image_r.Width + px_r;
					Image outimage_l = new Bitmap(width_l, image_l.Height);
					Image outimage_r = new Bitmap(width_r, image_r.Height);
					Graphics outgraph_l = Graphics.FromImage(outimage_l);
					Graphics outgraph_r = Graphics.FromImage(outimage_r);
					if (parallax >= 0.0) {
						outgraph_l.DrawImage(image_l, px_l, 0, image_l.Width, image_l.Height);
						outgraph_r.DrawImage(image_r, 0, 0, image_r.Width, image_r.Height);
					}
					else
					{
						outgraph_l.DrawImage(image_l, 0, 0, image_l.Width, image_l.Height);
						outgraph_r.DrawImage(image_r, px_r, 0, image_r.Width, image_r.Height);
					}
					outgraph_l.Dispose();
					outgraph_r.Dispose();
					image_l.Dispose();
					image_r.Dispose();

					// The left-eye image goes to the right box here, matching the cross-eyed
					// layout.
					pictureBox2_r.Image = outimage_l;
					pictureBox2_l.Image = outimage_r;
				}
				else {

					pictureBox2_r.Image = image_l;
					pictureBox2_l.Image = image_r;
				}
			}
			else {
				// Side-by-side output is drawn at twice the source height with bicubic scaling, so
				// a 4000 by 3000 image becomes 4000 by 6000 before the Zoom box fits it in.
				if (use_parallax)
				{
					// Cropping works as in the cross-eyed branch, but the left image stays in the
					// left box.
					int px_l = -Math.Abs((int)(parallax * image_l.Width));
					int px_r = -Math.Abs((int)(parallax * image_r.Width));
					int width_l = image_l.Width + px_l;
					int width_r = image_r.Width + px_r;
					Image outimage_l = new Bitmap(width_l, 2 * image_l.Height);
					Image outimage_r = new Bitmap(width_r, 2 * image_r.Height);
					Graphics outgraph_l = Graphics.FromImage(outimage_l);
					Graphics outgraph_r = Graphics.FromImage(outimage_r);
					outgraph_l.InterpolationMode = InterpolationMode.HighQualityBicubic;
					outgraph_r.InterpolationMode = InterpolationMode.HighQualityBicubic;
					if (parallax >= 0.0) {
						outgraph_l.DrawImage(image_l, px_l, 0, image_l.Width, 2 * image_l.Height);
						outgraph_r.DrawImage(image_r, 0, 0, image_r.Width, 2 * image_r.Height);
					}
					else
					{
						outgraph_l.DrawImage(image_l, 0, 0, image_l.Width, 2 * image_l.Height);
						outgraph_r.DrawImage(image_r, px_r, 0, image_r.Width, 2 * image_r.Height);
					}
					outgraph_l.Dispose();
					outgraph_r.Dispose();
					image_l.Dispose();
					image_r.Dispose();

					pictureBox2_l.Image = outimage_l;
					pictureBox2_r.Image = outimage_r;
				}
				else
				{
					// Without an offset, both images keep their full width and only the height is
					// doubled.
					Image outimage_l = new Bitmap(image_l.Width, 2 * image_l.Height);
					Image outimage_r = new Bitmap(image_r.Width, 2 * image_r.Height);
					Graphics outgraph_l = Graphics.FromImage(outimage_l);
					Graphics outgraph_r = Graphics.FromImage(outimage_r);
					outgraph_l.InterpolationMode = InterpolationMode.HighQualityBicubic;
					outgraph_r.InterpolationMode = InterpolationMode.HighQualityBicubic;
					outgraph_l.DrawImage(image_l, 0, 0, image_l.Width, 2 * image_l.Height);
					outgraph_r.DrawImage(image_r, 0, 0, image_r.Width, 2 * image_r.Height);
					outgraph_l.Dispose();
					outgraph_r.Dispose();
					image_l.Dispose();
					image_r.Dispose();

					pictureBox2_l.Image = outimage_l;
					pictureBox2_r.Image = outimage_r;
				}
			}
			// The previous bitmaps are released only after the boxes hold the new ones, so a box
			// never shows a disposed image.
			if (shown_l != null) {
				shown_l.Dispose();
				shown_r.Dispose();
			}
		}

		/// <summary>
		/// Looks for a property with id 37500, length 512 and type 7 and checks its first eight
		/// bytes against a fixed value. It then walks the entry table that property points to,
		/// looking for entry 0xb211 holding one value of type 10. Values are read from
		/// property.Value in machine byte order, as BitConverter does. Any mismatch leaves
		/// use_parallax false.
		/// </summary>
		private void get_exif_parallax(PropertyItem[] propertyItems) {
			foreach (PropertyItem property in propertyItems) {
					if (property.Id == 37500 && property.Len == 512 && property.Type == 7) {
						if (BitConverter.ToInt64(property.Value, 0) != 5569907405376607558) {
							use_parallax = false;
							return;
						}
						// Bytes 8 to 11 hold the offset of the entry table, which starts with a
						// 16-bit entry count.
						int ptr = BitConverter.ToInt32(property.Value, 8);
						short maker_count = BitConverter.ToInt16(property.Value, ptr);
						ptr += 2;
						// Each entry is 12 bytes: 2 for the id, 2 for the type, 4 for the count
						// and 4 for a value offset; a count of 3 checks offsets ptr, ptr + 12 and
						// ptr + 24.
						while (maker_count != 0) {
							UInt16 id = BitConverter.ToUInt16(property.Value, ptr);
							short type = BitConverter.ToInt16(property.Value, ptr + 2);
							int count = BitConverter.ToInt32(property.Value, ptr + 4);
							if (id == 0xb211 && type == 10 && count == 1) {
								int val_ptr = BitConverter.ToInt32(property.Value, ptr + 8);
								int numerator = BitConverter.ToInt32(property.Value, val_ptr);
								int denominator = BitConverter.ToInt32(property.Value, val_ptr + 4);
								// The stored value is divided by 100: numerator 15 over
								// denominator 10 gives 0.015, a 60-column crop on a 4000-pixel
								// image.
								parallax = (double) numerator/denominator/100.0;
								use_parallax = true;
								return;
							}
							ptr += 12;
							maker_count--;
						}
					}
			}
			// Reached when no property matches or its table lacks the entry.
			use_parallax = false;
			return;
		}

		/// <summary>
		/// Arrow keys move only the right box, by 1 pixel or by 8 with Shift, so the pair can be
		/// aligned by eye; the paging keys change current_dir_entry and redraw.
		/// </summary>
		private void Form2_KeyDown(object sender, KeyEventArgs e) {
			switch (e.KeyCode) {
				case Keys.Left:
					e.Handled = true;
					moved = true;
					if (e.Shift)
					{
						pictureBox2_r.Left -= 8;
					}
					else
					{
						pictureBox2_r.Left -= 1;
					}
					// Refresh repaints the box at its new place at once.
					pictureBox2_r.Refresh();
					break;

				case Keys.Right:
					e.Handled = true;
					moved = true;
					if (e.Shift)
					{
						pictureBox2_r.Left += 8;
					}
					else
					{
						pictureBox2_r.Left += 1;
					}
					pictureBox2_r.Refresh();
					break;

				case Keys.Up:
					e.Handled = true;
					moved = true;
					if (e.Shift)
					{
						pictureBox2_r.Top -= 8;
					}
					else
					{
						pictureBox2_r.Top -= 1;
					}
					pictureBox2_r.Refresh();
					break;

				case Keys.Down:
					e.Handled = true;
					moved = true;
					if (e.Shift)
					{
						pictureBox2_r.Top += 8;
					}
					else
					{
						pictureBox2_r.Top += 1;
					}
					pictureBox2_r.Refresh();
					break;

				case Keys.PageDown when directory.Count > 0:						
					e.Handled = true;
					// Wraps from the last entry to the first: with 5 files, index 4 goes to 0.
					if (current_dir_entry == directory.Count - 1)
					{
						current_dir_entry = 0;
					}
					else
					{
						current_dir_entry += 1;
					}
					display(directory[current_dir_entry]);						
					break;

				case Keys.PageUp when directory.Count > 0:						
					e.Handled = true;
					// Wraps from the first entry to the last: with 5 files, index 0 goes to 4.
					if (current_dir_entry == 0)
					{
						current_dir_entry = directory.Count - 1;
					}
					else
					{
						current_dir_entry -= 1;
					}
					display(directory[current_dir_entry]);						
					break;

				case Keys.Home when directory.Count > 0:
					e.Handled = true;
					current_dir_entry = 0;					
					display(directory[current_dir_entry]);
					break;

				case Keys.End when directory.Count > 0:
					e.Handled = true;
					current_dir_entry = directory.Count - 1;
					display(directory[current_dir_entry]);
					break;
			}
		}

		private void Form2_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e) {
			System.Windows.Forms.Cursor.Show();
		}

	}
}
