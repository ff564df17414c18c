/*
 * Loads a stereo pair into two thumbnails and opens Form2 to show it full-screen, either
 * side-by-side or cross-eyed. A pair can come from an MPO file holding two JPEGs back to back,
 * with parallax read from EXIF maker data. It can also come from a JPS/PNS file split into halves,
 * or from a left image whose name ends in "l" that has a matching "r" file; the right slot can
 * also be set by hand. get_image_l is the hub: the command line, left click/drop/dialog, stereo
 * files given to the right slot, and the Page Up/Down/Home/End stepping all set infile_l and then
 * call it. It fills myImage_l, myImage_r, use_parallax and parallax, and rebuilds the folder list
 * when the folder changes. The view methods read those fields, so they only run once both images
 * are set.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;

namespace SideBySide3D
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Two separate dialogs, one per slot; each FileOk handler reads the FileName of its own
        /// dialog.
        /// </summary>
        private OpenFileDialog ofd_l = new OpenFileDialog();
        private OpenFileDialog ofd_r = new OpenFileDialog();
        private string infile_l, infile_r;                        // will contan filename
        private Image myImage_l,myImage_r;                        // will contanin the image
        private bool use_parallax;                                // use parallax corrections on mpo files
        private double parallax;                                  // extent of parallax correction in 1/100 %
        
        private string dir;                                       // directory of samples
        private List<string> directory;                           // contents of samples
        private int current_dir_entry;                            // current entry in contents
        /// <summary>
        /// Standard dialog filter syntax: alternating description and pattern fields split by '|',
        /// with patterns inside one field split by ';'.
        /// </summary>
        private string filter="All supported images (see below)|*.jpg;*.jpeg;*.gif;*.png;*.tif;*.tiff;*.bmp;*.wmf;*.mpo;*.jps;*.pns|JPEG image (*.jpg)|*jpg;*.jpeg|Gif (*.gif)|*.gif|Ping image (*.png)|*.png|TIFF image (*.tif)|*.tif|Multipicture (*.mpo)|*.mpo|Stereo JPEG (*.jps)|*.jps|Stereo Ping (*.pns)|*.pns|All files (*.*)|*.*";
        
        public Form1()
        {
            InitializeComponent();
            ofd_l.Filter = filter;
            ofd_l.FileOk += new System.ComponentModel.CancelEventHandler(OnOfd_l);
            pictureBox_l.AllowDrop = true;
            ofd_r.Filter = filter;
            ofd_r.FileOk += new System.ComponentModel.CancelEventHandler(OnOfd_r);
            pictureBox_r.AllowDrop = true;

            // Element 0 is the program path, so a file passed as the first argument is at index 1
            // and is loaded as the left image.
            string[] cmdLineArgs = System.Environment.GetCommandLineArgs();

            // An empty dir never matches a real folder, so the first get_image_l call always scans
            // the folder.
            dir = "";
            directory = new List<string>();
            // -1 means no file loaded yet; get_image_l sets it to 0 or to the matching list index.
            current_dir_entry=-1;
            
            if(cmdLineArgs.Length>1)
            {
                infile_l = Path.GetFullPath(cmdLineArgs[1]);
                get_image_l();
            }
        }

        private void pictureBox_l_Click(object sender, EventArgs e)
        {
            ofd_l.ShowDialog();
        }

        private void pictureBox_l_DragDrop(object sender, DragEventArgs e)
        {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

            // Only the first dropped file is used; any others are ignored.
            infile_l = files[0];
            get_image_l();
        }

        // OpenFileDialog box
        private void OnOfd_l(object Sender, CancelEventArgs e)
        {
            infile_l = ofd_l.FileName;
            get_image_l();
        }

        // show left image thingy
        private void get_image_l()
        {
            // Reset on every load so a parallax value from an earlier MPO never applies to a later
            // file; only get_exif_parallax sets it back to true.
            use_parallax = false;

            if (Path.GetExtension(infile_l).Equals(".mpo", StringComparison.CurrentCultureIgnoreCase))
            {
                int index;

                // The whole file is read into memory so the bytes can be scanned for the start of
                // the second image and also decoded.
                byte[] bytes = System.IO.File.ReadAllBytes(infile_l);
                MemoryStream tmpStream = new System.IO.MemoryStream(bytes);
                Image tmpImage = Image.FromStream(tmpStream);
                // Copying into a new Bitmap gives an image that no longer depends on tmpStream, so
                // the stream can be released later.
                myImage_l = new Bitmap(tmpImage);
                tmpImage.Dispose();
                pictureBox_l.Image = myImage_l;

                // JFIF first index
                for (index = 4; index < bytes.Length - 4; index++)
                {
                    // The search starts at offset 4 so the first image's own header at offset 0 is
                    // skipped. If no match is found, index stops at Length-4, only four bytes are
                    // copied, and decoding them throws the ArgumentException handled below.
                    if (bytes[index] == 255 && bytes[index + 1] == 216 && bytes[index + 2] == 255 && bytes[index + 3] == 225)
                    {
                        break;
                    }
                }

                // 0xffd8ffe1 is JPEG's Start-of-Image and App1 markers, which mark the start of the second image.
                byte[] tmpbytes = new byte[bytes.Length - index];
                int j = 0;
                // Copies everything from the found marker to the end of the file, so the second
                // JPEG starts at offset 0 of mpo2.
                for (; index < bytes.Length; index++)
                {
                    tmpbytes[j] = bytes[index];
                    j++;
                }
                MemoryStream mpo2 = new System.IO.MemoryStream(tmpbytes);
                try
                {
                    tmpImage = Image.FromStream(mpo2);
                    myImage_r = new Bitmap(tmpImage);
                    // The parallax comes from the second image's EXIF items, read before tmpImage
                    // is disposed.
                    get_exif_parallax(tmpImage.PropertyItems);
                    tmpImage.Dispose();
                    // tmpStream must stay open until here because GDI+ reads lazily from the stream
                    // behind an Image made with FromStream.
                    tmpStream.Dispose();
                    // Cleared because the right image now comes from inside the same file, not
                    // from a separate file.
                    infile_r = "";
                    pictureBox_r.Image = myImage_r;
                }
                catch (ArgumentException)
                {
                    MessageBox.Show(infile_l + "\nThis file do not contain two images, not a valid MPO file", "SideBySide3D Error:", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                if (Path.GetExtension(infile_l).Equals(".jps", StringComparison.CurrentCultureIgnoreCase) || Path.GetExtension(infile_l).Equals(".pns", StringComparison.CurrentCultureIgnoreCase))
                {
                    Image tmpImage = Image.FromFile(infile_l);
                    // Each half is half the source width, rounded down; e.g. a 2000x1080 source
                    // gives two 1000x1080 bitmaps.
                    myImage_l = new Bitmap(tmpImage.Width / 2, tmpImage.Height);
                    myImage_r = new Bitmap(tmpImage.Width / 2, tmpImage.Height);
                    Graphics gfx_l = Graphics.FromImage(myImage_l);
                    Graphics gfx_r = Graphics.FromImage(myImage_r);
                    // Drawing the full image at x 0 into a half-width bitmap keeps only its left
                    // half.
                    gfx_l.DrawImage(tmpImage, 0, 0, tmpImage.Width, tmpImage.Height);
                    // Shifting the source left by half its width puts its right half on the
                    // canvas; for the 2000-wide example, source columns 1000..1999 land at 0..999.
                    gfx_r.DrawImage(tmpImage, -tmpImage.Width / 2, 0, tmpImage.Width, tmpImage.Height);
                    gfx_l.Dispose();
                    gfx_r.Dispose();
                    tmpImage.Dispose();
                    pictureBox_l.Image = myImage_l;
                    pictureBox_r.Image = myImage_r;
                    infile_r = "";
                }
                else
                {
                    // not detecting right image needs manual input
                    Image tmpImage = Image.FromFile(infile_l);
                    myImage_l = new Bitmap(tmpImage);
                    pictureBox_l.Image = myImage_l;
                    String fnameNoExt = Path.GetFileNameWithoutExtension(infile_l);
                    // Pair detection works by name: a base name ending in l/L, e.g. "photo_l.jpg",
                    // gives the candidate "photo_r.jpg".
                    if (fnameNoExt.EndsWith("l", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // The base name ends in "l" and the extension starts with the only dot
                        // after it, so the last "l." match is that final letter.
                        int i = infile_l.LastIndexOf("l.", StringComparison.CurrentCultureIgnoreCase);
                        string tmpString = infile_l.Substring(0, i);
                        // The case of the original letter is kept, so "L" becomes "R" and "l"
                        // becomes "r".
                        if (infile_l.Substring(i, 1) == "L")
                        {
                            tmpString += "R";
                        }
                        else
                        {
                            tmpString += "r";
                        }
                        // Adds back the extension, starting at the dot after the replaced letter.
                        tmpString += infile_l.Substring(i + 1);
                        if (File.Exists(tmpString))
                        {
                            infile_r = tmpString;
                            tmpImage.Dispose();
                            tmpImage = Image.FromFile(infile_r);
                            myImage_r = new Bitmap(tmpImage);
                            pictureBox_r.Image = myImage_r;
                        }
                    }
                    tmpImage.Dispose();
                }
            }

            // and the file system, to be able to go in sequence
            if (!dir.Equals(Path.GetDirectoryName(infile_l)))
            {
                // The list is rebuilt only when the folder changes; stepping within one folder
                // keeps the same list and order.
                dir = Path.GetDirectoryName(infile_l);
                String[] entrys = Directory.GetFiles(dir);
                // Sorted with the default string comparer, which sets the order for Page Up/Down
                // and Home/End.
                Array.Sort(entrys);

                if (directory.Count > 0)
                {
                    directory.Clear();
                }
                foreach (String entry in entrys)
                {
                    // Files that hold both images are always listed.
                    if (Path.GetExtension(entry).Equals(".mpo", StringComparison.CurrentCultureIgnoreCase) || Path.GetExtension(entry).Equals(".jps", StringComparison.CurrentCultureIgnoreCase) || Path.GetExtension(entry).Equals(".pns", StringComparison.CurrentCultureIgnoreCase))
                    {
                        directory.Add(entry);
                    }
                    else
                    {
                        // Single images are listed only if they are the left half of a pair whose
                        // right file exists, using the same name rule as above; other images in
                        // the folder are skipped.
                        if (Path.GetExtension(entry).Equals(".jpg", StringComparison.CurrentCultureIgnoreCase) || Path.GetExtension(entry).Equals(".jpeg", StringComparison.CurrentCultureIgnoreCase) || Path.GetExtension(entry).Equals(".gif", StringComparison.CurrentCultureIgnoreCase) || Path.GetExtension(entry).Equals(".png", StringComparison.CurrentCultureIgnoreCase) || Path.GetExtension(entry).Equals(".tif", StringComparison.CurrentCultureIgnoreCase) || Path.GetExtension(entry).Equals(".tiff", StringComparison.CurrentCultureIgnoreCase)|| Path.GetExtension(entry).Equals(".wmf", StringComparison.CurrentCultureIgnoreCase))
                        {
                            String fnameNoExt = Path.GetFileNameWithoutExtension(entry);
                            if (fnameNoExt.EndsWith("l", StringComparison.CurrentCultureIgnoreCase))
                            {
                                int i = entry.LastIndexOf("l.", StringComparison.CurrentCultureIgnoreCase);
                                string tmpString = entry.Substring(0, i);
                                if (entry.Substring(i, 1) == "L")
                                {
                                    tmpString += "R";
                                }
                                else
                                {
                                    tmpString += "r";
                                }
                                tmpString += entry.Substring(i + 1);
                                if (File.Exists(tmpString))
                                {
                                    directory.Add(entry);
                                }
                            }
                        }
                    }
                }
            }
            // If the loaded file is not in the list (for example an unpaired image), the index
            // falls back to 0, so the next step moves to entry 1.
            current_dir_entry = 0;

            // find current eintry in directory
            for (int i = 0; i < directory.Count; i++)
            {
                // Matching uses exact string equality against the paths returned by
                // Directory.GetFiles, so the path has to be written the same way.
                if (infile_l.Equals(directory[i]))
                {
                    current_dir_entry = i;
                    break;
                }
            }

            button_view.Enabled = myImage_l != null && myImage_r != null;
            if (use_parallax)
            {
                // parallax is a fraction of the image width, so multiplying by 100 shows it as a
                // percentage; e.g. 0.015 is shown as "1.5%".
                parallax_txt.Text = (parallax * 100).ToString() + "%";
            }
            else
            {
                parallax_txt.Text = "";
            }
        }

        // get parallax data from undocumented exif-tag 37500
        private void get_exif_parallax(PropertyItem[] propertyItems)
        {
            int index = 0;
            int offset;
            Int16 number;
            // All EXIF items of the second MPO image are checked. Type 7 is the EXIF UNDEFINED
            // byte type, so Value is read as a raw byte block.
            foreach (PropertyItem property in propertyItems)
            {
                if (property.Id == 37500 && property.Type == 7)
                {
                    // The first eight bytes must equal a fixed signature; otherwise the block is
                    // not parsed and no correction is used.
                    if (BitConverter.ToInt64(property.Value, 0) != 5569907405376607558)
                    {
                        use_parallax = false;
                        return;
                    }

                    // BitConverter reads in the machine's byte order, which is little-endian on
                    // x86/x64 Windows. Bytes 8..11 hold the offset, inside Value, of an entry
                    // table; its first two bytes give the entry count.
                    index = BitConverter.ToInt32(property.Value, 8);
                    number = BitConverter.ToInt16(property.Value, index);
                    index += 2;

                    // first looks for tag 45585 that is parallax
                    while (number != 0)
                    {
                        UInt16 tag = BitConverter.ToUInt16(property.Value, index);
                        Int16 type = BitConverter.ToInt16(property.Value, index + 2);
                        Int32 count = BitConverter.ToInt32(property.Value, index + 4);

                        // Type 10 is EXIF SRATIONAL, a signed numerator/denominator pair, so the
                        // fourth field is an offset inside Value to the two 32-bit integers.
                        if (tag == 45585 && type == 10 && count == 1)
                        {
                            offset = BitConverter.ToInt32(property.Value, index + 8);
                            Int32 numerator = BitConverter.ToInt32(property.Value, offset);
                            Int32 denominator = BitConverter.ToInt32(property.Value, offset + 4);
                            // A zero numerator means no shift, so the correction is turned off
                            // rather than cropping by 0.
                            if (numerator == 0)
                            {
                                use_parallax = false;
                                return;
                            }
                            // Dividing by 100 turns the stored percent into a fraction of width;
                            // e.g. 150/100 gives 1.5 percent and parallax 0.015. The sign is kept
                            // and picks which image is cropped in the view methods.
                            parallax = numerator / (double)denominator / 100.0;
                            use_parallax = true;
                            return;
                        }
                        index += 12;
                        number--;
                    }
                }
            }
            use_parallax = false;
        }

        // show right imagesthingy
        private void pictureBox_r_Click(object sender, EventArgs e)
        {
            ofd_r.ShowDialog();
        }

        private void pictureBox_r_DragDrop(object sender, DragEventArgs e)
        {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

            // MPO/JPS/PNS files hold both images, so a file of that kind dropped on the right slot
            // loads as a full pair through get_image_l instead.
            if (Path.GetExtension(files[0]).Equals(".mpo", StringComparison.CurrentCultureIgnoreCase) || Path.GetExtension(files[0]).Equals(".jps", StringComparison.CurrentCultureIgnoreCase) || Path.GetExtension(files[0]).Equals(".pns", StringComparison.CurrentCultureIgnoreCase))
            {
                infile_l = files[0];
                get_image_l();
            }
            else
            {
                infile_r = files[0];
                get_image_r();
            }
        }

        private void OnOfd_r(object Sender, CancelEventArgs e)
        {
            if (Path.GetExtension(ofd_r.FileName).Equals(".mpo", StringComparison.CurrentCultureIgnoreCase) || Path.GetExtension(ofd_r.FileName).Equals(".jps", StringComparison.CurrentCultureIgnoreCase) || Path.GetExtension(ofd_r.FileName).Equals(".pns", StringComparison.CurrentCultureIgnoreCase))
            {
                infile_l = ofd_r.FileName;
                get_image_l();
            }
            else
            {
                infile_r = ofd_r.FileName;
                get_image_r();
            }
        }

        /// <summary>
        /// Replaces only the right image; the left image, the folder list and the parallax state
        /// stay as they were.
        /// </summary>
        private void get_image_r()
        {
            // Copying into a new Bitmap and disposing the file-backed image stops the Image from
            // keeping the file open.
            Image tmpImage = Image.FromFile(infile_r);
            myImage_r = new Bitmap(tmpImage);
            tmpImage.Dispose();
            pictureBox_r.Image = myImage_r;
            button_view.Enabled = myImage_l != null && myImage_r != null;
        }

        // view side by side
        private void button_view_Click(object sender, EventArgs e)
        {
            // The Form2 created here is shown modally and disposed when the using block ends,
            // after the bitmaps below have been shown.
            using (Form2 f2 = new Form2())
            {
                if (use_parallax)
                {
                    // The shift is made negative whatever the sign of parallax; e.g. width 3584
                    // and parallax 0.015 give l_x = -53 and a canvas 3531 wide.
                    int l_x = -Math.Abs((int)(parallax * myImage_l.Width));
                    int r_x = -Math.Abs((int)(parallax * myImage_r.Width));
                    int width_l = myImage_l.Width + l_x;
                    int width_r = myImage_r.Width + r_x;
                    // Each eye is drawn at twice its height, giving the 1:2 aspect shown for
                    // side-by-side mode.
                    Bitmap bitmap_l = new Bitmap(width_l, 2 * myImage_l.Height);
                    Bitmap bitmap_r = new Bitmap(width_r, 2 * myImage_r.Height);
                    Graphics gfx_l = Graphics.FromImage(bitmap_l);
                    Graphics gfx_r = Graphics.FromImage(bitmap_r);
                    gfx_l.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    gfx_r.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    // Positive parallax crops the left edge of the left image (drawn at -53, so
                    // columns 53..3583 show) and the right edge of the right image; negative
                    // parallax does the opposite.
                    if (parallax >= 0.0)
                    {
                        gfx_l.DrawImage(myImage_l, l_x, 0, myImage_l.Width, 2 * myImage_l.Height);
                        gfx_r.DrawImage(myImage_r, 0, 0, myImage_r.Width, 2 * myImage_r.Height);
                    } 
                    else
                    {
                        gfx_l.DrawImage(myImage_l,0 , 0, myImage_l.Width, 2 * myImage_l.Height);
                        gfx_r.DrawImage(myImage_r, r_x, 0, myImage_r.Width, 2 * myImage_r.Height);
                    }
                    gfx_l.Dispose();
                    gfx_r.Dispose();
                    // Form2 gets the same list object and the current index, so it works on the
                    // same stereo sequence.
                    f2.directory = directory;
                    f2.current_dir_entry = current_dir_entry;
                    f2.pictureBox2_l.Image = bitmap_l;
                    f2.pictureBox2_r.Image = bitmap_r;
                    f2.ShowDialog(this);
                    // The stretched copies are owned here and freed once the modal Form2 returns;
                    // myImage_l and myImage_r stay loaded.
                    bitmap_l.Dispose();
                    bitmap_r.Dispose();
                }
                else
                {
                    Bitmap bitmap_l = new Bitmap(myImage_l.Width, 2 * myImage_l.Height);
                    Bitmap bitmap_r = new Bitmap(myImage_r.Width, 2 * myImage_r.Height);
                    Graphics gfx_l = Graphics.FromImage(bitmap_l);
                    Graphics gfx_r = Graphics.FromImage(bitmap_r);
                    gfx_l.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    gfx_r.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    gfx_l.DrawImage(myImage_l, 0, 0, myImage_l.Width, 2 * myImage_l.Height);
                    gfx_r.DrawImage(myImage_r, 0, 0, myImage_r.Width, 2 * myImage_r.Height);
                    gfx_l.Dispose();
                    gfx_r.Dispose();
                    f2.directory = directory;
                    f2.current_dir_entry = current_dir_entry;
                    f2.crosseyed = false;
                    f2.pictureBox2_l.Image = bitmap_l;
                    f2.pictureBox2_r.Image = bitmap_r;
                    f2.ShowDialog(this);
                    bitmap_l.Dispose();
                    bitmap_r.Dispose();
                }
            }
        }
        /// <summary>
        /// Case-insensitive check against 11 extensions; used by the drag-enter handlers to accept
        /// or refuse a drop, looking only at the first file.
        /// </summary>
        private bool imageExtension(string ext)
        {
            if (ext.Equals(".mpo", StringComparison.CurrentCultureIgnoreCase))
            {
            return true;
            }
            if (ext.Equals(".jpg", StringComparison.CurrentCultureIgnoreCase))
            {
            return true;
            }
            if (ext.Equals(".jpeg", StringComparison.CurrentCultureIgnoreCase))
            {
            return true;
            }
            if (ext.Equals(".jps", StringComparison.CurrentCultureIgnoreCase))
            {
            return true;
            }
            if (ext.Equals(".gif", StringComparison.CurrentCultureIgnoreCase))
            {
            return true;
            }
            if (ext.Equals(".png", StringComparison.CurrentCultureIgnoreCase))
            {
            return true;
            }
            if (ext.Equals(".pns", StringComparison.CurrentCultureIgnoreCase))
            {
            return true;
            }
            if (ext.Equals(".tif", StringComparison.CurrentCultureIgnoreCase))
            {
            return true;
            }
            if (ext.Equals(".tiff", StringComparison.CurrentCultureIgnoreCase))
            {
            return true;
            }
            if (ext.Equals(".bmp", StringComparison.CurrentCultureIgnoreCase))
            {
            return true;
            }
            if (ext.Equals(".wmf", StringComparison.CurrentCultureIgnoreCase))
            {
            return true;
            }
            return false;
        }

        /// <summary>
        /// Callers check that directory is not empty. Moving past the last entry wraps to 0.
        /// </summary>
        private void next_file()
        {
            if (current_dir_entry == directory.Count - 1)
            {
                current_dir_entry = 0;
            }
            else
            {
                current_dir_entry++;
            }
            infile_l = directory[current_dir_entry];
            // Cleared because get_image_l finds the right image again from the new left file.
            infile_r = "";
            get_image_l();
        }

        private void previous_file()
        {
            // A value of -1 or 0 wraps to the last entry; the keys step only when the list holds
            // an entry.
            if (current_dir_entry <= 0)
            {
                current_dir_entry = directory.Count - 1;
            }
            else
            {
                current_dir_entry--;
            }
            infile_l = directory[current_dir_entry];
            infile_r = "";
            get_image_l();
        }

        private void first_file()
        {
            current_dir_entry = 0;
            infile_l = directory[current_dir_entry];
            infile_r = "";
            get_image_l();
        }

        private void last_file()
        {
            current_dir_entry = directory.Count - 1;
            infile_l = directory[current_dir_entry];
            infile_r = "";
            get_image_l();
        }

        // crosseyed view
        private void crosseyed_view()
        {
            using (Form2 f2 = new Form2())
            {
                if (use_parallax)
                {
                    int l_x = -Math.Abs((int)(parallax * myImage_l.Width));
                    int r_x = -Math.Abs((int)(parallax * myImage_r.Width));
                    int width_l = myImage_l.Width + l_x;
                    int width_r = myImage_r.Width + r_x;
                    Bitmap bitmap_l = new Bitmap(width_l, myImage_l.Height);
                    Bitmap bitmap_r = new Bitmap(width_r, myImage_r.Height);
                    Graphics gfx_l = Graphics.FromImage(bitmap_l);
                    Graphics gfx_r = Graphics.FromImage(bitmap_r);
                    if (parallax >= 0.0)
                    {
                        gfx_l.DrawImage(myImage_l, l_x, 0, myImage_l.Width, myImage_l.Height);
                        gfx_r.DrawImage(myImage_r, 0, 0, myImage_r.Width, myImage_r.Height);
                    } 
                    else
                    {
                        gfx_l.DrawImage(myImage_l,0 , 0, myImage_l.Width, myImage_l.Height);
                        gfx_r.DrawImage(myImage_r, r_x, 0, myImage_r.Width, myImage_r.Height);
                    }
                    gfx_l.Dispose();
                    gfx_r.Dispose();
                    f2.directory = directory;
                    f2.current_dir_entry = current_dir_entry;
                    f2.crosseyed = true;
                    f2.pictureBox2_r.Image = bitmap_l;
                    f2.pictureBox2_l.Image = bitmap_r;
                    f2.ShowDialog(this);
                    bitmap_l.Dispose();
                    bitmap_r.Dispose();
                }
                else
                {
                    // Without parallax the loaded images are passed directly with no copy; they
                    // stay owned by this form and are not disposed here.
                    f2.directory = directory;
                    f2.current_dir_entry = current_dir_entry;
                    f2.crosseyed = true;
                    f2.pictureBox2_r.Image = myImage_l;
                    f2.pictureBox2_l.Image = myImage_r;
                    f2.ShowDialog(this);
                }
            }
        }

        // dragging enter
        private void pictureBox_l_DragEnter(object sender, DragEventArgs e)
        {
            // The drop effect is set from the first file's extension only; a drop with no file
            // list is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && imageExtension(Path.GetExtension(((string[])e.Data.GetData(DataFormats.FileDrop))[0])))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void pictureBox_r_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && imageExtension(Path.GetExtension(((string[])e.Data.GetData(DataFormats.FileDrop))[0])))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }
        
        // keys pressed
        private void Form1_KeyPress(object sender, KeyPressEventArgs e)
        {
            switch(e.KeyChar)
            {
                case '\u001B':                                     // esc
                    e.Handled = true;
                    // Esc ends the whole application, not just this dialog.
                    Application.Exit();
                    break;
                case 'L':
                case 'l':
                    e.Handled = true;
                    ofd_l.ShowDialog();
                    break;
                case 'R':
                case 'r':
                    e.Handled = true;
                    ofd_r.ShowDialog();
                    break;
                case 'X':
                case 'x':
                    e.Handled = true;
                    // Cross-eyed view needs both images; without them, 'x' is swallowed and does
                    // nothing.
                    if (myImage_l != null && myImage_r != null)
                    {
                        crosseyed_view();
                    }
                    break;
            }
        }

        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Next:               // page down
                    e.Handled = true;
                    // Stepping needs a left file loaded first; that file's folder scan fills the
                    // directory list, which may hold no stereo set at all.
                    if (infile_l != null && infile_l.Length>1 && directory.Count > 0)
                    {
                        next_file();
                    }
                    break;

                case System.Windows.Forms.Keys.Prior:             // page up
                    e.Handled = true;
                    if (infile_l != null && infile_l.Length>1 && directory.Count > 0)
                    {
                        previous_file();
                    }
                    break;
                case System.Windows.Forms.Keys.Home:             // home
	                e.Handled = true;
	                if (infile_l != null && infile_l.Length>1 && directory.Count > 0)
                    {
                        first_file();
	                }
	                break;

                case System.Windows.Forms.Keys.End:             // end
                    e.Handled = true;
	                if (infile_l != null && infile_l.Length>1 && directory.Count > 0)
                    {
                        last_file();
	                }
	                break;
            }
        }

        private void help_Click(object sender, EventArgs e)
        {
            AboutBox("Help and about for SideBySide3D", "Purpose: Show stereo images fullscreen on a PC connected to a 3D TV\nwith side-by-side mode. Handles .mpo .jps and pairs of jpg\nLeft image is \"master\". Right image needs to be set only if automatic detect fails\nAccepts images on command line, by clicking thumbnail area or drag-and-drop\nto the thumbnail area.\n\nIt will adjust for parallax with fujifilm .mpo's. In the dialogbox you will get a\npersentage which is higher for closer focus\n\nIn dialogbox: pressing-\nenter or \"View\" => fullscreen side-by-side for 3D TV (1:2 aspect)\n'x' => fullscreen crosseyed mode swapped left-right (1:1 aspect)\nPage Up/Down => previous/next stereo pair\nEsc => close SideBySide3D\n\nIn fullscreen: pressing-\n'x' => toggle crosseyed mode on/off\n'f' => flipp i.e. swap left/right\nPage Up/Down => previous/next stereo pair\narrows => move the right image\nshift arrow => move right image faster\nEsc => close fullscreen, back to dialog\n\nName jpg pairs same with 'l' and 'r' in the end for autodetect. I.e. *l.jpg etc.\n\nSideBySide3D does not save anything, adjustments are temporary.\n\nUnistall: just delete the SideBySide3D.exe and any links you created.\n\nDisclaimer: SideBySide3D is free, but copyright by me.\nAs such there is no guarantee for it to be useful, working or free from bugs.\nAny use or non use is your own resposiblity.");
            // Puts focus back on the View button after the help box closes.
            ActiveControl = button_view;
        }

        /// <summary>
        /// Builds a plain message form in code and shows it modally, returning the button the user
        /// chose.
        /// </summary>
        public static DialogResult AboutBox(string title, string promptText)
        {
            Form form = new Form();
            Label label = new Label();
            Button buttonOk = new Button();

            form.Text = title;
            label.Text = promptText;
            buttonOk.Text = "OK";
            buttonOk.DialogResult = DialogResult.OK;

            label.SetBounds(9, 9, 372, 13);
            buttonOk.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            // The first size places the bottom-right anchored OK button; the second resize moves
            // it along with that corner, so it stays below the label text.
            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new Control[] { label, buttonOk });
            // Width is at least 300 and at least 10 pixels past the auto-sized label; height is at
            // least 107 and at least 50 below the label.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), Math.Max(form.ClientSize.Height, label.Bottom + 50));
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = buttonOk;

            DialogResult dialogResult = form.ShowDialog();
            // A form shown with ShowDialog is hidden on close, not disposed, so it is disposed
            // here.
            form.Dispose();
            return dialogResult;
        }
    }
}
