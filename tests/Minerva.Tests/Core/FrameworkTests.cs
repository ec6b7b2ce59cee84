/*
 * Exercises the Eto controls of MinervaCore.Framework: parsing and validity of the labeled inputs,
 * the filter box's delayed report, button hover and press, and the sizes InfoBox and SimpleLayout
 * work out. Tests that need real pointer events show a form at the screen's top left corner and
 * drive the system pointer with the xdotool program. Because those events arrive later, the tests
 * poll for their effect instead of checking at once. The class sits in the "UI" xUnit collection,
 * so its tests do not run in parallel with other tests of that collection while they share the
 * screen and pointer.
 */
using System.Diagnostics;
using System.Globalization;
using Eto.Drawing;
using Eto.Forms;
using MinervaCore.Framework;
using Xunit;

namespace Minerva.Tests.Core
{
    [Collection("UI")]
    public class FrameworkTests
    {
        /// <summary>
        /// A blank 32 by 32 PNG, encoded once for the class, gives ImageButton an image without
        /// reading any file.
        /// </summary>
        static readonly byte[] Png = Ui.Run(() => new Bitmap(32, 32, PixelFormat.Format32bppRgba).ToByteArray(ImageFormat.Png));

        /// <summary>
        /// Opens a 400 by 200 form at the screen origin holding the control and gives the window
        /// 300 ms to appear before the pointer is used; the caller must close it, which each test
        /// does in finally.
        /// </summary>
        static Form Show(Control content)
        {
            Form form = Ui.Run(() =>
            {
                var f = new Form { ClientSize = new Size(400, 200), Location = new Point(0, 0), Content = content };
                f.Show();
                return f;
            });
            Thread.Sleep(300);
            return form;
        }

        /// <summary>
        /// Runs xdotool with the given arguments, waits for it to exit and then 200 ms more for the
        /// event to reach the control; if xdotool is not installed, Process.Start throws and the
        /// test fails.
        /// </summary>
        static void Pointer(params string[] args)
        {
            var start = new ProcessStartInfo("xdotool") { RedirectStandardOutput = true };
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            using var process = Process.Start(start);
            process.WaitForExit();
            Thread.Sleep(200);
        }

        /// <summary>
        /// Takes the control's centre in screen coordinates, truncated to whole pixels; --sync
        /// makes xdotool return only once the pointer has arrived there.
        /// </summary>
        static void MoveOnto(Control control)
        {
            PointF p = Ui.Run(() => control.PointToScreen(new PointF(control.Width / 2f, control.Height / 2f)));
            Pointer("mousemove", "--sync", ((int)p.X).ToString(), ((int)p.Y).ToString());
        }

        /// <summary>
        /// Polls up to 30 times, 100 ms apart, about three seconds, then returns the result of one
        /// last check, so a condition that never holds gives false to the assertion instead of
        /// throwing.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 30 && !Ui.Run(condition); i++)
                Thread.Sleep(100);
            return Ui.Run(condition);
        }

        [Fact]
        public void LabeledDate_ChecksEachFieldAndTheYearBounds()
        {
            Ui.Run(() =>
            {
                var date = new LabeledDate();
                date.Day.Text = "15";
                date.Month.Text = "3";
                date.Year.Text = "2024";
                Assert.Equal(new DateTime(2024, 3, 15), date.Value());
                Assert.Equal(Styles.Valid, date.Label.TextColor);

                // 31 February passes IsValid, since each field is in range on its own, yet Value
                // gives default because no such date exists.
                date.Day.Text = "31";
                date.Month.Text = "2";
                Assert.True(date.IsValid());
                Assert.Equal(default, date.Value());

                date.Day.Text = "1";
                // Years are accepted from 1901 through three years past the current one: 1900 and
                // the current year plus four fail, and a failing year turns the label
                // Styles.Invalid.
                date.Year.Text = "1900";
                Assert.False(date.IsValid());
                Assert.Equal(Styles.Invalid, date.Label.TextColor);
                Assert.Equal(default, date.Value());
                date.Year.Text = "1901";
                Assert.True(date.IsValid());
                date.Year.Text = (DateTime.Now.Year + 3).ToString();
                Assert.True(date.IsValid());
                date.Year.Text = (DateTime.Now.Year + 4).ToString();
                Assert.False(date.IsValid());
            });
        }

        [Fact]
        public void LabeledDouble_ValueReadsTheNumberIsValidAccepts()
        {
            Ui.Run(() =>
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                // Spanish culture writes decimals with a comma and uses the dot to group
                // thousands, so reading "0.25" as 0.25 shows the text is not parsed by the current
                // culture's rules; the culture is restored in finally for the tests that follow.
                CultureInfo.CurrentCulture = new CultureInfo("es-ES");
                try
                {
                    var number = new LabeledDouble("x");
                    number.TextBox.Text = "0.25";
                    Assert.True(number.IsValid());
                    Assert.Equal(0.25, number.Value());

                    // Text that is not a number is invalid and reads as 0.
                    number.TextBox.Text = "a";
                    Assert.False(number.IsValid());
                    Assert.Equal(0, number.Value());
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
            });
        }

        [Fact]
        public void LabeledBool_ClickOnTheLabelTogglesTheCheck()
        {
            var labeled = Ui.Run(() => new LabeledBool());
            Ui.Run(() => labeled.Label.Text = "Annual");
            Form form = Show(labeled);
            try
            {
                // The click lands on the label, not the check box, and each click must flip the
                // check, first to true and then back to false.
                MoveOnto(labeled.Label);
                Pointer("click", "1");
                Assert.True(WaitFor(() => labeled.Check.Checked == true));
                Pointer("click", "1");
                Assert.True(WaitFor(() => labeled.Check.Checked == false));
            }
            finally
            {
                Ui.Run(form.Close);
            }
        }

        [Fact]
        public void FilterBox_ReportsTheFinalTextOnceTypingStops()
        {
            var reported = new List<string>();
            var box = Ui.Run(() => new FilterBox(text => reported.Add(text)));
            TextBox textBox = Ui.Run(() => box.Children.OfType<TextBox>().Single());
            // Three texts set 50 ms apart must bring no report yet when checked right after the
            // last one.
            foreach (string text in new[] { "m", "ma", "mat" })
            {
                Ui.Run(() => textBox.Text = text);
                Thread.Sleep(50);
            }
            Assert.Empty(Ui.Run(() => reported.ToList()));
            Assert.True(WaitFor(() => reported.Count > 0));
            // Waiting 700 ms more after the first report checks that no later report follows, so
            // only the final text "mat" is ever reported.
            Thread.Sleep(700);
            Assert.Equal(new[] { "mat" }, Ui.Run(() => reported.ToList()));
            Assert.Equal("mat", Ui.Run(() => box.CurrentFilter));
        }

        [Fact]
        public void TextButton_PressRunsTheActionAndHoverSwitchesStyle()
        {
            int pressed = 0;
            var button = Ui.Run(() => new TextButton("Save", () => pressed++));
            var layout = Ui.Run(() => new SimpleLayout(new Size(400, 200)));
            Ui.Run(() => layout.AddWithFixedSize(button, 0.25, 0.25));
            Form form = Show(layout);
            try
            {
                // Before any hover the button has the plain Button style.
                Assert.Equal("Button", Ui.Run(() => button.Style));
                MoveOnto(button);
                Assert.True(WaitFor(() => button.Style == "MouseOnButton"));
                Pointer("click", "1");
                Assert.True(WaitFor(() => pressed == 1));
                // A screen point near the far corner of the form, off the button, must switch it
                // to MouseOffButton.
                Pointer("mousemove", "--sync", "390", "190");
                Assert.True(WaitFor(() => button.Style == "MouseOffButton"));
            }
            finally
            {
                Ui.Run(form.Close);
            }
        }

        [Fact]
        public void ImageButton_PressRunsTheActionAndHoverSwitchesStyle()
        {
            int pressed = 0;
            var button = Ui.Run(() => new ImageButton(Png, 32, 32, () => pressed++));
            var layout = Ui.Run(() => new SimpleLayout(new Size(400, 200)));
            Ui.Run(() => layout.AddWithFixedSize(button, 0.5, 0.5));
            Form form = Show(layout);
            try
            {
                MoveOnto(button);
                Assert.True(WaitFor(() => button.Style == "MouseOnButton"));
                Pointer("click", "1");
                Assert.True(WaitFor(() => pressed == 1));
                // A point near the form's lower left, off the button, must switch it to
                // MouseOffButton.
                Pointer("mousemove", "--sync", "10", "190");
                Assert.True(WaitFor(() => button.Style == "MouseOffButton"));
            }
            finally
            {
                Ui.Run(form.Close);
            }
        }

        [Fact]
        public void InfoBox_LabelTakesItsShareOfTheParentLessTheIcon()
        {
            Ui.Run(() =>
            {
                var parent = new Panel { Size = new Size(600, 100) };
                int LabelWidth(InfoBox box) => box.Children.OfType<Label>().Single().Width;
                // 600 times 0.8 is 480; the Info box's label comes out one pixel narrower than the
                // Warning box's, and with an unsized parent and no share given the label width is
                // -1.
                Assert.Equal(479, LabelWidth(new InfoBox(parent, InfoBox.Type.Info, "text", 0.8)));
                Assert.Equal(480, LabelWidth(new InfoBox(parent, InfoBox.Type.Warning, "text", 0.8)));
                Assert.Equal(-1, LabelWidth(new InfoBox(new Panel(), InfoBox.Type.Error, "text")));
            });
        }

        [Fact]
        public void SimpleLayout_PlacesBySharesOfItsOwnSize()
        {
            var parent = Ui.Run(() => new Panel { Size = new Size(800, 400) });
            // The layout takes half the 800 by 400 parent in each direction, so 400 by 200, as the
            // first assertion checks.
            var layout = Ui.Run(() => new SimpleLayout(parent, 0.5, 0.5));
            var label = Ui.Run(() => new Label { Text = "x" });
            var first = Ui.Run(() => new TextButton("A", null));
            var second = Ui.Run(() => new TextButton("B", null));
            Ui.Run(() =>
            {
                // The label goes at 0.25 of 400 and 0.5 of 200, so at 100,100, and takes 0.5 by
                // 0.25 of the layout, 200 by 50.
                layout.AddWithRelativeSize(label, 0.25, 0.5, 0.5, 0.25);
                // The buttons sit at 0.75 of the height, y 150, each 110 by 40, packed from the
                // right with 10 pixels of space: the second ends at 390, 10 short of 400, and the
                // first ends at 270, 10 before the second starts.
                layout.AddAlignedToRight(new List<ButtonBase> { first, second }, 0.75);
            });
            Form form = Show(layout);
            try
            {
                // Places a control relative to the layout as the rounded difference of their
                // screen positions, so it needs the form shown first.
                Rectangle Placement(Control control) => Ui.Run(() =>
                    new Rectangle(Point.Round(control.PointToScreen(PointF.Empty) - layout.PointToScreen(PointF.Empty)), control.Size));
                Assert.Equal(new Size(400, 200), Ui.Run(() => layout.Size));
                Assert.Equal(new Rectangle(100, 100, 200, 50), Placement(label));
                Assert.Equal(new Rectangle(160, 150, 110, 40), Placement(first));
                Assert.Equal(new Rectangle(280, 150, 110, 40), Placement(second));
            }
            finally
            {
                Ui.Run(form.Close);
            }
        }
    }
}
