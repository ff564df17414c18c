using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows.Forms;

namespace SideBySide3D.Tests
{
    static class Helpers
    {
        const string child_mode = "SIDEBYSIDE3D_START";

        // The runner takes no arguments here, since Form1 reads the first argument as a picture.
        // With child_mode set, this is the program started by a test: Program.Main runs, the main
        // window is reported once it is up, and Esc then ends the program.
        public static int Main(string[] args)
        {
            if (Environment.GetEnvironmentVariable(child_mode) == null)
            {
                // Not ConsoleRunner.Run: the watcher it leaves running after the tests can crash Mono's exit.
                using (var runner = new Xunit.Runner.InProc.SystemConsole.ConsoleRunner(args))
                {
                    return runner.EntryPoint().GetAwaiter().GetResult();
                }
            }
            Application.Idle += report;
            typeof(Form1).Assembly.EntryPoint.Invoke(null, new object[0]);
            return 0;
        }

        static void report(object sender, EventArgs e)
        {
            Application.Idle -= report;
            Form f = Application.OpenForms[0];
            Console.WriteLine(f.Text + "|" + f.Icon.Size + "|" + state(f));
            raise(f, "OnKeyDown", new KeyEventArgs(Keys.Next));
            Console.WriteLine(state(f));
            raise(f, "OnKeyPress", new KeyPressEventArgs('\u001B'));
        }

        public static string state(Form f)
        {
            return colour(box(f, "pictureBox_l").Image) + "|" + colour(box(f, "pictureBox_r").Image) + "|" + f.Controls["button_view"].Enabled;
        }

        // Runs this test program as the program itself, in folder, with args; returns its output.
        public static string start(string folder, string args)
        {
            var info = new ProcessStartInfo("mono", "\"" + typeof(Helpers).Assembly.Location + "\" " + args)
            {
                WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true
            };
            info.EnvironmentVariables[child_mode] = "1";
            using (Process p = Process.Start(info))
            {
                bool ended = p.WaitForExit(30000);
                if (!ended) { p.Kill(); }
                Xunit.Assert.True(ended, "the program did not end");
                return p.StandardOutput.ReadToEnd().Replace("\r", "");
            }
        }

        public static PictureBox box(Control f, string name)
        {
            return (PictureBox)f.Controls[name];
        }

        // The colour at the middle of a picture, as one of the plain colours the tests draw.
        public static string colour(Image image)
        {
            if (image == null) { return "none"; }
            Color c = ((Bitmap)image).GetPixel(image.Width / 2, image.Height / 2);
            Color[] plain = { Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Cyan, Color.Magenta, Color.White, Color.Black };
            return plain.OrderBy(p => Math.Abs(p.R - c.R) + Math.Abs(p.G - c.G) + Math.Abs(p.B - c.B)).First().Name;
        }

        public static IEnumerable<Control> all(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x)));
        }

        public static void raise(Control c, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
        }

        public static object field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static object call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        // Drags file onto box as the desktop does: the drop follows only when DragEnter allows it.
        public static DragDropEffects drop(Control box, string file)
        {
            var e = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            raise(box, "OnDragEnter", e);
            if (e.Effect != DragDropEffects.None) { raise(box, "OnDragDrop", e); }
            return e.Effect;
        }

        public static Form1 main_window()
        {
            var f = new Form1();
            f.Show();
            return f;
        }

        // The main window with file dropped on its left thumbnail.
        public static Form1 loaded(string file)
        {
            Form1 f = main_window();
            drop(box(f, "pictureBox_l"), file);
            return f;
        }

        // Runs open, which shows the modal window titled title; check gets that window once it is
        // up, and the window is closed after it unless check has closed it.
        public static void with_dialog(string title, Action open, Action<Form> check)
        {
            ExceptionDispatchInfo failure = null;
            bool seen = false;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form d = Application.OpenForms.Cast<Form>().FirstOrDefault(w => w.Text == title && w.Visible);
                if (d == null) { return; }
                timer.Stop();
                seen = true;
                try { check(d); }
                catch (Exception ex) { failure = ExceptionDispatchInfo.Capture(ex); }
                if (d.Visible) { d.Close(); }
            };
            timer.Start();
            open();
            timer.Dispose();
            failure?.Throw();
            Xunit.Assert.True(seen, title + " was not shown");
        }

        // A folder with the three kinds of stereo set, each in its own colours, and two files
        // that are no set: a_l.jpg/a_r.jpg red/blue, b.mpo yellow/cyan with parallax 150/100,
        // c.jps magenta/lime, x_l.jpg with no partner and notes.txt; its folder lone holds no set,
        // only another x_l.jpg.
        public static string folder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "sbs3d-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "lone"));
            File.WriteAllBytes(Path.Combine(dir, "lone", "x_l.jpg"), jpeg(Color.White, 200, 100));
            File.WriteAllBytes(Path.Combine(dir, "a_l.jpg"), jpeg(Color.Red, 200, 100));
            File.WriteAllBytes(Path.Combine(dir, "a_r.jpg"), jpeg(Color.Blue, 200, 100));
            File.WriteAllBytes(Path.Combine(dir, "b.mpo"), mpo(jpeg(Color.Yellow, 200, 100), with_maker_note(jpeg(Color.Cyan, 200, 100))));
            using (var b = new Bitmap(400, 100))
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(Color.Magenta);
                g.FillRectangle(Brushes.Lime, 200, 0, 200, 100);
                b.Save(Path.Combine(dir, "c.jps"), ImageFormat.Jpeg);
            }
            File.WriteAllBytes(Path.Combine(dir, "x_l.jpg"), jpeg(Color.White, 200, 100));
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "not a picture");
            return dir;
        }

        public static byte[] jpeg(Color colour, int width, int height)
        {
            using (var b = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(b))
            using (var m = new MemoryStream())
            {
                g.Clear(colour);
                b.Save(m, ImageFormat.Jpeg);
                return m.ToArray();
            }
        }

        // Two JPEGs, the second at an offset that is not a multiple of 4.
        public static byte[] mpo(byte[] first, byte[] second)
        {
            var m = new MemoryStream();
            m.Write(first, 0, first.Length);
            m.SetLength((m.Length + 3) / 4 * 4 + 1);
            m.Position = m.Length;
            m.Write(second, 0, second.Length);
            return m.ToArray();
        }

        // Puts an APP1 Exif block right after the start marker, whose 512-byte Fujifilm maker note
        // (tag 37500) holds entry 0xB211, the parallax 150/100.
        public static byte[] with_maker_note(byte[] jpg)
        {
            var tiff = new MemoryStream();
            var w = new BinaryWriter(tiff);
            w.Write(Encoding.ASCII.GetBytes("II*\0")); w.Write(8);
            w.Write((short)1); w.Write((ushort)0x8769); w.Write((short)4); w.Write(1); w.Write(26); w.Write(0);
            w.Write((short)1); w.Write((ushort)37500); w.Write((short)7); w.Write(512); w.Write(44); w.Write(0);
            var note = new byte[512];
            Encoding.ASCII.GetBytes("FUJIFILM").CopyTo(note, 0);
            var n = new BinaryWriter(new MemoryStream(note));
            n.Seek(8, SeekOrigin.Begin);
            n.Write(12); n.Write((short)1); n.Write((ushort)0xB211); n.Write((short)10); n.Write(1); n.Write(26);
            n.Write(150); n.Write(100);
            w.Write(note);
            byte[] exif = Encoding.ASCII.GetBytes("Exif\0\0").Concat(tiff.ToArray()).ToArray();
            int length = exif.Length + 2;
            return new byte[] { 0xFF, 0xD8, 0xFF, 0xE1, (byte)(length >> 8), (byte)length }.Concat(exif).Concat(jpg.Skip(2)).ToArray();
        }
    }
}
