/*
 * Backs a window for writing product rows into the pollproc and pollprod tables of a SQL Server
 * database. The constructor loads a product list from Produkte.xml next to the assembly and starts
 * with three blank rows, which the add and remove commands then edit. The search command fills
 * SqlServerCollection with the server instances it finds. The setup command reads the connection
 * properties, MandantNr and AbrechnungsCollection, then checks the database version and client
 * number on one connection. It validates every row and, on a second connection, runs a schema
 * batch followed by one transaction that replaces all rows under a fixed key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;

namespace norleRex
{
    /// <summary>
    /// Holds view state in plain auto-properties; SetupCommand_Execute is the only member that
    /// reads the connection fields, MandantNr and the row collection together.
    /// </summary>
    public class MainViewModel
    {
        #region Properties
        public Produkte Produkte { get; set; }
        /// <summary>
        /// Rows edited by the user; the constructor adds three blank ones, and
        /// RemoveCommand_Execute adds a blank row when the last one is removed, so these commands
        /// never leave it empty.
        /// </summary>
        public ObservableCollection<AbrechnungsnummerProdukt> AbrechnungsCollection { get; set; } = new ObservableCollection<AbrechnungsnummerProdukt>();
        /// <summary>
        /// Server names found by SearchCommand_Execute, cleared before each search so results never
        /// accumulate.
        /// </summary>
        public ObservableCollection<string> SqlServerCollection { get; set; } = new ObservableCollection<string>();
        /// <summary>
        /// SqlServer, SqlDb, SqlUser and SqlPwd form the connection string in SetupCommand_Execute,
        /// where null values become empty strings; a SQL login with user and password is used, not
        /// Windows login.
        /// </summary>
        public string SqlServer { get; set; }
        public string SqlDb { get; set; }
        public string SqlUser { get; set; }
        public string SqlPwd { get; set; }
        /// <summary>
        /// Client number as typed; setup parses it and overwrites it with "0" whenever it is not
        /// needed, and its text goes directly into the insert statements for the newer schema.
        /// </summary>
        public string MandantNr { get; set; }
        /// <summary>
        /// Reset to false at each setup run and set from vg16 only when the version check passes,
        /// so databases failing that check never ask for a client number.
        /// </summary>
        public bool MandantNrIsNeeded { get; set; }
        /// <summary>
        /// Products copied from Produkte.Items in file order; it stays empty if loading failed
        /// before the copy.
        /// </summary>
        public List<ProdukteProdukt> ProduktList { get; set; } = new List<ProdukteProdukt>();
        #endregion Properties

        #region Constructor
        public MainViewModel()
        {
            try
            {
                // The XML is read from the folder of the executing assembly, so the working
                // directory does not matter.
                XmlSerializer Deserializer = new XmlSerializer(typeof(Produkte));
                using (StreamReader SR = new StreamReader(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Produkte.xml")))
                {
                    Produkte = Deserializer.Deserialize(SR) as Produkte;
                }
                // The typed foreach casts every item, so an item of another type throws
                // InvalidCastException, which the catch below handles.
                foreach (ProdukteProdukt P in Produkte.Items)
                {
                    ProduktList.Add(P);
                }
            }
            catch (Exception Ex)
            {
                // Any load failure, such as a missing file or invalid XML, is shown and the main
                // window is closed, but construction still continues, so the commands and rows
                // exist.
                MessageBox.Show(Ex.Message);
                Application.Current.MainWindow.Close();
            }
            SearchCommand = new DelegateCommand(SearchCommand_Execute);
            AddCommand = new DelegateCommand(AddCommand_Execute);
            RemoveCommand = new DelegateCommand(RemoveCommand_Execute);
            SetupCommand = new DelegateCommand(SetupCommand_Execute);
            CancelCommand = new DelegateCommand(CancelCommand_Execute);
            // Start with three blank rows to fill in.
            for (int I = 0; I < 3; I++)
            {
                AddAbrechnungsnummer();
            }
        }
        #endregion Constructor

        #region Command properties
        public DelegateCommand SearchCommand{ get; set; }
        public DelegateCommand AddCommand { get; set; }
        public DelegateCommand RemoveCommand { get; set; }
        public DelegateCommand SetupCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        #endregion Command properties

        #region Datenbank-Server holen
        /// <summary>
        /// Lists SQL Server instances found on the network through SqlDataSourceEnumerator; the
        /// call blocks the calling thread, so a wait cursor is shown meanwhile.
        /// </summary>
        public void SearchCommand_Execute(object parameter)
        {
            if (SqlServerCollection.Count > 0)
            {
                SqlServerCollection.Clear();
            }
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                using (DataTable DT = SqlDataSourceEnumerator.Instance.GetDataSources())
                {
                    using (DataTableReader DTR = DT.CreateDataReader())
                    {
                        while (DTR.Read())
                        {
                            // Rows with a blank InstanceName keep just the server name; otherwise
                            // the two are joined, e.g. ServerName SRV1 and InstanceName SQLEXPRESS
                            // give SRV1\SQLEXPRESS.
                            string Name = DTR["ServerName"].ToString();
                            string Instanz = DTR["InstanceName"].ToString();
                            if (!string.IsNullOrWhiteSpace(Instanz))
                            {
                                Name = string.Format("{0}\\{1}", Name, Instanz);
                            }
                            SqlServerCollection.Add(Name);
                        }
                    }
                }
                // The cursor is reset on both the success path and the error path.
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            catch (Exception Ex)
            {
                (parameter as Window).IsEnabled = true;
                Mouse.OverrideCursor = Cursors.Arrow;
                MessageBox.Show(Ex.Message);
            }
        }
        #endregion Datenbank-Server holen

        #region Abrechnungsnummer hinzufügen
        /// <summary>
        /// Appends a blank row whose strings and Produkt are null and whose Status is 0; setup
        /// later skips blank rows.
        /// </summary>
        public void AddAbrechnungsnummer()
        {
            AbrechnungsCollection.Add(new AbrechnungsnummerProdukt());
        }
        #endregion Abrechnungsnummer hinzufügen

        #region Event handlers
        private void AddCommand_Execute(object parameter)
        {
            AddAbrechnungsnummer();
        }

        private void RemoveCommand_Execute(object parameter)
        {
            // The parameter is the row to delete; any other value becomes null through as, and
            // Remove then removes nothing.
            AbrechnungsCollection.Remove(parameter as AbrechnungsnummerProdukt);
            // Keep at least one row available for input.
            if (AbrechnungsCollection.Count == 0)
            {
                AddAbrechnungsnummer();
            }
        }

        /// <summary>
        /// Works in two phases. First, one connection checks the database version, reads whether a
        /// client number is needed and confirms that it exists. After the user confirms, every row
        /// is validated into one message list. Only if that list is empty does a second connection
        /// add missing columns and rewrite all rows under ff_ff in one transaction. An early return
        /// leaves the database unchanged.
        /// </summary>
        private void SetupCommand_Execute(object parameter)
        {
            MandantNrIsNeeded = false;
            bool IsCorrectSql = false;
            SqlConnectionStringBuilder Builder = new SqlConnectionStringBuilder();
            Builder.DataSource = SqlServer ?? string.Empty;
            Builder.InitialCatalog = SqlDb ?? string.Empty;
            Builder.UserID = SqlUser ?? string.Empty;
            Builder.Password = SqlPwd ?? string.Empty;
            string ConnectionString = Builder.ConnectionString;
            // Key shared by every pollproc and pollprod row this method deletes and inserts; rows
            // under other keys are left alone.
            const int ff_ff = 11;
            try
            {
                using (SqlConnection Conn = new SqlConnection(ConnectionString))
                {
                    // Connection or query errors here reach the outer catch, which only shows the
                    // message.
                    Conn.Open();
                    using (SqlCommand Cmd = new SqlCommand())
                    {
                        Cmd.Connection = Conn;
                        Cmd.CommandText = "select vsversion from version with(nolock)";
                        DateTime VsVersion;
                        // True only if vsversion parses as a date in the current culture and is on
                        // or after the cutoff in the code. With no row, ExecuteScalar returns
                        // null, TryParse fails and the result is false; a NULL value or a
                        // non-string column throws InvalidCastException instead.
                        IsCorrectSql = DateTime.TryParse((string)Cmd.ExecuteScalar(), out VsVersion) && VsVersion >= new DateTime(2018, 6, 7);
                        // IsCorrectSql also decides later whether the client-number columns are
                        // added and filled.
                        if (IsCorrectSql)
                        {
                            Cmd.CommandText = "select vg16 from veglobal with(nolock) where vgkey='G09'";
                            // A vg16 value of 1 means no client number is asked for; any other
                            // value, including no row or a NULL vg16 (both counted as 0), makes one
                            // required.
                            MandantNrIsNeeded = !(Cmd.ExecuteScalar() is object Vg16 && !Convert.IsDBNull(Vg16) && Convert.ToInt32(Vg16) == 1);
                        }
                        // Stays 0 when no client number is needed, which skips the existence check
                        // below.
                        int MandantNrInt = 0;
                        if (MandantNrIsNeeded)
                        {
                            // E.g. "12" gives 12; "0", "-3", "abc" or null show the warning and
                            // return before anything is written.
                            if (int.TryParse(MandantNr, out int MandantInt) && MandantInt > 0)
                            {
                                MandantNrInt = MandantInt;
                            }
                            else
                            {
                                MessageBox.Show(string.Format("Mandanten-Nr. {0} ist keine gültige Zahl und/oder nicht größer als 0!", MandantNr), "Achtung!", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return;
                            }
                        }
                        else
                        {
                            // Set to "0" so that the newer insert statements write 0 into ffmankey
                            // and pgmankey.
                            MandantNr = "0";
                        }
                        if (MandantNrInt > 0)
                        {
                            // MandantNrInt is an int, so only digits reach the SQL text.
                            Cmd.CommandText = string.Format("select 1 from fimand with(nolock) where fmmankey = {0}", MandantNrInt);
                            // With no matching fimand row, ExecuteScalar returns null,
                            // Convert.ToInt32(null) gives 0, and the number is reported as
                            // unknown.
                            if (Convert.ToInt32(Cmd.ExecuteScalar()) != 1)
                            {
                                MessageBox.Show(string.Format("Mandanten-Nr. {0} unbekannt!", MandantNrInt), "Achtung!", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return;
                            }
                        }
                    }
                }
                // Existing rows under the same key are deleted, so the user must confirm; Cancel
                // ends the method with nothing changed.
                if (MessageBox.Show("Achtung!" + Environment.NewLine + "Evtl. vorhandene VELNEBEX Versandarten" + Environment.NewLine + "werden gelöscht!", "ACHTUNG!", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation).Equals(MessageBoxResult.OK))
                {
                    // Fehler collects every validation message, Ekp holds the first ten characters
                    // of the first row that passes the length and product checks, Counter numbers
                    // the accepted rows, and Parameters carries their text values.
                    string Fehler = string.Empty;
                    string Ekp = string.Empty;
                    int Counter = 0;
                    List<SqlParameter> Parameters = new List<SqlParameter>();
                    // The schema batch adds each missing column and runs inside a transaction that
                    // rolls back and rethrows on error.
                    string Sql_Alter;
                    //Zusätzliche Spalte pollprod.pgmankey wegen Mandanten-Nr.
                    Sql_Alter = @"begin try
begin transaction
if not exists(select 1 from sys.columns where name = N'ff_verfahren' and object_id = object_id(N'pollproc'))
begin
	alter table pollproc add ff_verfahren varchar(254) not null default '';
end
if not exists(select 1 from sys.columns where name = N'ff_produkt' and object_id = object_id(N'pollproc'))
begin
	alter table pollproc add ff_produkt varchar(254) not null default '';
end
if not exists(select 1 from sys.columns where name = N'ff_teilnahme' and object_id = object_id(N'pollproc'))
begin
	alter table pollproc add ff_teilnahme char(2) not null default '';
end" + Environment.NewLine;
                    // Client-number columns are added only for databases that passed the version
                    // check.
                    if (IsCorrectSql)
                    {
                        Sql_Alter += @"if not exists(select 1 from sys.columns where name = N'ffmankey' and object_id = object_id(N'pollproc'))
begin
	alter table pollproc add ffmankey integer default 0;
end
if not exists(select 1 from sys.columns where name = N'pgmankey' and object_id = object_id(N'pollprod'))
begin
	alter table pollprod add pgmankey integer default 0;
end
";
                    }
                    // The rethrow makes ExecuteNonQuery throw, so the catch around the write
                    // reports a failed schema change.
                    Sql_Alter += @"
commit
end try
begin catch
rollback;
throw;
end catch;
";
                    // The data batch deletes all rows under ff_ff and then inserts the accepted
                    // rows in one transaction, so an error also rolls back the delete and the old
                    // rows remain.
                    string Sql = "begin try" + Environment.NewLine + "begin transaction" + Environment.NewLine;
                    Sql += string.Format("delete from pollproc where ff_ff = {0}{1}", ff_ff, Environment.NewLine);
                    Sql += string.Format("delete from pollprod where pg_ff_ff = {0}{1}", ff_ff, Environment.NewLine);
                    // Rows whose number is blank are skipped without a message, so not all three
                    // starting rows need to be filled.
                    foreach (AbrechnungsnummerProdukt AP in AbrechnungsCollection)
                    {
                        if (!string.IsNullOrWhiteSpace(AP.Abrechnungsnummer))
                        {
                            // The number is split by position: for 12345678900101, characters 0–9
                            // give EKP 1234567890, 10–11 give Verfahren 01 and 12–13 give
                            // Teilnahme 01. Only the length is checked, not whether the characters
                            // are digits.
                            if (AP.Abrechnungsnummer.Length != 14)
                            {
                                Fehler += "Abrechnungsnummer nicht 14-stellig: " + AP.Abrechnungsnummer + Environment.NewLine;
                                continue;
                            }
                            // A row with a number but no product selected has Produkt null.
                            if (AP.Produkt == null || string.IsNullOrWhiteSpace(AP.Produkt.Value))
                            {
                                Fehler += "Es wurde keine Bezeichnung für die Versandart angegeben!" + Environment.NewLine;
                                continue;
                            }
                            // The ff_name value is limited to 25 characters.
                            if (AP.Produkt.Value.Length > 25)
                            {
                                Fehler += "Die Bezeichnung für die Versandart ist zu lang (max. 25 Buchstaben)!" + Environment.NewLine + AP.Produkt.Value + Environment.NewLine;
                                continue;
                            }
                            string Tmp_ekp = AP.Abrechnungsnummer.Substring(0, 10);
                            // All numbers must share the first number's EKP; a mismatch is
                            // reported but the row is still counted, and any message in Fehler
                            // stops the whole write.
                            if (string.IsNullOrWhiteSpace(Ekp))
                            {
                                Ekp = Tmp_ekp;
                            }
                            else if (Tmp_ekp != Ekp)
                            {
                                Fehler += "EKP \"" + Tmp_ekp + "\" ungleich \"" + Ekp + "\"" + Environment.NewLine;
                            }
                            // A mismatch skips the row; a match also means verfahren cannot be
                            // null here, since it equals a two-character substring.
                            string Tmp_Verfahren = AP.Abrechnungsnummer.Substring(10, 2);
                            if (Tmp_Verfahren != AP.Produkt.verfahren)
                            {
                                Fehler += "Verfahren \"" + Tmp_Verfahren + "\" stimmt nicht mit Verfahren \"" + AP.Produkt.verfahren + "\" bei Produkt \"" + AP.Produkt.name + "\" überein!" + Environment.NewLine;
                                continue;
                            }
                            // Counter grows only for accepted rows, so ff_id runs 1, 2, 3 without
                            // gaps, and each row gets distinct parameter names such as @ff_name1
                            // and @ff_name2.
                            Counter++;
                            Parameters.Add(new SqlParameter("@ff_name" + Counter, AP.Produkt.Value));
                            Parameters.Add(new SqlParameter("@ff_verfahren" + Counter, AP.Produkt.verfahren));
                            Parameters.Add(new SqlParameter("@ff_produkt" + Counter, AP.Produkt.name ?? string.Empty));
                            // Teilnahme comes from the last two characters of the number, not from
                            // the row's Teilnahme property.
                            Parameters.Add(new SqlParameter("@ff_teilnahme" + Counter, AP.Abrechnungsnummer.Substring(12, 2)));
                            // Both branches write the same rows; the newer schema also fills
                            // ffmankey and pgmankey with MandantNr.
                            if (IsCorrectSql)
                            {
                                // The key, row number and MandantNr are formatted into the text,
                                // while the strings chosen by the user go in as parameters.
                                Sql += string.Format("insert into pollproc(ff_ff, ff_id, ff_name, ff_verfahren, ff_produkt, ff_teilnahme, ffmankey) values ({0}, {1}, @ff_name{1}, @ff_verfahren{1}, @ff_produkt{1}, @ff_teilnahme{1}, {2}){3}", ff_ff, Counter, MandantNr, Environment.NewLine);
                                // Each accepted row also gets ten fixed pollprod rows under the
                                // same ff_id, which differ only in their literal values.
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn, pgmankey) values ({0}, {1}, 'c', '_', 'Services','',1,1,0, {2}){3}", ff_ff, Counter, MandantNr, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn, pgmankey) values ({0}, {1}, 'c', 'f', 'Nachnahme', 'CashOnDelivery', 0, 0, 1, {2}){3}", ff_ff, Counter, MandantNr, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn, pgmankey) values ({0}, {1}, 'c', 'k', 'Transportversicherung', 'AdditionalInsurance', 0, 0, 0, {2}){3}", ff_ff, Counter, MandantNr, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn, pgmankey) values ({0}, {1}, 'c', 'p', 'Sperrgut', 'BulkyGoods', 0, 0, 0, {2}){3}", ff_ff, Counter, MandantNr, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn, pgmankey) values ({0}, {1}, 'c', 't', 'GoGreen', 'GoGreen', 0, 0, 0, {2}){3}", ff_ff, Counter, MandantNr, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn, pgmankey) values ({0}, {1}, 'c', 'v', 'Paketankündigung','Notification',0,0,0, {2}){3}", ff_ff, Counter, MandantNr, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn, pgmankey) values ({0}, {1}, 'd', '_', 'Alterssichtprüfung', '', 1, 0, 0, {2}){3}", ff_ff, Counter, MandantNr, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn, pgmankey) values ({0}, {1}, 'd', 'o', '16 Jahre','VisualCheckOfAge16',0,0,0, {2}){3}", ff_ff, Counter, MandantNr, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn, pgmankey) values ({0}, {1}, 'd', 'p', '18 Jahre', 'VisualCheckOfAge18', 0, 0, 0, {2}){3}", ff_ff, Counter, MandantNr, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn, pgmankey) values ({0}, {1}, 'c', 'a', 'Premium', 'Premium', 0, 0, 0, {2}){3}", ff_ff, Counter, MandantNr, Environment.NewLine);
                            }
                            else
                            {
                                // For the older schema, the same inserts are written without the
                                // client-number columns.
                                Sql += string.Format("insert into pollproc(ff_ff, ff_id, ff_name, ff_verfahren, ff_produkt, ff_teilnahme) values ({0}, {1}, @ff_name{1}, @ff_verfahren{1}, @ff_produkt{1}, @ff_teilnahme{1}){2}", ff_ff, Counter, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn) values ({0}, {1}, 'c', '_', 'Services','',1,1,0){2}", ff_ff, Counter, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn) values ({0}, {1}, 'c', 'f', 'Nachnahme', 'CashOnDelivery', 0, 0, 1){2}", ff_ff, Counter, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn) values ({0}, {1}, 'c', 'k', 'Transportversicherung', 'AdditionalInsurance', 0, 0, 0){2}", ff_ff, Counter, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn) values ({0}, {1}, 'c', 'p', 'Sperrgut', 'BulkyGoods', 0, 0, 0){2}", ff_ff, Counter, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn) values ({0}, {1}, 'c', 't', 'GoGreen', 'GoGreen', 0, 0, 0){2}", ff_ff, Counter, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn) values ({0}, {1}, 'c', 'v', 'Paketankündigung','Notification',0,0,0){2}", ff_ff, Counter, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn) values ({0}, {1}, 'd', '_', 'Alterssichtprüfung', '', 1, 0, 0){2}", ff_ff, Counter, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn) values ({0}, {1}, 'd', 'o', '16 Jahre','VisualCheckOfAge16',0,0,0){2}", ff_ff, Counter, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn) values ({0}, {1}, 'd', 'p', '18 Jahre', 'VisualCheckOfAge18', 0, 0, 0){2}", ff_ff, Counter, Environment.NewLine);
                                Sql += string.Format("insert into pollprod(pg_ff_ff, pg_ff_id, pg_gruppe, pg_produkt, pg_bezeichnung, pg_sa, pg_id, pg_multi, pg_nn) values ({0}, {1}, 'c', 'a', 'Premium', 'Premium', 0, 0, 0){2}", ff_ff, Counter, Environment.NewLine);
                            }
                        }
                    }
                    // Closes the transaction; if every row was blank, the batch only deletes,
                    // which clears the rows under ff_ff.
                    Sql += "commit \r\nend try\r\nbegin catch\r\nrollback;\r\nthrow;\r\nend catch;";
                    // Any collected message blocks the whole write, so one bad row leaves the
                    // database untouched.
                    if (string.IsNullOrWhiteSpace(Fehler))
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        try
                        {
                            using (SqlConnection Conn = new SqlConnection(ConnectionString))
                            {
                                Conn.Open();
                                using (SqlCommand Cmd = new SqlCommand())
                                {
                                    Cmd.Connection = Conn;
                                    // The schema batch runs first, on its own, so the columns
                                    // exist before the data batch that names them is sent.
                                    Cmd.CommandText = Sql_Alter;
                                    Cmd.ExecuteNonQuery();
                                    Cmd.CommandText = Sql;
                                    // The parameters belong only to the data batch; the schema
                                    // batch has none.
                                    Cmd.Parameters.AddRange(Parameters.ToArray());
                                    Cmd.ExecuteNonQuery();
                                }
                            }
                            Mouse.OverrideCursor = Cursors.Arrow;
                            MessageBox.Show("Datenbank wurde aktualisiert!");
                        }
                        catch (Exception Ex)
                        {
                            // The schema batch commits separately, so after a data-batch failure
                            // the added columns stay while the data rows roll back.
                            Mouse.OverrideCursor = Cursors.Arrow;
                            MessageBox.Show(Ex.Message);
                        }
                    }
                    else
                    {
                        // All collected messages are shown together.
                        MessageBox.Show(Fehler);
                    }
                }
            }
            catch (Exception Ex)
            {
                // Catches failures from the connection, the version check and the client lookup.
                Mouse.OverrideCursor = Cursors.Arrow;
                MessageBox.Show(Ex.Message);
            }
        }

        private void CancelCommand_Execute(object parameter)
        {
            // Closes the main window without writing anything.
            Application.Current.MainWindow.Close();
        }
        #endregion Event handlers

        #region Fenstertitel
        /// <summary>
        /// Built once when the view model is created, using the year of that day.
        /// </summary>
        public string Copyright { get; set; } = string.Format("© {0} Beispielfirma AG", DateTime.Today.Year);
        #endregion Fenstertitel
    }
}
