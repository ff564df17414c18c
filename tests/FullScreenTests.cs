/*
 * Tests for the full-screen stereo window that the main window opens, each test run against a
 * fresh temporary folder from folder(). Every test loads a set into a Form1 by a simulated drop,
 * opens the view with a button click or the x key inside with_dialog, and checks the Form2 it gets
 * through halves(). Key presses reach the forms through raise(), which calls their protected
 * OnKeyDown and OnKeyPress by reflection. Some tests also check what the main window or its fields
 * hold after the view closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;
using static SideBySide3D.Tests.Helpers;

namespace SideBySide3D.Tests
{
    // One collection, so that the windows of one test are not open beside another's.
    [Collection("windows")]
    public class FullScreenTests
    {
        /// <summary>
        /// Title that with_dialog looks for among the open, visible forms to find the view window.
        /// </summary>
        const string view = "SideBySide3D View";

        /// <summary>
        /// PerformClick raises the button's Click as a user's click would, which opens the modal
        /// view.
        /// </summary>
        static void click_view(Form1 f)
        {
            ((Button)f.Controls["button_view"]).PerformClick();
        }

        // What the two halves show: colour and size of the left half, then of the right half.
        static string halves(Form d)
        {
            // Casting to Form2 fails if with_dialog found some other form with the same title.
            Image l = ((Form2)d).pictureBox2_l.Image, r = ((Form2)d).pictureBox2_r.Image;
            // With the red/blue pair of 200x100 pictures this gives, for example, "Red
            // 200x200|Blue 200x200".
            return colour(l) + " " + l.Width + "x" + l.Height + "|" + colour(r) + " " + r.Width + "x" + r.Height;
        }

        [Fact]
        public void view_shows_left_and_right_side_by_side_at_double_height()
        {
            Form1 f = loaded(Path.Combine(folder(), "a_l.jpg"));
            // The source views are 200x100, so an expected 200x200 means each half is shown at
            // twice its height.
            with_dialog(view, () => click_view(f), d => Assert.Equal("Red 200x200|Blue 200x200", halves(d)));
        }

        [Fact]
        public void x_shows_cross_eyed_view_at_one_to_one()
        {
            Form1 f = loaded(Path.Combine(folder(), "a_l.jpg"));
            // The x key on the main window opens the view in cross-eyed mode, with the halves
            // swapped and the pictures kept at 200x100.
            with_dialog(view, () => raise(f, "OnKeyPress", new KeyPressEventArgs('x')), d =>
            {
                Assert.Equal("Blue 200x100|Red 200x100", halves(d));
                raise(d, "OnKeyDown", new KeyEventArgs(Keys.PageDown));
            });
            // the main window's pictures, shown first, stay the main window's
            Assert.Equal("Red|Blue|True", state(f));
        }

        [Fact]
        public void stepping_in_side_by_side_keeps_left_view_in_left_half()
        {
            string dir = folder();
            Form1 f = loaded(Path.Combine(dir, "a_l.jpg"));
            with_dialog(view, () => click_view(f), d =>
            {
                // The folder's sets come in name order a, b, c: PageDown from a gives b
                // (yellow/cyan), End gives c (magenta/lime).
                raise(d, "OnKeyDown", new KeyEventArgs(Keys.PageDown));
                Assert.Equal("Yellow 200x200|Cyan 200x200", halves(d));
                Image made = ((Form2)d).pictureBox2_l.Image;
                // The Image is kept before this step so that the test can check below that the
                // step disposed it: reading Width then throws ArgumentException.
                raise(d, "OnKeyDown", new KeyEventArgs(Keys.End));
                Assert.Equal("Magenta 200x200|Lime 200x200", halves(d));
                // what the step before showed is released
                Assert.Throws<ArgumentException>(() => made.Width);
                // PageDown from the last set wraps round to a, PageUp from a wraps to c, and Home
                // goes back to a.
                raise(d, "OnKeyDown", new KeyEventArgs(Keys.PageDown));
                Assert.Equal("Red 200x200|Blue 200x200", halves(d));
                raise(d, "OnKeyDown", new KeyEventArgs(Keys.PageUp));
                Assert.Equal("Magenta 200x200|Lime 200x200", halves(d));
                raise(d, "OnKeyDown", new KeyEventArgs(Keys.Home));
                Assert.Equal("Red 200x200|Blue 200x200", halves(d));
            });
            // a folder with no set: the paging keys and x step nowhere
            Form1 g = loaded(Path.Combine(dir, "lone", "x_l.jpg"));
            // The lone folder has no partner for x_l.jpg, so the right view comes from the parent
            // folder by hand to make the view button usable.
            drop(box(g, "pictureBox_r"), Path.Combine(dir, "a_r.jpg"));
            with_dialog(view, () => click_view(g), d =>
            {
                foreach (Keys k in new[] { Keys.PageDown, Keys.PageUp, Keys.Home, Keys.End }) { raise(d, "OnKeyDown", new KeyEventArgs(k)); }
                raise(d, "OnKeyPress", new KeyPressEventArgs('x'));
                Assert.Equal("White 200x200|Blue 200x200", halves(d));
            });
        }

        [Fact]
        public void full_screen_keys_swap_move_toggle_resize_and_close()
        {
            Form1 f = loaded(Path.Combine(folder(), "a_l.jpg"));
            bool closed = false;
            with_dialog(view, () => click_view(f), d =>
            {
                var f2 = (Form2)d;
                int half = f2.Width / 2, right = f2.pictureBox2_r.Left;
                // The f key is expected to swap the two boxes: the left box moves to the right
                // box's old Left and the right box moves to 0.
                raise(f2, "OnKeyPress", new KeyPressEventArgs('f'));
                Assert.Equal(new[] { right, 0 }, new[] { f2.pictureBox2_l.Left, f2.pictureBox2_r.Left });
                raise(f2, "OnKeyDown", new KeyEventArgs(Keys.Right));
                // After Right and Shift+Down the right box is expected at (1, 8), moved from (0,
                // 0).
                raise(f2, "OnKeyDown", new KeyEventArgs(Keys.Down | Keys.Shift));
                Assert.Equal(new Point(1, 8), f2.pictureBox2_r.Location);
                // x is expected to undo the swap and the move as well as switching to cross-eyed
                // mode; a second x brings back the parallel halves at double height.
                raise(f2, "OnKeyPress", new KeyPressEventArgs('x'));
                Assert.Equal(new[] { 0, half, 0 }, new[] { f2.pictureBox2_l.Left, f2.pictureBox2_r.Left, f2.pictureBox2_r.Top });
                Assert.Equal("Blue 200x100|Red 200x100", halves(f2));
                raise(f2, "OnKeyPress", new KeyPressEventArgs('x'));
                Assert.Equal("Red 200x200|Blue 200x200", halves(f2));
                f2.Width = 2 * half + 100;
                // Widening the window by 100 is expected to give each box half of the new width:
                // half + 50 wide, with the right box starting at half + 50.
                Assert.Equal(new[] { half + 50, half + 50, half + 50 }, new[] { f2.pictureBox2_l.Width, f2.pictureBox2_r.Left, f2.pictureBox2_r.Width });
                raise(f2, "OnKeyPress", new KeyPressEventArgs((char)Keys.Escape));
                // Read inside check, because with_dialog would close the window itself afterwards
                // and hide whether Esc had closed it.
                closed = !f2.Visible || f2.DialogResult == DialogResult.Cancel;
            });
            Assert.True(closed);
        }

        [Fact]
        public void parallax_is_read_from_maker_note_and_crops_both_views()
        {
            string dir = folder();
            Form1 f = loaded(Path.Combine(dir, "b.mpo"));
            // libgdiplus gives property items only to an Image made with FromFile
            string second = Path.Combine(dir, "second.jpg");
            File.WriteAllBytes(second, with_maker_note(jpeg(Color.Cyan, 200, 100)));
            var items = Image.FromFile(second).PropertyItems;
            // The cast to object passes the whole PropertyItem array as one argument; without it
            // the array would become the params array itself.
            call(f, "get_exif_parallax", (object)items);
            // The maker note holds the rational 150/100, which is 1.5; the field is expected to be
            // a hundredth of that, 0.015, compared to six decimals.
            Assert.Equal(0.015, (double)field(f, "parallax"), 6);
            Assert.True((bool)field(f, "use_parallax"));
            // 0.015 of a 200-pixel width is 3 pixels, so each view is expected cropped to 197
            // wide, here at double height.
            with_dialog(view, () => click_view(f), d => Assert.Equal("Yellow 197x200|Cyan 197x200", halves(d)));
            with_dialog(view, () => raise(f, "OnKeyPress", new KeyPressEventArgs('x')), d =>
            {
                Assert.Equal("Cyan 197x100|Yellow 197x100", halves(d));
                // The view window keeps its own parallax, read by its own get_exif_parallax, which
                // is expected to give the same value as the main window's.
                call(d, "get_exif_parallax", (object)items);
                Assert.Equal(0.015, (double)field(d, "parallax"), 6);
            });
        }
    }
}
