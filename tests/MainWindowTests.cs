/*
 * Tests for the main window: starting the program with and without a picture argument, opening
 * pictures through the file dialog and by drag and drop, reading MPO and JPS stereo files, paging
 * through the folder's sets, and the help box. Each test builds its own temporary folder with
 * folder(). Most tests check state(), which reports the colour of each thumbnail and whether the
 * view button is enabled. The start tests run the program as a separate mono process and compare
 * the lines that Helpers.report writes.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static SideBySide3D.Tests.Helpers;

namespace SideBySide3D.Tests
{
    // One collection, so that the windows of one test are not open beside another's.
    [Collection("windows")]
    public class MainWindowTests
    {
        [Fact]
        public void start_without_picture_shows_empty_window_and_esc_ends_it()
        {
            // The first line is written once the window is up; the second comes after a PageDown,
            // which has nothing to step to when no picture is loaded.
            string[] lines = start(folder(), "").Split('\n');
            Assert.Equal("SideBySide3D viewer|{Width=32, Height=32}|none|none|False", lines[0]);
            Assert.Equal("none|none|False", lines[1]);
        }

        [Fact]
        public void picture_on_command_line_is_shown_with_its_partner()
        {
            string dir = folder();
            // The argument is a relative name, resolved against the child's working folder dir,
            // and its partner a_r.jpg is found beside it.
            string[] lines = start(dir, "a_l.jpg").Split('\n');
            Assert.Equal("SideBySide3D viewer|{Width=32, Height=32}|Red|Blue|True", lines[0]);
            // the next set of the folder, b.mpo
            Assert.Equal("Yellow|Cyan|True", lines[1]);
            // x_l.jpg has no partner, so only the left side is filled and the view button stays
            // disabled; only the first output line is checked.
            Assert.StartsWith("SideBySide3D viewer|{Width=32, Height=32}|White|none|False", start(dir, "x_l.jpg"));
        }

        [Fact]
        public void key_l_opens_file_dialog_with_filter_and_loads_chosen_picture()
        {
            string dir = folder();
            Form1 f = main_window();
            // The dialog is a private field read by reflection, so its filter can be checked
            // without showing it.
            var ofd = (OpenFileDialog)field(f, "ofd_l");
            Assert.StartsWith("All supported images (see below)|*.jpg;*.jpeg;", ofd.Filter);
            with_dialog("Open", () => raise(f, "OnKeyPress", new KeyPressEventArgs('l')), d =>
            {
                // The file-name box is the editable combo box, DropDown rather than DropDownList;
                // the button's text is compared without its & mnemonic.
                all(d).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = Path.Combine(dir, "a_l.jpg");
                all(d).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
            });
            Assert.Equal("Red|Blue|True", state(f));
        }

        [Fact]
        public void drop_accepts_pictures_only()
        {
            string dir = folder();
            Form1 f = main_window();
            foreach (string name in new[] { "pictureBox_l", "pictureBox_r" })
            {
                // A text file is refused at DragEnter with Effect None, so drop never raises
                // DragDrop and both boxes stay empty.
                Assert.Equal(DragDropEffects.None, drop(box(f, name), Path.Combine(dir, "notes.txt")));
            }
            Assert.Equal("none|none|False", state(f));
            Assert.Equal(DragDropEffects.Copy, drop(box(f, "pictureBox_l"), Path.Combine(dir, "a_l.jpg")));
            Assert.Equal("Red|Blue|True", state(f));
        }

        [Fact]
        public void right_picture_by_hand_and_stereo_file_given_to_the_right()
        {
            string dir = folder();
            // With only a left picture the view button stays off; a right picture dropped by hand
            // enables it.
            Form1 f = loaded(Path.Combine(dir, "x_l.jpg"));
            Assert.Equal("White|none|False", state(f));
            drop(box(f, "pictureBox_r"), Path.Combine(dir, "a_r.jpg"));
            Assert.Equal("White|Blue|True", state(f));
            // A JPS file dropped on the right box is expected to replace both sides with its two
            // halves.
            drop(box(f, "pictureBox_r"), Path.Combine(dir, "c.jps"));
            Assert.Equal("Magenta|Lime|True", state(f));
        }

        [Fact]
        public void mpo_gives_both_views_and_one_picture_mpo_gives_error_box()
        {
            string dir = folder();
            Form1 f = loaded(Path.Combine(dir, "b.mpo"));
            Assert.Equal("Yellow|Cyan|True", state(f));

            string bad = Directory.CreateDirectory(Path.Combine(dir, "bad")).FullName;
            File.WriteAllBytes(Path.Combine(bad, "one.mpo"), jpeg(Color.Red, 200, 100));
            // one.mpo holds a single JPEG, so the error box is expected; the empty check only
            // needs it to appear, and with_dialog then closes it.
            with_dialog("SideBySide3D Error:", () => drop(box(f, "pictureBox_l"), Path.Combine(bad, "one.mpo")), d => { });
        }

        [Fact]
        public void jps_halves_are_the_two_views()
        {
            Form1 f = loaded(Path.Combine(folder(), "c.jps"));
            Assert.Equal("Magenta|Lime|True", state(f));
            // The 400x100 JPS file gives two 200x100 halves.
            Assert.Equal(new Size(200, 100), box(f, "pictureBox_l").Image.Size);
            Assert.Equal(new Size(200, 100), box(f, "pictureBox_r").Image.Size);
        }

        [Fact]
        public void paging_keys_step_through_sorted_sets_and_wrap()
        {
            string dir = folder();
            Form1 f = loaded(Path.Combine(dir, "a_l.jpg"));
            var steps = new[] { Keys.PageUp, Keys.PageDown, Keys.End, Keys.Home, Keys.PageDown };
            // Select is lazy, so the keys are only sent when ToArray walks it; enumerating seen a
            // second time would press them all again.
            var seen = steps.Select(k => { raise(f, "OnKeyDown", new KeyEventArgs(k)); return state(f); });
            // Starting at a in the order a, b, c: PageUp wraps to c, PageDown wraps to a, End
            // gives c, Home gives a, and PageDown gives b.
            Assert.Equal(new[] { "Magenta|Lime|True", "Red|Blue|True", "Magenta|Lime|True", "Red|Blue|True", "Yellow|Cyan|True" }, seen.ToArray());
            // stepping goes on from a set opened by hand
            drop(box(f, "pictureBox_l"), Path.Combine(dir, "c.jps"));
            // A set opened by hand becomes the place stepping starts from: PageDown from c, the
            // last set, wraps round to a.
            raise(f, "OnKeyDown", new KeyEventArgs(Keys.PageDown));
            Assert.Equal("Red|Blue|True", state(f));
            // a folder with no set: the keys step nowhere
            Form1 g = loaded(Path.Combine(dir, "lone", "x_l.jpg"));
            // The lone folder holds no set, so none of the keys change what is shown.
            foreach (Keys k in steps) { raise(g, "OnKeyDown", new KeyEventArgs(k)); }
            Assert.Equal("White|none|False", state(g));
        }

        [Fact]
        public void help_box_shows_text_and_gives_focus_back_to_view()
        {
            Form1 f = loaded(Path.Combine(folder(), "a_l.jpg"));
            with_dialog("Help and about for SideBySide3D", () => ((Button)f.Controls["help"]).PerformClick(), d =>
            {
                Assert.Contains("Page Up/Down => previous/next stereo pair", d.Controls.OfType<Label>().Single().Text);
                d.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                Assert.Equal(DialogResult.OK, d.DialogResult);
            });
            // After OK closes the help box, focus is expected back on the view button.
            Assert.Same(f.Controls["button_view"], f.ActiveControl);
        }
    }
}
