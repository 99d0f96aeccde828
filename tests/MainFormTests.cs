/*
 * Drives the main form of the pack updater through NUnit on Mono, with the registry and the pack
 * server standing in for a real installation. Each test creates a fresh form with Open, sets up
 * installed packs by running a separate installer process, and then reads the visible state back
 * from the form's table layout. It reads rows, colours, tooltips and links by cell position or by
 * reflection. A Windows Forms timer closes modal message boxes as they appear and counts them, and
 * TearDown checks that count against what the test expected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NUnit.Framework;

namespace ZenlaNex.Tests
{
    // Runs under the README's test command: the pack server stand-in serves stubs/packs.txt through
    // http_proxy, and MONO_REGISTRY_PATH points at a fresh folder.
    [TestFixture]
    public class MainFormTests
    {
        /// <summary>
        /// Registry path under LocalMachine where each pack's subkey lives, named with the full
        /// pack name.
        /// </summary>
        const string Packs = "Software\\VALLEDOR\\Freeware Packs\\";
        /// <summary>
        /// Full pack names as they appear in the registry; the expected rows show only the text
        /// after " - ".
        /// </summary>
        const string Trams = "VALLEDOR Freeware Pack - UK DMUs, EMUs, Railcars and Trams #1";
        const string Coaching = "VALLEDOR Freeware Pack - UK Coaching Stock";
        const string Locomotives = "VALLEDOR Freeware Pack - UK Locomotives #2";
        const string Highland = "VALLEDOR Freeware Route Pack - Highland Branch Lines";
        const string Regional = "VALLEDOR Livery Pack - Regional Railways";

        /// <summary>
        /// Created by Open in each test and disposed in TearDown.
        /// </summary>
        MainForm form;
        /// <summary>
        /// Default proxy saved in SetUp, so tests that point requests at an unreachable proxy can
        /// be undone.
        /// </summary>
        IWebProxy proxy;
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so it keeps firing while a modal
        /// MessageBox pumps its own message loop.
        /// </summary>
        System.Windows.Forms.Timer closer;
        /// <summary>
        /// A set, so a box seen on several ticks before it closes is counted once.
        /// </summary>
        HashSet<Form> messageBoxes;
        /// <summary>
        /// Tests raise this after acting, and TearDown compares it with the boxes actually seen.
        /// </summary>
        int expectedMessageBoxes;

        [TestFixtureSetUp]
        public void AsProgramMain()
        {
            // Set once for the fixture, as a program's Main would.
            // SetCompatibleTextRenderingDefault throws if any window already exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }

        [SetUp]
        public void FreshRegistry()
        {
            // With false, a missing key is not an error, so every test starts with no packs
            // installed.
            Registry.LocalMachine.DeleteSubKeyTree("Software\\VALLEDOR", false);
            proxy = WebRequest.DefaultWebProxy;
            // MessageBox.Show is modal: each one is counted and closed as it shows.
            messageBoxes = new HashSet<Form>();
            expectedMessageBoxes = 0;
            closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += delegate
            {
                // ToList copies the open forms first, because closing a box changes
                // Application.OpenForms during the loop.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    if (messageBoxes.Add(box)) box.Close();
            };
            closer.Start();
        }

        [TearDown]
        public void Close()
        {
            // The timer is disposed first so that it cannot tick against a disposed form.
            closer.Dispose();
            WebRequest.DefaultWebProxy = proxy;
            if (form != null) form.Dispose();
            form = null;
            // The assertion runs last, so the proxy and form are already cleaned up when it fails.
            Assert.AreEqual(expectedMessageBoxes, messageBoxes.Count, "message boxes");
        }

        [Test]
        public void J1_OpensWithItsParts()
        {
            Open(null);
            Assert.AreEqual("SyviLor Freeware Pack Updater", form.Text);
            // Fixed: Mono scales the designer's 547 x 313 to its own font, but the user cannot resize it.
            Assert.AreEqual(FormBorderStyle.FixedDialog, form.FormBorderStyle);
            Assert.IsFalse(form.MaximizeBox);
            // Both images must load from the form's resources.
            Assert.IsNotNull(form.BackgroundImage);
            Assert.IsNotNull(((Button)Find("button1")).Image);
            Assert.AreEqual("Refresh", ToolTipOf(Find("button1")));
            Assert.AreEqual("Open SyviLor Freeware Packs web site", ToolTipOf(Find("SyviLorLink")));
            CollectionAssert.AreEqual(new[] { "Update Available", "Latest Version", "Not Installed" },
                new[] { "label1", "label2", "label3" }.Select(name => Find(name).Text));
        }

        [Test]
        public void J2_FilterHoldsFixedEntriesThenServerPackTypes()
        {
            Open(null);
            // The first five entries are fixed; the last three come from the pack types the server
            // lists.
            CollectionAssert.AreEqual(new[] { "All Packs", "Installed Packs", "Missing Packs", "Out of Date Packs", "Up to date packs", "Trains", "Routes", "Liveries" },
                Filter().Items.Cast<string>());
        }

        [Test]
        public void J3_StartListsOutOfDatePacksByFullName()
        {
            Install(Locomotives, "1.9.0");
            Install(Coaching, "3.0.9");
            Install(Regional, "1.4.1");
            Open(null);
            // With no filter given, the form starts on the out-of-date view.
            Assert.AreEqual("Out of Date Packs", Filter().Text);
            // Regional Railways at 1.4.1 matches the latest version, so it is not listed.
            CollectionAssert.AreEqual(new[] { "UK Coaching Stock|3.0.9|3.1.0|Salmon", "UK Locomotives #2|1.9.0|1.10.0|Salmon" }, Rows());
            // Tooltip format is "Download NAME: description".
            Assert.AreEqual("Download UK Locomotives #2: Diesel and electric locomotives", ToolTipOf(Link("UK Locomotives #2")));
        }

        [Test]
        public void InstalledCellComparesMajorMinorPatchAsIntegers()
        {
            // The versions are chosen so that text comparison would order them wrongly.
            Install(Coaching, "2.9.9");
            Install(Locomotives, "1.9.0");
            Install(Highland, "2.0.2");
            Install(Regional, "2.0.0");
            Install(Trams, "1.2.0");
            Open("All Packs");
            // 1.9.0 against 1.10.0 is out of date because 9 < 10. 2.0.0 against 1.4.1 counts as
            // current. UK Wagons has no key and shows Not Installed. Color.Name gives a hex string
            // for a colour that has no known name.
            CollectionAssert.AreEqual(new[] {
                "UK Coaching Stock|2.9.9|3.1.0|Salmon",
                "UK DMUs, EMUs, Railcars and Trams #1|1.2.0|1.2.0|LightGreen",
                "UK Locomotives #2|1.9.0|1.10.0|Salmon",
                "UK Wagons|Not Installed|1.0.0|ffffff80",
                "Highland Branch Lines|2.0.2|2.0.3|Salmon",
                "Regional Railways|2.0.0|1.4.1|LightGreen" }, Rows());
        }

        [Test]
        public void KeyWithoutVersionIsNotInstalledAndHidesTheTramsPack()
        {
            // Subkeys with no version value. Highland then reads as Not Installed, and the Trams
            // row disappears entirely.
            Registry.LocalMachine.CreateSubKey(Packs + Highland);
            Registry.LocalMachine.CreateSubKey(Packs + Trams);
            Open("All Packs");
            CollectionAssert.AreEqual(new[] {
                "UK Coaching Stock|Not Installed|3.1.0|ffffff80",
                "UK Locomotives #2|Not Installed|1.10.0|ffffff80",
                "UK Wagons|Not Installed|1.0.0|ffffff80",
                "Highland Branch Lines|Not Installed|2.0.3|ffffff80",
                "Regional Railways|Not Installed|1.4.1|ffffff80" }, Rows());
        }

        [Test]
        public void J4_EachFilterKeepsItsRows()
        {
            Install(Locomotives, "1.9.0");
            Install(Regional, "1.4.1");
            Open(null);
            // The UK Wagons line has five fields and no pack type: the type filters leave it out.
            var expected = new Dictionary<string, string[]> {
                { "All Packs", new[] { "UK Coaching Stock", "UK Locomotives #2", "UK Wagons", "Highland Branch Lines", "Regional Railways" } },
                { "Installed Packs", new[] { "UK Locomotives #2", "Regional Railways" } },
                { "Missing Packs", new[] { "UK Coaching Stock", "UK Wagons", "Highland Branch Lines" } },
                { "Out of Date Packs", new[] { "UK Locomotives #2" } },
                { "Up to date packs", new[] { "Regional Railways" } },
                { "Trains", new[] { "UK Coaching Stock", "UK Locomotives #2" } },
                { "Routes", new[] { "Highland Branch Lines" } } };
            // Liveries is not checked here; the failure message names the filter that went wrong.
            foreach (var filter in expected)
            {
                Filter().SelectedItem = filter.Key;
                CollectionAssert.AreEqual(filter.Value, Rows().Select(row => row.Split('|')[0]), filter.Key);
            }
        }

        [Test]
        public void EmptyTableSaysWhyForEachFilter()
        {
            Open(null);
            // No packs are installed, so the default out-of-date view shows its empty message in
            // the first row.
            StringAssert.StartsWith("All your packs are up to date.", Table().GetControlFromPosition(0, 1).Text);
            Filter().SelectedItem = "Installed Packs";
            Assert.AreEqual("You have no Installed Packs packs", Table().GetControlFromPosition(0, 1).Text);
        }

        [Test]
        public void J5_RefreshShowsPacksInstalledOrUpdatedMeanwhile()
        {
            Open(null);
            // Installed after the form opened, so only Refresh can pick it up.
            Install(Locomotives, "1.9.0");
            ((Button)Find("button1")).PerformClick();
            CollectionAssert.AreEqual(new[] { "UK Locomotives #2|1.9.0|1.10.0|Salmon" }, Rows());
            // Updating to the latest version moves the pack out of the out-of-date view.
            Install(Locomotives, "1.10.0");
            ((Button)Find("button1")).PerformClick();
            CollectionAssert.IsEmpty(Rows());
        }

        [Test]
        public void J6_PackNameOpensOnlyAnHttpPage()
        {
            Open("All Packs");
            // The https page must launch, while the ftp address must run nothing.
            Assert.IsTrue(Opens("https://www.packsite.example/FreewarePacks/locomotives-2.html", Link("UK Locomotives #2")));
            Assert.IsFalse(Opens("ftp://files.packsite.example/regional-liveries.zip", Link("Regional Railways")));
        }

        [Test]
        public void J7_BannerOpensTheWebSite()
        {
            Open(null);
            Assert.IsTrue(Opens("http://www.packsite.example/FreewarePacks", Find("SyviLorLink")));
        }

        [Test]
        public void J8_NoServerShowsOneMessageAndTheYellowLabelUntilRefresh()
        {
            Install(Locomotives, "1.9.0");
            // Nothing listens on port 1 of loopback, so every request through this proxy fails.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            Open(null);
            ((Button)Find("button1")).PerformClick();
            // Start and Refresh both fail, yet only one message box may appear.
            expectedMessageBoxes = 1;
            AssertOnlyTheYellowLabel();
            // Restoring the proxy lets the next Refresh bring the rows back.
            WebRequest.DefaultWebProxy = proxy;
            ((Button)Find("button1")).PerformClick();
            CollectionAssert.AreEqual(new[] { "UK Locomotives #2|1.9.0|1.10.0|Salmon" }, Rows());
        }

        [Test]
        public void RefreshWithoutServerAfterAGoodStartShowsOneMessage()
        {
            // The start succeeds; the two refreshes that follow fail and must still raise only one
            // box.
            Open(null);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            ((Button)Find("button1")).PerformClick();
            ((Button)Find("button1")).PerformClick();
            expectedMessageBoxes = 1;
            AssertOnlyTheYellowLabel();
        }

        void AssertOnlyTheYellowLabel()
        {
            Control label = Table().GetControlFromPosition(0, 1);
            StringAssert.EndsWith("Click the Refresh button to try again", label.Text);
            Assert.AreEqual(Color.Yellow, label.BackColor);
            // A count of four means no pack rows remain beside the label.
            Assert.AreEqual(4, Table().Controls.Count, "the filter, two headers and the label");
        }

        void Open(string filter)
        {
            form = new MainForm();
            form.Show();
            // Pumps the queued messages so the form's load and first fill finish before anything
            // is read.
            Application.DoEvents();
            if (filter != null) Filter().SelectedItem = filter;
        }

        // Through the installers' stand-in, in a process of its own as a real installer runs.
        static void Install(string pack, string version)
        {
            // Resolved three folders above the test binaries.
            string installer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../stubs/install-pack");
            // The pack name is quoted because it contains spaces, commas and "#". WaitForExit
            // makes sure the registry is written before the test goes on.
            Process.Start(installer, "\"" + pack + "\" " + version).WaitForExit();
        }

        Control Find(string name)
        {
            // Single requires exactly one control with that name anywhere below the form.
            return form.Controls.Find(name, true).Single();
        }

        TableLayoutPanel Table()
        {
            return (TableLayoutPanel)Find("TableLayoutPanel1");
        }

        ComboBox Filter()
        {
            // The filter combo box sits in the table's first cell.
            return (ComboBox)Table().GetControlFromPosition(0, 0);
        }

        // Each row below the headers as "NAME|INSTALLED|LATEST|COLOUR OF THE INSTALLED CELL".
        List<string> Rows()
        {
            var rows = new List<string>();
            // Stops at the first row with nothing in column 1. An empty-table label occupies
            // column 0 only, so it yields no rows.
            for (int row = 1; Table().GetControlFromPosition(1, row) != null; row++)
            {
                Control installed = Table().GetControlFromPosition(1, row);
                rows.Add(string.Join("|", Table().GetControlFromPosition(0, row).Text, installed.Text,
                    Table().GetControlFromPosition(2, row).Text, installed.BackColor.Name));
            }
            return rows;
        }

        LinkLabel Link(string name)
        {
            // Single requires exactly one link with that text.
            return Table().Controls.OfType<LinkLabel>().Single(link => link.Text == name);
        }

        // The tooltip is found through the MouseEnter handler that ToolTip.SetToolTip hooks up.
        static string ToolTipOf(Control control)
        {
            // Component.Events is non-public, so it is read by reflection.
            var events = (EventHandlerList)typeof(Component).GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control, null);
            // The static MouseEnterEvent field is the key for Control's MouseEnter handlers in
            // that list.
            Delegate handler = events[typeof(Control).GetField("MouseEnterEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)];
            // Picks the one handler whose target is a ToolTip and asks it for this control's text.
            return handler.GetInvocationList().Select(d => d.Target).OfType<ToolTip>().Single().GetToolTip(control);
        }

        // Clicks the control with the browser stand-in of NOTES.md on PATH: under Mono, Process.Start(url)
        // runs an executable at DIR/url (with "://" as ":/"). Says whether it ran.
        static bool Opens(string url, Control clicked)
        {
            // A random temporary folder keeps the script and its marker apart from other runs.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string browser = Path.Combine(dir, url.Replace("://", ":/"));
            string opened = Path.Combine(dir, "opened");
            // Creates every parent folder of the script, including those taken from the URL's
            // path.
            Directory.CreateDirectory(Path.GetDirectoryName(browser));
            // The script only touches the marker file, so the marker's existence shows that the
            // URL was launched.
            File.WriteAllText(browser, "#!/bin/sh\ntouch '" + opened + "'\n");
            Process.Start("chmod", "+x '" + browser + "'").WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            try
            {
                // OnClick is protected, so it is invoked by reflection to raise the control's
                // Click event.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(clicked, new object[] { EventArgs.Empty });
                // Waits up to 30 × 100 ms, three seconds in all, for the launched process to
                // create the marker.
                for (int wait = 0; wait < 30 && !File.Exists(opened); wait++) Thread.Sleep(100);
                return File.Exists(opened);
            }
            finally
            {
                // The finally block restores PATH and deletes the folder whether or not the click
                // throws.
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(dir, true);
            }
        }
    }
}
