using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;

namespace ZenlaNex
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Set by any failed request and never cleared in this form. Once set, it stops the second
        /// error box and the empty-filter status labels from appearing.
        /// </summary>
        private bool internet_error;
        /// <summary>
        /// Created once and reused: each rebuild clears its controls and refills it rather than
        /// replacing the panel.
        /// </summary>
        private MainForm.DoubleBufferedTableLayoutPanel TableLayoutPanel1 = new MainForm.DoubleBufferedTableLayoutPanel();
        private ComboBox packFilter = new ComboBox();

        /// <summary>
        /// Both server requests run synchronously while the form is being built, so the window
        /// appears only after they have succeeded or failed.
        /// </summary>
        public MainForm()
        {
            //Set up application to allow transparent label background after erase.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            // Must run before the tooltips below, which refer to button1 and SyviLorLink created
            // here.
            InitializeComponent();

            //Additional component intialziation

            //Set up Combo box drop down selectors
            String[] FilterOptions = new string[] { "All Packs", "Installed Packs" , "Missing Packs", "Out of Date Packs", "Up to date packs"};
            // The order of these five entries is part of the filter logic. DisplayPackList tests
            // SelectedIndex 1 to 4 by position and treats 5 and above as server pack types.
            packFilter.Items.AddRange(FilterOptions);
            packFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            // Set before the handler is attached so this first selection does not trigger a
            // rebuild, since the table is built explicitly below. Index 3 opens on the out-of-date
            // view.
            packFilter.SelectedIndex = 3;
            packFilter.Width = 135;
            packFilter.SelectedIndexChanged += new EventHandler(combo_selected);

            //Add in additonal filters for any pack types currently on the server.
            add_pack_types_to_combo();

            //Create the first version of the table containing the pack list
            DisplayPackList();

            //Prevent the window from being resized since we would have to resize the frame.
            FormBorderStyle = FormBorderStyle.FixedDialog;

            // Show Tool tips.
            ToolTip ToolTip1 = new ToolTip();
            ToolTip1.SetToolTip(this.button1, "Refresh");
            button1.Cursor = Cursors.Hand;

            ToolTip ToolTip2 = new ToolTip();
            ToolTip2.SetToolTip(this.SyviLorLink, "Open SyviLor Freeware Packs web site");
            SyviLorLink.Cursor = Cursors.Hand;

        }

        //Add in additonal items into the filter drop down for any pack types currently on the server.
        private void add_pack_types_to_combo()
        {
            HttpWebResponse response = null;

            try 
            {
                // Create the webrequest
                WebRequest request = WebRequest.Create("http://www.packsite.example/FreewarePacks/latest_version.php?list_pack_types=1");

                // Get response  
                response = (HttpWebResponse)request.GetResponse();

                // Get the response stream  
                Stream ReceiveStream = response.GetResponseStream();
                StreamReader readStream = new StreamReader(ReceiveStream);
                String pack_types_string = readStream.ReadToEnd();
                response.Close();

                // Types are appended after the five fixed entries, so the first server type gets
                // index 5.
                string[] pack_types = pack_types_string.Split('|');
                packFilter.Items.AddRange(pack_types);
            }
            catch (WebException)
            {
                // Only WebException is caught. Setting the flag stops DisplayPackList from showing
                // the same message a second time.
                MessageBox.Show("Failed to contact SyviLor servers!\n\nPlease ensure you are online and check your Internet is working.");
                internet_error = true;
            }
        }


        //Let the user use a web link
        private void linkLabel1_Click(object sender, EventArgs e)
        {
            // Tag holds field 3 of the pack's server line. Only absolute http or https targets are
            // opened; anything else is ignored without a message.
            Uri target;
            if (Uri.TryCreate(((LinkLabel)sender).Tag.ToString(), UriKind.Absolute, out target)
                && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(target.AbsoluteUri);
            }
        }

        //Open SyviLor web site
        private void SyviLorLink_Click(object sender, EventArgs e)
        {
            Process.Start("http://www.packsite.example/FreewarePacks");
        }

        // Displays the pack list as a table based on the filter choice
        public string DisplayPackList()
        {
            // Returned at the end: the installed version of the last pack line processed, or null
            // when none was processed.
            string version_number = null;
            //First we need to go and grab the pack list from the SyviLor server
            Color row_color = Color.Transparent;
            List<string> version_list = new List<string>();
            // Row 0 holds the headers, so data starts at row 1. If row is still 1 at the end, no
            // data row was added.
            int row = 1;
            // The columns are 141 + 70 + 70 = 281 px inside a 313 px wide panel.
            int pack_name_column_width = 141;

            HttpWebResponse response = null;

            try
            {
                // Create the webrequest
                WebRequest request = WebRequest.Create("http://www.packsite.example/FreewarePacks/latest_version.php?pack=list&data_version=1");

                // Get response  
                response = (HttpWebResponse)request.GetResponse();

                // Get the response stream  
                Stream ReceiveStream = response.GetResponseStream();
                StreamReader readStream = new StreamReader(ReceiveStream);
                String version_string = readStream.ReadToEnd();
                response.Close();

                // One pack per line. The database version line is dropped later because it has
                // fewer than five fields.
                string[] version_array = version_string.Split('\n');

                foreach (string pack in version_array)
                {
                    version_list.Add(pack);
                }

                // Rows appear in order of the full pack name, which is the first field. The short
                // version line sorts among them and is skipped.
                version_list.Sort(); //Finally sort the list

            }
            catch (WebException)
            {
                //If we couldn't contact the syvilor server display an error to the user in the table area
                if (!internet_error)
                    MessageBox.Show("Failed to contact SyviLor servers!\n\nPlease ensure you are online and check your Internet is working.");
                internet_error = true;

                Label netError = new Label();
                netError.Text = "Failed to contact SyviLor servers!\n\nPlease ensure you are online and check your Internet is working.\n\nClick the Refresh button to try again";
                netError.Width = pack_name_column_width;
                netError.Height = 130;
                netError.BackColor = System.Drawing.Color.Yellow;
                netError.Font = new Font(netError.Font, FontStyle.Bold);
                netError.Margin = new System.Windows.Forms.Padding(0);
                netError.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                // Placed in row 1 under the headers. Row stays 1, and the flag keeps the
                // empty-list status labels from also being added to this cell.
                TableLayoutPanel1.Controls.Add(netError, 0, row);

                // An empty list skips the body loop but still lets the headers and panel be built.
                version_list = new List<string>(); //Create blank list
            }

            // And build the table.
            this.TableLayoutPanel1.Location = new System.Drawing.Point(177, 44);
            TableLayoutPanel1.AutoScroll = true;
            TableLayoutPanel1.HorizontalScroll.Visible = false;
            TableLayoutPanel1.VerticalScroll.Visible = true;
            TableLayoutPanel1.AutoScroll = true;
            TableLayoutPanel1.Name = "TableLayoutPanel1";
            TableLayoutPanel1.Size = new System.Drawing.Size(313, 257);
            TableLayoutPanel1.BackColor = Color.Transparent;
            TableLayoutPanel1.ColumnCount = 3;
            TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, pack_name_column_width));
            TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70));
            TableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70));
            TableLayoutPanel1.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;

            //Create the table headers
            
            Label Label_pack_name = new Label();
            Label_pack_name.Text = "Available Packs";
            Label_pack_name.BackColor = Color.Transparent;
            Label_pack_name.Width = pack_name_column_width;
            Label_pack_name.Height = 26;
            Label_pack_name.Margin = new System.Windows.Forms.Padding(0);
            Label_pack_name.Font = new Font(Label_pack_name.Font, FontStyle.Bold);
            Label_pack_name.TextAlign = System.Drawing.ContentAlignment.BottomRight;

            Label Label_version1 = new Label();
            Label_version1.Text = "Installed Version";
            Label_version1.BackColor = Color.Transparent;
            Label_version1.Width = 70;
            Label_version1.Height = 26;
            Label_version1.Margin = new System.Windows.Forms.Padding(0);
            Label_version1.Font = new Font(Label_version1.Font, FontStyle.Bold);
            Label_version1.TextAlign = System.Drawing.ContentAlignment.BottomCenter;

            Label Label_version2 = new Label();
            Label_version2.Text = "Latest Version";
            Label_version2.BackColor = Color.Transparent;
            Label_version2.Width = 70;
            Label_version2.Height = 26;
            Label_version2.Margin = new System.Windows.Forms.Padding(0);
            Label_version2.Font = new Font(Label_version2.Font, FontStyle.Bold);
            Label_version2.TextAlign = System.Drawing.ContentAlignment.BottomCenter;

            // The filter drop-down takes the header cell above the pack-name column.
            TableLayoutPanel1.Controls.Add(this.packFilter, 0, 0);
            TableLayoutPanel1.Controls.Add(Label_version1, 1, 0);
            TableLayoutPanel1.Controls.Add(Label_version2, 2, 0);

            //Create the body of the table
            foreach (string pack_data in version_list)
            {
                // Fields: 0 pack name and registry subkey, 1 latest version, 2 link data, 3 click
                // target, 4 tooltip description, 5 pack type. Field 5 is read only when a
                // pack-type filter is chosen.
                string[] pack_data_array = pack_data.Split('|');

                //Skip the db version number at the top that should have no further data attached to it
                if (pack_data_array.Length >= 5)
                {
                    //Check if the version is installed on the users computer
                    RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\VALLEDOR\\Freeware Packs\\" + pack_data_array[0]);

                    
                    // A missing subkey and a missing Version value both count as "Not Installed".
                    // In either case the single pack name tested below is left out of the table
                    // altogether.
                    if (key != null)
                    {
                        version_number = (string)key.GetValue("Version");
                        key.Close();
                        //Clean up registry entries with the version number missing
                        if (version_number == null)
                        {
                            //Special case for the #1 pack
                            if (pack_data_array[0] == "VALLEDOR Freeware Pack - UK DMUs, EMUs, Railcars and Trams #1")
                                continue;

                            version_number = "Not Installed";
                        }
                    }
                    else
                    {
                        //Special case for the #1 pack
                            if (pack_data_array[0] == "VALLEDOR Freeware Pack - UK DMUs, EMUs, Railcars and Trams #1")
                                continue;

                        version_number = "Not Installed";
                    }

                    

                    //See if this pack has the right link information to allow the automatic updated to function.

                    if (pack_data_array[3] != null)
                    {
                        //Check Version
                        String[] version_num = version_number.Split('.');
                        // Versions compare as major.minor.patch integers. For example, an
                        // installed 1.9.0 against a latest 1.10.0 is older because 9 < 10, whereas
                        // a string compare would say the reverse.
                        String[] version_num_2 = pack_data_array[1].Split('.');

                        // "Not Installed" is tested first so the integer parsing never sees it.
                        // Otherwise both versions need at least three numeric parts. An installed
                        // version newer than the server's falls through to green.
                        if (version_number != "Not Installed" &&
                            ((Convert.ToInt32(version_num[0]) < Convert.ToInt32(version_num_2[0]))
                            || ((Convert.ToInt32(version_num[0]) == Convert.ToInt32(version_num_2[0])) && (Convert.ToInt32(version_num[1]) < Convert.ToInt32(version_num_2[1])))
                            || ((Convert.ToInt32(version_num[0]) == Convert.ToInt32(version_num_2[0])) && (Convert.ToInt32(version_num[1]) == Convert.ToInt32(version_num_2[1])) && (Convert.ToInt32(version_num[2]) < Convert.ToInt32(version_num_2[2])))))
                        {//our version is older
                            // The colour doubles as the pack state, since filters 3 and 4 below
                            // test it. The three colours match the legend labels set up in
                            // InitializeComponent.
                            row_color = Color.Salmon;
                        }
                        else //Our version is the same or greater, or the pack is not installed
                        {
                            if(version_number != "Not Installed")
                                row_color = Color.LightGreen;
                            else
                                row_color = Color.FromArgb(255, 255, 128);
                        }

                        // These run after the colour is worked out and before any control is added
                        // or row is incremented, so hidden packs leave no gaps.
                        if (packFilter.SelectedIndex == 1 && version_number == "Not Installed") { continue; }
                        if (packFilter.SelectedIndex == 2 && version_number != "Not Installed") { continue; }
                        if (packFilter.SelectedIndex == 3 && row_color != System.Drawing.Color.Salmon) { continue; }
                        if (packFilter.SelectedIndex == 4 && row_color != System.Drawing.Color.LightGreen) { continue; }
                        // Indices 5 and above are server pack types, and the combo text must equal
                        // field 5 exactly; a line without field 5 has no type and is hidden.
                        if (packFilter.SelectedIndex >= 5 && (pack_data_array.Length < 6 || packFilter.Text != pack_data_array[5])) { continue; }


                        //ok - now create the row in the table
                        LinkLabel Label_pack_name1 = new LinkLabel();
                        Label_pack_name1.LinkBehavior = LinkBehavior.HoverUnderline;
                        Label_pack_name1.ActiveLinkColor = Color.Red;
                        ToolTip pack_name_tooltip = new ToolTip();
                        // The same three prefixes are stripped here, for the label text and in the
                        // plain-label branch; keep the three copies matching.
                        pack_name_tooltip.SetToolTip(Label_pack_name1, "Download " + pack_data_array[0].Replace("VALLEDOR Freeware Pack - ", "").Replace("VALLEDOR Freeware Route Pack - ", "").Replace("VALLEDOR Livery Pack - ", "") + ": " + pack_data_array[4]);
                        Label_pack_name1.Text = pack_data_array[0].Replace("VALLEDOR Freeware Pack - ", "").Replace("VALLEDOR Freeware Route Pack - ", "").Replace("VALLEDOR Livery Pack - ", "");
                        Label_pack_name1.BackColor = Color.Transparent;
                        Label_pack_name1.Width = pack_name_column_width;
                        Label_pack_name1.Height = 26;
                        Label_pack_name1.Margin = new System.Windows.Forms.Padding(0);
                        Label_pack_name1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                        // Clicks go through linkLabel1_Click, which reads Tag (field 3), not this
                        // link data.
                        Label_pack_name1.Links.Add(0, -1, pack_data_array[2]); //Set the URL here

                        //Save the link target opened when the label is clicked
                        Label_pack_name1.Tag = pack_data_array[3];
                     
                        

                        TableLayoutPanel1.Controls.Add(Label_pack_name1, 0, row);

                        Label_pack_name1.Click += new System.EventHandler(this.linkLabel1_Click);
                    }
                    else
                    {
                        //Not auto updateable so disable the hyper link
                        Label Label_pack_name1 = new Label();
                        Label_pack_name1.Text = pack_data_array[0].Replace("VALLEDOR Freeware Pack - ", "").Replace("VALLEDOR Freeware Route Pack - ", "").Replace("VALLEDOR Livery Pack - ", "");
                        Label_pack_name1.Width = pack_name_column_width;
                        Label_pack_name1.Height = 26;
                        Label_pack_name1.BackColor = Color.Transparent;
                        Label_pack_name1.Margin = new System.Windows.Forms.Padding(0);
                        Label_pack_name1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
                        TableLayoutPanel1.Controls.Add(Label_pack_name1, 0, row);
                    }
                     


                    // The installed-version cell carries the state colour; the latest-version cell
                    // stays transparent.
                    Label Label_version3 = new Label();
                    Label_version3.Text = version_number;
                    Label_version3.BackColor = row_color;
                    Label_version3.Width = 70;
                    Label_version3.Height = 26;
                    Label_version3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    Label_version3.Margin = new System.Windows.Forms.Padding(0);
                 
                    Label Label_version4 = new Label();
                    Label_version4.Text = pack_data_array[1];
                    Label_version4.BackColor = Color.Transparent;
                    Label_version4.Width = 70;
                    Label_version4.Height = 26;
                    Label_version4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    Label_version4.Margin = new System.Windows.Forms.Padding(0);
                   
                    TableLayoutPanel1.Controls.Add(Label_version3, 1, row);

                    TableLayoutPanel1.Controls.Add(Label_version4, 2, row);
                    // Counts only rows actually added, so it is always the next free row.
                    row++;
                }
            }

            // Add the Table to the form
            this.Controls.Add(TableLayoutPanel1);

            //Show a status message if no rows were listed
            {
                if (row == 1) //no packs on the list
                {
                    // With the out-of-date filter, an empty table means no installed pack is
                    // behind the server. After a network failure nothing is added here, because
                    // the error label already fills this cell.
                    if (packFilter.SelectedIndex == 3 && !internet_error)
                    {
                        Label netStatus = new Label();
                        netStatus.Text = "All your packs are up to date.\n\nTo browse other packs select a new filter from the drop down list above.";
                        netStatus.Width = pack_name_column_width;
                        netStatus.Height = 130;
                        netStatus.BackColor = System.Drawing.Color.LightGreen;
                        netStatus.Font = new Font(netStatus.Font, FontStyle.Bold);
                        netStatus.Margin = new System.Windows.Forms.Padding(0);
                        netStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                        TableLayoutPanel1.Controls.Add(netStatus, 0, row);
                    }
                    else
                    {
                        if (!internet_error)
                        {
                            Label netStatus = new Label();
                            netStatus.Text = "You have no " + packFilter.Text + " packs";
                            netStatus.Width = pack_name_column_width;
                            netStatus.Height = 130;
                            netStatus.BackColor = System.Drawing.Color.Yellow;
                            netStatus.Font = new Font(netStatus.Font, FontStyle.Bold);
                            netStatus.Margin = new System.Windows.Forms.Padding(0);
                            netStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                            TableLayoutPanel1.Controls.Add(netStatus, 0, row);
                        }

                    }
                }

                // Every caller ignores this value.
                return version_number;
            }
        }

        private void combo_selected(object Sender, EventArgs e)
        {
            // Clear also takes the filter drop-down out of the panel; DisplayPackList puts it back
            // in the header cell. The removed labels are not disposed.
            TableLayoutPanel1.Controls.Clear();
            DisplayPackList();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // This fetches the pack list again, but the pack-type entries in the drop-down are
            // loaded only once, in the constructor.
            TableLayoutPanel1.Controls.Clear();
            DisplayPackList();
        }
    

        // Table layout panel with double buffering enabled
        public class DoubleBufferedTableLayoutPanel : TableLayoutPanel
        {
            /// <summary>
            /// Double buffering reduces flicker while the panel is cleared and refilled with many
            /// labels.
            /// </summary>
            public DoubleBufferedTableLayoutPanel()
            {
                this.DoubleBuffered = true;
            }
        }
    }
}
