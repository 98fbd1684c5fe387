/*
 * Gates the cafe's report screens behind a login backed by a MySQL database. The constructor loads
 * database parameters, sets the layout and date formats, and hides the report views. Pressing
 * Enter in the password box or clicking the login button both run _loginMe, which looks up the
 * entered code in _konobari. On a match it stores the level and id in myClass statics, reads
 * dayNumber from the system table, and swaps the login panel for the tab control. Closing clears
 * the stored level and disposes the form; the state-cut button asks for confirmation and then
 * prints through printPresekStanja.
 */
using MySql.Data.MySqlClient;
using Syncfusion.Windows.Forms;
using System;
using System.Data.Common;
using System.Windows.Forms;

namespace Caffe_Kasa
{
    public partial class main : MetroForm
    {
        private Panel panelLogin;
        private TableLayoutPanel tableLayoutLogin;
        private PictureBox pictureBox1;

        private TextBox _password;

        private myClass GetMyClass = new myClass();
        private XanderUI.XUIButton logunBtn;
        private TableLayoutPanel tableIzvestaj;
        private XanderUI.XUIButton closeStolovi;
        private XanderUI.XUIButton _periodicni;
        private XanderUI.XUIButton _dnevni;
        private XanderUI.XUIButton _presekStanja;
        private TableLayoutPanel tableDnevniReport;
        private Button button2;
        private Button makeKEP;
        private Label label1;
        private DateTimePicker datumIzvestaja;
        private Label label3;
        private Label label2;
        private Label label5;
        private Label label4;
        private Label label7;
        private Label label6;
        private Label label8;
        private TextBox brojIzvestaja;
        private TextBox robaUkupno;
        private TextBox uslugaUkupno;
        private TextBox promet;
        private TextBox _kes;
        private TextBox _kartica;
        private TextBox _cek;
        private TableLayoutPanel tablePeriodicni;
        private Label label9;
        private DateTimePicker dateFrom;
        private Label label10;
        private DateTimePicker dateTo;
        private Button ok;
        private Button odustani;
        private TabControl tabControl;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private Label label11;
        private DateTimePicker odD;
        private Label label12;
        private DateTimePicker doD;
        private Button prnReport;
        private TableLayoutPanel tableKujna;
        private TabPage tabPage3;
        private TableLayoutPanel tableArtikli;
        private Label label13;
        private Label label14;
        private DateTimePicker artOdDatuma;
        private DateTimePicker artDoDatuma;
        private Button artPrn;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public main()
        {
            InitializeComponent();
            // These run before any login is possible; _loginMe later opens its connection with
            // myClass.connStr.
            GetMyClass.getDBParam();
            GetMyClass.sendPIN();

            panelLogin.Dock = DockStyle.Fill;
            tableIzvestaj.Dock = DockStyle.Fill;
            // The report tables start hidden, and only a successful login makes tableIzvestaj
            // visible again.
            tableIzvestaj.Visible = false; tablePeriodicni.Visible = false; tableDnevniReport.Visible = false;

            _password.KeyDown += _password_KeyDown;

            // Each of the seven pickers shows day.month.year with two-digit day and month, so the
            // fifth of March appears as 05.03 followed by the four-digit year.
            datumIzvestaja.Format = DateTimePickerFormat.Custom;
            datumIzvestaja.CustomFormat = "dd.MM.yyyy";

            odD.Format = DateTimePickerFormat.Custom;
            odD.CustomFormat = "dd.MM.yyyy";

            doD.Format = DateTimePickerFormat.Custom;
            doD.CustomFormat = "dd.MM.yyyy";

            dateFrom.Format = DateTimePickerFormat.Custom;
            dateFrom.CustomFormat = "dd.MM.yyyy";

            dateTo.Format = DateTimePickerFormat.Custom;
            dateTo.CustomFormat = "dd.MM.yyyy";

            artOdDatuma.Format = DateTimePickerFormat.Custom;
            artOdDatuma.CustomFormat = "dd.MM.yyyy";

            artDoDatuma.Format = DateTimePickerFormat.Custom;
            artDoDatuma.CustomFormat = "dd.MM.yyyy";

            tableArtikli.Dock = DockStyle.Fill;

            _dnevni.Size = new System.Drawing.Size(150, 50);
            _presekStanja.Size = new System.Drawing.Size(150, 50);
            _periodicni.Size = new System.Drawing.Size(150, 50);

            tabControl.Dock = DockStyle.Fill;
            // The tab control also stays hidden until _loginMe finds a matching row.
            tabControl.Visible = false;

            tableKujna.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Checks the typed code against enabled staff rows and, on a match, switches the form from
        /// the login panel to the reports.
        /// </summary>
        private void _loginMe()
        {
            using (MySqlConnection conn = new MySqlConnection(myClass.connStr))
            {
                string _unos = _password.Text.Trim();
                // Empty or whitespace-only input returns silently: no connection is opened and no
                // message is shown.
                if (_unos.Length > 0)
                {
                    conn.Open();
                    // One parameter is compared to both the card code and the code column, and the
                    // tip = 1 filter means the tip read back below is 1.
                    string Query = "select * from _konobari where (sifra_kartice = @unos or sifra = @unos) and omogucen = 1 and tip = 1";
                    MySqlCommand cmd = new MySqlCommand(Query, conn);
                    cmd.Parameters.AddWithValue("@unos", _unos);
                    MySqlDataReader row = null;
                    row = cmd.ExecuteReader();
                    // If several rows match, only the first is used for level and id.
                    row.Read();
                    if (row.HasRows)
                    {
                        panelLogin.Visible = false;
                        tabControl.Visible = true;
                        myClass.__level = GetMyClass.toInt(row["tip"].ToString());
                        myClass.__idKonobar = row["id"].ToString();
                        // The reader is closed before the next command because a MySQL connection
                        // allows only one open reader at a time.
                        row.Close();

                        Query = "Select * from system limit 1";
                        cmd = new MySqlCommand(Query, conn);
                        row = cmd.ExecuteReader();
                        row.Read();
                        myClass._dayNumber = GetMyClass.toDouble(row["dayNumber"].ToString());
                        row.Close();

                        tableIzvestaj.Visible = true;
                        tableIzvestaj.Dock = DockStyle.Fill;
                    }
                    else
                    {
                        MessageBoxAdv.Show("Pogrešna šifra. Obratite se administratorima programa", "CaffeX22", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    row.Close();
                }
            }
        }

        private void _password_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // KeyPreview is switched off before the login attempt.
                KeyPreview = false;
                _loginMe();
            }
        }

        private void logunBtn_Click(object sender, EventArgs e)
        {
            _loginMe();
        }

        private void closeStolovi_Click(object sender, EventArgs e)
        {
            // Resetting the static level before disposing clears the login state stored in
            // myClass.
            myClass.__level = 0;
            Dispose();
        }

        private void _presekStanja_Click(object sender, EventArgs e)
        {
            string messageBoxText = "Da li želite da uradite presek stanja?";
            string caption = "CaffeX22";
            MessageBoxButtons button = MessageBoxButtons.YesNo;
            MessageBoxIcon icon = MessageBoxIcon.Question;
            DialogResult result = MessageBoxAdv.Show(messageBoxText, caption, button, icon);
            // Printing happens only on Yes; the PrintPage event calls printPresekStanja to draw
            // each page on the printer named by myClass.PrinterName.
            if (result == DialogResult.Yes)
            {
                System.Drawing.Printing.PrintDocument docToPrint = new System.Drawing.Printing.PrintDocument();
                docToPrint.PrinterSettings.PrinterName = myClass.PrinterName;
                docToPrint.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(printPresekStanja);
                docToPrint.Print();
            }
        }
    }
}
