/*
 * Reads topic lists, tree levels, selections, series lists, time-series values and metadata from a
 * database reached through an ODBC data source name. Each result set becomes either a list of
 * TreeNodes or a list of string rows. Each public method gets an open connection from
 * getDBConnection, runs selects against database functions, reads every row, then closes reader,
 * command and connection. A connection that cannot be opened or a select that fails is shown in a
 * message box and yields an empty list instead of an exception. The class keeps no fields, so
 * every call opens its own connection, and the metadata lookup opens one per label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Data.Odbc;
using System.Windows.Forms;

namespace WindowsFormsWDSClient
{
    /// <summary>
    /// Stateless: each method depends only on its arguments and on the connection it opens itself.
    /// </summary>
    class AccessDal
    {
        /// <summary>
        /// Opens the connection for the DSN named by p_odbc_name and applies a session statement
        /// timeout before handing it back. Returns null, after a message box, when the connection
        /// cannot be opened; every caller in this class tests for that null and returns an empty
        /// result. A failure while setting the timeout is handled differently: the connection is
        /// closed and the exception propagates to the caller.
        /// </summary>
        protected OdbcConnection getDBConnection(string p_odbc_name)
        {
            // A DSN connection string, so driver, server and credentials come from the machine's
            // ODBC configuration.
            string connectionString = "DSN=" + p_odbc_name;
            OdbcConnection DbConnection = new OdbcConnection(connectionString);
            try
            {
                DbConnection.Open();
            }
            catch (Exception e)
            {
                MessageBox.Show("No Database is available!\n\n" + e.Message, "WDS Excel Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            OdbcCommand DbCommand_timeout = DbConnection.CreateCommand();
            // Sets this session's statement_timeout to 299000; in PostgreSQL that unit is
            // milliseconds, so later selects on this connection are cancelled by the server after
            // about five minutes.
            DbCommand_timeout.CommandText = "set statement_timeout=299000;";
            try
            {
                // ExecuteReader runs the SET statement, and its reader is closed at once so the
                // connection is free for the caller's own command.
                DbCommand_timeout.ExecuteReader().Close();
            }
            catch
            {
                // Closing before rethrowing keeps the connection from staying open, since the
                // caller never receives it.
                DbConnection.Close();
                throw;
            }
            DbCommand_timeout.Dispose();

            // Ownership passes to the caller, which must close the connection; the public methods
            // do so after reading.
            return DbConnection;
        }

        /// <summary>
        /// Builds the root tree nodes from mb_topics(), with column 0 as the id and column 1 as the
        /// display name. Rows whose trimmed id is empty are skipped, and an empty name falls back
        /// to the id. Returns an empty list when no connection is available or the select fails.
        /// </summary>
        public List<TreeNode> getTopicFromDB(string p_odbc_name)
        {
            // Create a new database connection:
            OdbcConnection DbConnection = getDBConnection(p_odbc_name);
            if (DbConnection == null)
            {
                return new List<TreeNode>();
            }

            // Create a new command object
            OdbcCommand DbCommand = DbConnection.CreateCommand();
            // variable OdbcDataReader for save data from database
            OdbcDataReader DbReader = null;

            // Ids and names go into two parallel lists, so index i in one matches index i in the
            // other; the TreeNodes are created only after the connection is closed.
            List<string> idStrList = new List<string>();
            List<string> nameStrList = new List<string>();

            DbCommand.CommandText = "select * from mb_topics();";
            try
            {
                DbReader = DbCommand.ExecuteReader();
            }
            catch (Exception e1)
            {
                string msg = e1.Message;
                msg = "topics returned error:\n\n" + msg;
                MessageBox.Show(msg, "WDS Excel Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                DbCommand.Dispose();
                DbConnection.Close();
                return new List<TreeNode>();
            }

            string db_id_str = "";
            string db_name_str = "";
            int field_count = DbReader.FieldCount;
            // Reading the data iteratively
            while (DbReader.Read())
            {
                // For a SQL NULL, GetValue returns DBNull.Value rather than null, so the null
                // tests below let it through; its ToString() is an empty string, which the id
                // length test later rejects.
                object db_id_obj = DbReader.GetValue(0);
                object db_name_obj = DbReader.GetValue(1);

                db_id_str = null;
                db_name_str = null;
                if (db_id_obj != null)
                {
                    db_id_str = db_id_obj.ToString();
                }
                if (db_name_obj != null)
                {
                    db_name_str = db_name_obj.ToString();
                }

                if (db_id_str != null && db_name_str != null)
                {
                    db_id_str = db_id_str.Trim();
                    db_name_str = db_name_str.Trim();
                    if (db_name_str.Length == 0)
                    {
                        // Example: id ' 7 ' with a blank name becomes Name '7' and Text '7'.
                        db_name_str = db_id_str;
                    }

                    if (field_count > 3)
                    {
                        DbReader.GetString(2);
                    }

                    if (db_id_str.Length > 0)
                    {
                        idStrList.Add(db_id_str);
                        nameStrList.Add(db_name_str);
                    }
                }
            }

            //Close database connections
            DbReader.Close();
            DbCommand.Dispose();
            DbConnection.Close();

            List<TreeNode> treeNodes = new List<TreeNode>();

            for (int i = 0; i < idStrList.Count; i++)
            {
                db_id_str = idStrList[i];
                db_name_str = nameStrList[i];
                // The constructor sets Text to the id, which is then replaced by the name, while
                // Name keeps the id as the node's key. Example: row (' 12 ', 'Prices ') gives Name
                // '12' and Text 'Prices'.
                TreeNode treeNode = new TreeNode(db_id_str);
                treeNode.Name = db_id_str;
                treeNode.Text = db_name_str;
                treeNodes.Add(treeNode);
            }

            return treeNodes;
        }

        /// <summary>
        /// Loads the children of the node identified by p_identifer from mb_nextlevel_zmq and
        /// returns one TreeNode per row with a non-empty id. Name holds the id, Text the name, Tag
        /// the third column or an empty string, and NodeFont is derived from p_treeFont. Returns an
        /// empty list when no connection is available or the select fails.
        /// </summary>
        public List<TreeNode> getNextLevelFromDB(string p_identifer, string p_odbc_name, Font p_treeFont)
        {
            // The trimmed identifier is placed straight into the function call text, so it has to
            // be written as a valid argument list for that function.
            string hierMarker = p_identifer.Trim();

            List<TreeNode> treeNodes = new List<TreeNode>();
            // Create a new database connection:
            OdbcConnection DbConnection = getDBConnection(p_odbc_name);
            if (DbConnection == null)
            {
                return treeNodes;
            }

            // Create a new command object
            OdbcCommand DbCommand = DbConnection.CreateCommand();
            // variable OdbcDataReader for save data from database
            OdbcDataReader DbReader = null;

            string sql_state = "select * from mb_nextlevel_zmq(" + hierMarker + ");";
            DbCommand.CommandText = sql_state;

            try
            {
                DbReader = DbCommand.ExecuteReader();
                // Lets the form process pending messages after the select has run.
                Application.DoEvents();
            }
            catch (Exception e1)
            {
                string msg = e1.Message;
                msg = "nextlevel returned error:\n\n" + msg;
                MessageBox.Show(msg, "WDS Excel Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                DbCommand.Dispose();
                DbConnection.Close();
                return treeNodes;
            }

            string db_id_str = "";
            string db_name_str = "";
            string db_info_str = "";
            int field_count = DbReader.FieldCount;
            // Reading the data iteratively
            while (DbReader.Read())
            {
                object db_id_obj = DbReader.GetValue(0);
                object db_name_obj = DbReader.GetValue(1);

                db_id_str = null;
                db_name_str = null;
                // Reset for each row, so a node keeps an empty Tag when the result has three or
                // fewer columns.
                db_info_str = "";
                if (db_id_obj != null)
                {
                    db_id_str = db_id_obj.ToString();
                }
                if (db_name_obj != null)
                {
                    db_name_str = db_name_obj.ToString();
                }

                if (db_id_str != null && db_name_str != null)
                {
                    db_id_str = db_id_str.Trim();
                    // Only the id is trimmed here; the name keeps its whitespace, so a trailing
                    // tab is still visible to the font test below.
                    if (db_name_str.Length == 0)
                    {
                        db_name_str = db_id_str;
                    }

                    if (field_count > 3)
                    {
                        // The third column is read as text only when the result has more than
                        // three columns.
                        db_info_str = DbReader.GetString(2);
                    }
                    
                    if (db_id_str.Length > 0)
                    {
                        TreeNode childTreeNode = new TreeNode(db_id_str);
                        childTreeNode.Name = db_id_str;
                        childTreeNode.Text = db_name_str;
                        childTreeNode.Tag = db_info_str;

                        // A negative id gets italic in both branches. Otherwise, a name ending in
                        // a tab or starting with '∩' gets no NodeFont and inherits the tree's
                        // font, and any other name gets p_treeFont in regular style. Example: id
                        // '-3' is italic, id '5' named 'GDP\t' inherits, id '5' named 'GDP' is
                        // regular. Convert.ToInt32 throws FormatException for an id that is not an
                        // integer, and that exception is not caught in this method.
                        if (db_name_str.EndsWith("\t") || db_name_str.StartsWith("∩"))
                        {
                            // if it is a Dataset, use italic font
                            if (Convert.ToInt32(db_id_str) < 0)
                            {
                                Font italicTreeFont = new Font(p_treeFont, FontStyle.Italic);
                                childTreeNode.NodeFont = italicTreeFont;
                            }
                        }
                        else
                        {
                            // if it is a Dataset, use italic font
                            if (Convert.ToInt32(db_id_str) < 0)
                            {
                                Font italicTreeFont = new Font(p_treeFont, FontStyle.Italic);
                                childTreeNode.NodeFont = italicTreeFont;
                            }
                            else
                            {
                                Font regularTreeFont = new Font(p_treeFont, FontStyle.Regular);
                                childTreeNode.NodeFont = regularTreeFont;
                            }
                        }

                        treeNodes.Add(childTreeNode);
                    }
                }
            }

            //Close database connections
            DbReader.Close();
            DbCommand.Dispose();
            DbConnection.Close();

            return treeNodes;
        }

        /// <summary>
        /// Fetches a selection from mb_selection_zmq and groups its rows by column 0. Returns four
        /// objects in this order, aligned by group index, which callers cast by position: parent
        /// names, parent ids, child names and child ids, the last two as
        /// List&lt;List&lt;string&gt;&gt;. Returns an empty list when no connection is available or
        /// the select fails. Example: rows (10,A,1,x), (10,A,2,y), (20,B,3,z) give ids [10,20],
        /// names [A,B], child ids [[1,2],[3]] and child names [[x,y],[z]].
        /// </summary>
        public List<object> getSelectionFromDB(string p_idValuesPathStr, string p_odbc_name)
        {
            List<object> ListWithTreeNodes = new List<object>();
            List<string> parent_name_items = new List<string>();
            List<string> parent_item_list = new List<string>();
            List<List<string>> child_name_items_2d = new List<List<string>>();
            List<List<string>> child_items_2d = new List<List<string>>();

            // Create a new database connection:
            OdbcConnection DbConnection = getDBConnection(p_odbc_name);
            if (DbConnection == null)
            {
                return ListWithTreeNodes;
            }

            // Create a new command object
            OdbcCommand DbCommand = DbConnection.CreateCommand();
            // p_idValuesPathStr is inserted as the raw argument text of the function call.
            DbCommand.CommandText = "select * from mb_selection_zmq(" + p_idValuesPathStr + ");";
            // variable OdbcDataReader for save data from database
            OdbcDataReader DbReader;

            try
            {
                DbReader = DbCommand.ExecuteReader();
            }
            catch (Exception e1)
            {
                string msg = e1.Message;
                msg = "selection returned error:\n\n" + msg;
                MessageBox.Show(msg, "WDS Excel Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                DbCommand.Dispose();
                DbConnection.Close();
                return ListWithTreeNodes;
            }

            int field_count = DbReader.FieldCount;
            // Reading the data iteratively
            while (DbReader.Read())
            {
                string trimmed_str = "";
                bool is_new_idValue = false;
                List<string> trimmed_list = new List<string>();

                // idValue_index stays -1 for a parent id seen for the first time; for a known id
                // it is that id's position in parent_item_list, which is also its position in the
                // other three lists.
                int idValue_index = -1;
                // Columns after index 3 are read but not stored.
                for (int ri = 0; ri < field_count; ri++ )
                {
                    object db_item = DbReader.GetValue(ri);
                    // Values are not trimmed; a SQL NULL arrives as DBNull and becomes an empty
                    // string.
                    trimmed_str="";
                    if (db_item != null)
                    {
                        trimmed_str = db_item.ToString();
                    }
                    
                    if (ri == 0)
                    { 
                        idValue_index = parent_item_list.IndexOf(trimmed_str);
                        if(idValue_index == -1)
                        {
                            parent_item_list.Add(trimmed_str);
                            is_new_idValue = true;
                        }
                    }
                    else if(ri == 1)
                    {
                        if(is_new_idValue)
                        {
                            // The name comes from the first row of each parent id; names on later
                            // rows with the same id are ignored.
                            parent_name_items.Add(trimmed_str);
                        }
                    }
                    else if (ri == 2)
                    {
                        if (is_new_idValue)
                        {
                            trimmed_list = new List<string>();
                            trimmed_list.Add(trimmed_str);
                            child_items_2d.Add(trimmed_list);
                        }
                        else
                        {
                            // An existing group's list is extended in place: column 2 appends
                            // child ids and column 3 child names, so both stay the same length as
                            // long as every row has at least four columns.
                            trimmed_list = (List<string>)child_items_2d[idValue_index];
                            trimmed_list.Add(trimmed_str);
                            child_items_2d[idValue_index]=trimmed_list;
                        }                        
                    }
                    else if (ri == 3)
                    {
                        if (is_new_idValue)
                        {
                            trimmed_list = new List<string>();
                            trimmed_list.Add(trimmed_str);
                            child_name_items_2d.Add(trimmed_list);
                        }
                        else
                        {
                            trimmed_list = (List<string>)child_name_items_2d[idValue_index];
                            trimmed_list.Add(trimmed_str);
                            child_name_items_2d[idValue_index] = trimmed_list;
                        }
                    }
                }
            }

            //Close database connections
            DbReader.Close();
            DbCommand.Dispose();
            DbConnection.Close();

            // Determine the list with TreeNodes
            ListWithTreeNodes.Add((object)parent_name_items);
            ListWithTreeNodes.Add((object)parent_item_list);
            ListWithTreeNodes.Add((object)child_name_items_2d);
            ListWithTreeNodes.Add((object)child_items_2d);
            return ListWithTreeNodes;
        }

        /// <summary>
        /// Lists series by calling mb_listseries_zmq once for each entry of p_idValuesStrList and
        /// appending all rows to one table. The first element of the result is the column names of
        /// the first select; later elements are data rows of strings. Returns an empty list,
        /// dropping rows already collected, when no connection is available or any select fails.
        /// </summary>
        public List<List<string>> getShowTSFromDB(List<string> p_idValuesStrList, string p_odbc_name)
        {
            List<List<string>> db_info_list = new List<List<string>>();
            List<string> db_state_row = new List<string>();

            // Create a new database connection:
            OdbcConnection DbConnection = getDBConnection(p_odbc_name);
            if (DbConnection == null)
            {
                return new List<List<string>>();
            }

            // Create a new command object
            OdbcCommand DbCommand = DbConnection.CreateCommand();
            OdbcDataReader DbReader = null;

            // Index 0 is read without a count check, so the list needs at least one entry, and
            // that first entry is run even when it is empty.
            string idValuesStr = p_idValuesStrList[0];
            string sql_state = "select * from mb_listseries_zmq(" + idValuesStr + ");";
            DbCommand.CommandText = sql_state;

            try
            {
                DbReader = DbCommand.ExecuteReader();
            }
            catch (Exception e1)
            {
                string msg = e1.Message;
                msg = "listseries returned error:\n\n" + msg;
                MessageBox.Show(msg, "WDS Excel Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                DbCommand.Dispose();
                DbConnection.Close();
                return new List<List<string>>();
            }

            int field_count = DbReader.FieldCount;
            // The header comes from the first result only, and field_count from that result is
            // reused when reading every later one.
            List<string> header_head = new List<string>();
            for (int i = 0; i < field_count; i++)
            {
                header_head.Add(DbReader.GetName(i));
            }
            db_info_list.Add(header_head);
            
            for (int pi = 0; pi < p_idValuesStrList.Count; pi++)
            {
                if (pi > 0)
                {
                    idValuesStr = p_idValuesStrList[pi];
                    // Later empty entries are skipped. The previous reader is closed before the
                    // same command is given new text and run again.
                    if (idValuesStr.Length == 0) continue;
                    DbReader.Close();
                    sql_state = "select * from mb_listseries_zmq(" + idValuesStr + ");";
                    DbCommand.CommandText = sql_state;
                    try
                    {
                        DbReader = DbCommand.ExecuteReader();
                    }
                    catch (Exception e1)
                    {
                        string msg = e1.Message;
                        msg = "listseries returned error:\n\n" + msg;
                        MessageBox.Show(msg, "WDS Excel Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        DbCommand.Dispose();
                        DbConnection.Close();
                        return new List<List<string>>();
                    }
                }

                // Reading the data iteratively
                while (DbReader.Read())
                {
                    db_state_row = new List<string>();
                    string trimmed_str = "";
                    for (int ri = 0; ri < field_count; ri++)
                    {
                        object db_item = null;
                        // SQL NULL is tested explicitly and leaves db_item null, giving an empty
                        // cell.
                        if (!DbReader.IsDBNull(ri))
                        {
                            db_item = DbReader.GetValue(ri);
                        }
                        trimmed_str = "";
                        if (db_item != null)
                        {
                            // Strings are kept as they are, dates become yyyy-MM-dd and doubles
                            // use Double.ToString() with the current culture; values of any other
                            // type, such as integers or decimals, become empty strings.
                            string db_item_type = db_item.GetType().ToString();
                            if (db_item_type.Equals("System.String"))
                            {
                                trimmed_str = db_item.ToString();
                            }
                            else if (db_item_type.Equals("System.DateTime"))
                            {
                                string date_str = "yyyy-MM-dd";
                                trimmed_str = ((DateTime)db_item).ToString(date_str);
                            }
                            else if (db_item_type.Equals("System.Double"))
                            {
                                trimmed_str = ((Double)db_item).ToString();
                            }
                        }
                        // An empty first cell ends the row before anything is added, so the count
                        // test below leaves that row out. Example: a row whose column 0 is an
                        // integer is dropped, because integers convert to ''.
                        if (ri == 0 && trimmed_str.Length == 0)
                        {
                            break;
                        }
                        db_state_row.Add(trimmed_str);
                    }
                    if (db_state_row.Count > 0)
                    {
                        db_info_list.Add(db_state_row);
                    }
                }
            }

            //Close database connections
            DbReader.Close();
            DbCommand.Dispose();
            DbConnection.Close();

            return db_info_list;
        }

        /// <summary>
        /// Reads the observations of one series from mb_timeseriesdata_zmq, passing p_identifer as
        /// a bound parameter, and returns string rows with no header row. When consecutive dates
        /// skip one or more whole years, filler rows for the missing years are inserted according
        /// to p_periodType. Returns an empty list for a null or empty identifier, a missing
        /// connection or a failing select.
        /// </summary>
        public List<List<string>> getDataFromDB(string p_identifer, string p_periodType, string p_odbc_name)
        {
            List<List<string>> db_info_list = new List<List<string>>();
            List<string> db_state_row = new List<string>();

            if (p_identifer == null || p_identifer.Length == 0)
            {
                return db_info_list;
            }

            // Create a new database connection:
            OdbcConnection DbConnection = getDBConnection(p_odbc_name);
            if (DbConnection == null)
            {
                return new List<List<string>>();
            }

            // Create a new command object
            OdbcCommand DbCommand = DbConnection.CreateCommand();
            // The ? placeholder is filled by position; the ODBC provider does not use the name
            // '@identifer'.
            string sql_state = "select * from mb_timeseriesdata_zmq(?);";
            DbCommand.CommandText = sql_state;
            DbCommand.Parameters.AddWithValue("@identifer", p_identifer);
            // variable OdbcDataReader for save data from database
            OdbcDataReader DbReader;

            try
            {
                DbReader = DbCommand.ExecuteReader();
            }
            catch (Exception e1)
            {
                string msg = e1.Message;
                msg = "timeseriesdata returned error:\n\n" + msg;
                MessageBox.Show(msg, "WDS Excel Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                DbCommand.Dispose();
                DbConnection.Close();
                return new List<List<string>>();
            }

            int field_count = DbReader.FieldCount;

            int lastYear = 0;
            int recordCount = 0;
            // Reading the data iteratively
            while (DbReader.Read())
            {
                db_state_row = new List<string>();
                string trimmed_str = "";
                for (int ri = 0; ri < field_count; ri++)
                {
                    // No IsDBNull test is made here: SQL NULL arrives as DBNull, whose type name
                    // matches none of the cases below, so it becomes an empty cell.
                    object db_item = DbReader.GetValue(ri);
                    trimmed_str = "";
                    if (db_item != null)
                    {
                        string db_item_type = db_item.GetType().ToString();
                        if (db_item_type.Equals("System.String"))
                        {
                            trimmed_str = db_item.ToString();
                        }
                        else if (db_item_type.Equals("System.DateTime"))
                        {
                            string date_str = "yyyy-MM-dd";
                            trimmed_str = ((DateTime)db_item).ToString(date_str);

                            if (trimmed_str != null && trimmed_str.Length > 0)
                            {
                                // The year is the first four characters of the yyyy-MM-dd text;
                                // for example, 2019-06-30 gives 2019.
                                int year = int.Parse(trimmed_str.Substring(0, 4));
                                if (lastYear != 0)
                                {
                                    // Filler rows are made only when the year jumps by more than
                                    // one from the previous dated value; the first date only sets
                                    // lastYear. Gap rows land before the current record, because
                                    // that record is added only after all its columns are read.
                                    if (year - lastYear > 1)
                                    {
                                        for (int yi = lastYear + 1; yi < year; yi++)
                                        {
                                            int monthOffset = 1;
                                            // monthOffset is the step between filler months and
                                            // depends on the first character of p_periodType: A, Y
                                            // or J give 12, S gives 6, Q gives 3, anything else 1.
                                            // p_periodType is indexed only when a gap is found,
                                            // and then needs at least one character.
                                            if (p_periodType[0] == 'A' || p_periodType[0] == 'a' || p_periodType[0] == 'Y' || p_periodType[0] == 'y' || p_periodType[0] == 'J' || p_periodType[0] == 'j')
                                            {
                                                monthOffset = 12;
                                            }
                                            if (p_periodType[0] == 'S' || p_periodType[0] == 's')
                                            {
                                                monthOffset = 6;
                                            }
                                            if (p_periodType[0] == 'Q' || p_periodType[0] == 'q')
                                            {
                                                monthOffset = 3;
                                            }
                                            if (p_periodType[0] == 'M' || p_periodType[0] == 'm')
                                            {
                                                monthOffset = 1;
                                            }
                                            // Period types starting with W, D or T, in either
                                            // case, insert no filler rows; only the else branch
                                            // writes them.
                                            if (p_periodType[0] == 'W' || p_periodType[0] == 'w')
                                            {
                                                monthOffset = 1;
                                            }
                                            else if (p_periodType[0] == 'D' || p_periodType[0] == 'd' || p_periodType[0] == 'T' || p_periodType[0] == 't')
                                            {
                                                monthOffset = 1;
                                            }
                                            else
                                            {
                                                // Example: lastYear 2001, year 2004 and period type
                                                // 'Q' write rows for 2002 and 2003 at months 1, 4, 7
                                                // and 10, such as 2002-04-01 and 2003-10-01.
                                                for (int mi = 1; mi <= 12; mi += monthOffset)
                                                {
                                                    string date_offset = "";
                                                    if (mi < 10)
                                                    {
                                                        // Months below 10 get a leading zero, so the text
                                                        // matches the yyyy-MM-dd form of real dates.
                                                        date_offset = yi.ToString() + "-0" + mi.ToString() + "-01";
                                                    }
                                                    else
                                                    {
                                                        date_offset = yi.ToString() + "-" + mi.ToString() + "-01";
                                                    }

                                                    // A filler row has three cells: the identifier, the
                                                    // first day of the month and an empty value.
                                                    List<string> offsetRow = new List<string>();
                                                    offsetRow.Add(p_identifer);
                                                    offsetRow.Add(date_offset);
                                                    offsetRow.Add("");
                                                    db_info_list.Add(offsetRow);
                                                }
                                            }
                                        }
                                    }
                                }

                                lastYear = year;
                            }
                        }
                        else if (db_item_type.Equals("System.Double"))
                        {
                            trimmed_str = ((Double)db_item).ToString();
                        }
                    }
                    // An empty first cell ends the row before any cell is added, so the row is
                    // left out.
                    if (ri == 0 && trimmed_str.Length == 0)
                    {
                        break;
                    }
                    db_state_row.Add(trimmed_str);
                }
                if (db_state_row.Count > 0)
                {
                    recordCount++;
                    db_info_list.Add(db_state_row);
                }
            }

            //Close database connections
            DbReader.Close();
            DbCommand.Dispose();
            DbConnection.Close();

            return db_info_list;
        }

        /// <summary>
        /// Looks up metadata for every label in p_labelsStr, split on commas and spaces, by calling
        /// mb_timeseriesmetadata_zmq once per label with the label as a bound parameter. The first
        /// element of the result holds the column names of the first successful select; each later
        /// element is a row. A label may name its own DSN with a 'dsn:' prefix; otherwise
        /// p_odbc_name is used. Any missing connection or failing select returns an empty list,
        /// discarding rows already gathered.
        /// </summary>
        public List<List<string>> getLabelMetaDataFromDB(string p_labelsStr, string p_odbc_name)
        {
            List<List<string>> db_info_list = new List<List<string>>();
            List<string> db_state_row = new List<string>();

            if (p_labelsStr == null || p_labelsStr.Length == 0)
            {
                return db_info_list;
            }

            string[] line_chars = new string[2] { ",", " " };
            // Example: 'db1:ABC, XYZ' splits into 'db1:ABC' and 'XYZ'; the first is looked up as
            // ABC on DSN db1 and the second as XYZ on p_odbc_name. A label therefore cannot
            // contain a space or a comma.
            string[] lineOptArray = p_labelsStr.Split(line_chars, StringSplitOptions.RemoveEmptyEntries);
            bool colsAdded = false;
            foreach (string singleLabel in lineOptArray)
            {
                string odbc_name = p_odbc_name;
                string singleLabel_1 = singleLabel;
                int i = 0;
                int startPos = 0;
                i = singleLabel_1.IndexOf(':', startPos);
                if (i >= 0)
                {
                    odbc_name = singleLabel.Substring(startPos, i - startPos).Trim();
                    // With startPos 0, the text before the first colon becomes the DSN and the
                    // text after it the label.
                    singleLabel_1 = singleLabel.Substring(i - startPos + 1).Trim();
                }

                // Create a new database connection:
                OdbcConnection DbConnection = getDBConnection(odbc_name);
                if (DbConnection == null)
                {
                    return new List<List<string>>();
                }

                // Create a new command object
                OdbcCommand DbCommand = DbConnection.CreateCommand();
                string sql_state = "select * from mb_timeseriesmetadata_zmq(?);";
                DbCommand.CommandText = sql_state;
                DbCommand.Parameters.AddWithValue("@label", singleLabel_1);
                // variable OdbcDataReader for save data from database
                OdbcDataReader DbReader;

                try
                {
                    DbReader = DbCommand.ExecuteReader();
                }
                catch (Exception e1)
                {
                    string msg = e1.Message;
                    msg = "timeseriesmetadata returned error:\n\n" + msg;
                    MessageBox.Show(msg, "WDS Excel Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    DbCommand.Dispose();
                    DbConnection.Close();
                    return new List<List<string>>();
                }

                int field_count = DbReader.FieldCount;

                // The header row is added once, from the first label's result; later results add
                // no header.
                if (!colsAdded)
                {
                    List<string> colLabels = new List<string>();
                    int pos = 0;
                    for (pos = 0; pos < field_count; pos++)
                    {
                        colLabels.Add(DbReader.GetName(pos));
                    }
                    db_info_list.Add(colLabels);
                    colsAdded = true;
                }

                // Reading the data iteratively
                while (DbReader.Read())
                {
                    db_state_row = new List<string>();
                    string trimmed_str = "";
                    for (int ri = 0; ri < field_count; ri++)
                    {
                        object db_item = null;
                        if (!DbReader.IsDBNull(ri))
                        {
                            db_item = DbReader.GetValue(ri);
                        }
                        trimmed_str = "";
                        if (db_item != null)
                        {
                            string db_item_type = db_item.GetType().ToString();
                            if (db_item_type.Equals("System.String"))
                            {
                                trimmed_str = db_item.ToString();
                            }
                            else if (db_item_type.Equals("System.DateTime"))
                            {
                                string date_str = "yyyy-MM-dd";
                                trimmed_str = ((DateTime)db_item).ToString(date_str);
                            }
                            else if (db_item_type.Equals("System.Double"))
                            {
                                trimmed_str = ((Double)db_item).ToString();
                            }
                        }
                        if (ri == 0 && trimmed_str.Length == 0)
                        {
                            break;
                        }
                        // The first cell is replaced by the token exactly as it appeared in
                        // p_labelsStr, prefix included, instead of the database's value.
                        if (ri == 0)
                        {
                            trimmed_str = singleLabel;
                        }
                        db_state_row.Add(trimmed_str);
                    }
                    if (db_state_row.Count > 0)
                    {
                        db_info_list.Add(db_state_row);
                    }
                }
                if (DbReader != null)
                {
                    DbReader.Close();
                }
                //Close database connections
                DbCommand.Dispose();
                // Each label's connection is closed before the next label opens its own.
                DbConnection.Close();
            }

            return db_info_list;
        }

        /// <summary>
        /// Reads the full record set of one series from mb_timeseriesdata_full_zmq and pivots it.
        /// Consecutive rows sharing the same column-1 value form one output row, whose columns are
        /// the date parts, the value, a label column and one column per dimension name. Returns
        /// three objects: the header (List&lt;string&gt;), the data rows
        /// (List&lt;List&lt;string&gt;&gt;) and the value found for the Periodizität dimension
        /// (string, empty if none). Returns an empty list when no connection is available or the
        /// select fails.
        /// </summary>
        public List<object> getPivotDataFromDB(string p_identifer, string p_label_str, List<string> p_dim_name_list, string p_odbc_name)
        {
            List<List<string>> db_info_list = new List<List<string>>();

            // Create a new database connection:
            OdbcConnection DbConnection = getDBConnection(p_odbc_name);
            if (DbConnection == null)
            {
                return new List<object>();
            }

            // Create a new command object
            OdbcCommand DbCommand = DbConnection.CreateCommand();
            string sql_state = "select * from mb_timeseriesdata_full_zmq(?);";
            DbCommand.CommandText = sql_state;
            DbCommand.Parameters.AddWithValue("@identifer", p_identifer);
            // variable OdbcDataReader for save data from database
            OdbcDataReader DbReader;

            try
            {
                DbReader = DbCommand.ExecuteReader();
            }
            catch (Exception e1)
            {
                string msg = e1.Message;
                msg = "timeseriesdata_full returned error:\n\n" + msg;
                MessageBox.Show(msg, "WDS Excel Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                DbCommand.Dispose();
                DbConnection.Close();
                return new List<object>();
            }

            // Pending UI messages are processed after the select and again for every row below.
            Application.DoEvents();

            int field_count = DbReader.FieldCount;
            // current count for records
            int recordCount = 0;
            // ISO cells are collected only when the result has a column named value_iso.
            bool existsValue_code = false;
            for (int i = 0; i < field_count; i++)
            {
                if (DbReader.GetName(i).Equals("value_iso"))
                {
                    existsValue_code = true;
                    break;
                }
            }

            string lastID = "";
            // This copy of the caller's list means new columns added here leave p_dim_name_list
            // unchanged. Positions 0 to 4 of each new row are written with year, quarter, month,
            // day and value, so a non-empty p_dim_name_list needs at least five entries in that
            // role.
            List<string> output_header_head = new List<string>(p_dim_name_list);
            List<string> data_record_row = new List<string>();

            string lastJahrStr = "";
            // Every row's label cell is filled with this same p_label_str.
            string lastLabelStr = p_label_str;
            // Reading the data iteratively
            while (DbReader.Read())
            {
                recordCount++;

                string orglabel_str = "";
                string dim_text_str = "";
                string value_cn_str = "";

                string jahr_str = "";
                string value_id_str = "";
                string quartal_str = "";
                string monat_str = "";
                string tag_str = "";
                string val_id_str = "";

                string dim_cn_str = "";
                string dim_id_str = "";
                string val_cn_str = "";
                string val_text_str = "";
                string val_code_str = "";
                string val_iso_str = "";

                // Declared per row: only the dimension_code of the row that starts a group decides
                // whether its value goes into the value cell.
                bool needsTransposition = false;
                Application.DoEvents();
                for (int ri = 0; ri < field_count; ri++)
                {
                    // Column 1 is taken as the row's value id whatever its name; the other columns
                    // are matched by name. SQL NULL arrives as DBNull, whose ToString() is an
                    // empty string.
                    object db_item = DbReader.GetValue(ri);
                    string db_item_type = db_item.GetType().ToString();
                    orglabel_str = "";
                    if (db_item != null)
                    {
                        orglabel_str = db_item.ToString();
                        if (ri == 1)
                        {
                            // A date is split into its parts. Example: 2020-08-15 gives value id
                            // '2020-08-15', year '2020', month '08', day '15' and quarter '3',
                            // since months 7 to 9 map to 3.
                            if (db_item_type.Equals("System.DateTime"))
                            {
                                string date_str = "yyyy-MM-dd";
                                orglabel_str = ((DateTime)db_item).ToString(date_str);

                                date_str = "yyyy";
                                jahr_str = ((DateTime)db_item).ToString(date_str);
                                int lastJahr = Convert.ToInt32(jahr_str) - 1;
                                int nextJahr = Convert.ToInt32(jahr_str) + 1;

                                date_str = "MM";
                                monat_str = ((DateTime)db_item).ToString(date_str);
                                date_str = "dd";
                                tag_str = ((DateTime)db_item).ToString(date_str);
                                int monat_int = Convert.ToInt32(monat_str);
                                if (monat_int >= 1 && monat_int <= 3)
                                {
                                    quartal_str = "1";
                                }
                                else if (monat_int >= 4 && monat_int <= 6)
                                {
                                    quartal_str = "2";
                                }
                                else if (monat_int >= 7 && monat_int <= 9)
                                {
                                    quartal_str = "3";
                                }
                                else if (monat_int >= 10 && monat_int <= 12)
                                {
                                    quartal_str = "4";
                                }
                            }
                            // A non-date column 1 is used as its plain ToString() text, and the
                            // date parts stay empty.
                            value_id_str = orglabel_str;
                        }
                        else if (DbReader.GetName(ri).Equals("dimension_id"))
                        {
                            dim_id_str = orglabel_str;
                        }
                        else if (DbReader.GetName(ri).Equals("dimension_cn"))
                        {
                            dim_cn_str = orglabel_str;
                        }
                        else if (DbReader.GetName(ri).Equals("dimension_text"))
                        {
                            dim_text_str = orglabel_str;
                        }
                        else if (DbReader.GetName(ri).Equals("dimension_code"))
                        {
                            // A dimension_code of 'value' marks the row whose value belongs in the
                            // value cell.
                            if (orglabel_str.Equals("value"))
                            {
                                needsTransposition = true;
                            }
                        }
                        else if (DbReader.GetName(ri).Equals("value_id"))
                        {
                            val_id_str = orglabel_str;
                        }
                        else if (DbReader.GetName(ri).Equals("value_cn"))
                        {
                            value_cn_str = orglabel_str;
                        }
                        else if (DbReader.GetName(ri).Equals("value_text"))
                        {
                            val_text_str = orglabel_str;
                        }
                        else if (DbReader.GetName(ri).Equals("value_code"))
                        {
                            val_code_str = orglabel_str;
                        }
                        else if (DbReader.GetName(ri).Equals("value_iso"))
                        {
                            if (existsValue_code && orglabel_str.Length > 0)
                            {
                                val_iso_str = orglabel_str;
                            }
                        }
                    }
                }

                // determine the right column name, which comes from dimension_text or value_text
                if (dim_text_str.Length > 0)
                {
                    // When dimension_text is present, it names the column, and the cell is
                    // value_code if value_text repeats the dimension text, else value_text, or
                    // value_code if value_text is empty. Without a dimension_text, value_text
                    // names the column and value_code fills the cell. Example: dimension_text
                    // 'Region', value_text 'North', value_code 'N' give column 'Region' with cell
                    // 'North'.
                    dim_cn_str = dim_text_str;
                    if (dim_text_str.Equals(val_text_str))
                    {
                        val_cn_str = val_code_str;
                    }
                    else if (val_text_str.Length > 0)
                    {
                        val_cn_str = val_text_str;
                    }
                    else
                    {
                        val_cn_str = val_code_str;
                    }
                }
                else
                {
                    dim_cn_str = val_text_str;
                    val_cn_str = val_code_str;
                }

                // Both spellings of the Periodizität dimension are checked; the last matching
                // row's value_cn is returned as the third result.
                if (dim_cn_str == "Periodizität" || dim_cn_str == "periodizitaet")
                {
                    lastJahrStr = value_cn_str;
                }

                // A new column-1 value starts a new output row, and rows with the same value as
                // the previous one add dimension cells to it. Groups are formed only from
                // neighbouring rows, so a value that reappears later starts a second output row.
                if (!value_id_str.Equals(lastID))
                {
                    lastID = value_id_str;
                    // Without caller columns, the header starts with the five fixed names for
                    // year, quarter, month, day and value.
                    if (output_header_head.Count == 0)
                    {
                        output_header_head.Add("Jahr");
                        output_header_head.Add("Quartal");
                        output_header_head.Add("Monat");
                        output_header_head.Add("Tag");
                        output_header_head.Add("Wert");
                    }
                    // The finished previous row gets its label cell and is stored; the first time,
                    // the label column is also appended to the header.
                    if (data_record_row.Count != 0)
                    {
                        int labelIdx = output_header_head.IndexOf("macrobondtimeseries");
                        if (labelIdx == -1)
                        {
                            output_header_head.Add("macrobondtimeseries");
                            data_record_row.Add(lastLabelStr);
                        }
                        else
                        {
                            data_record_row[labelIdx] = lastLabelStr;
                        }
                        db_info_list.Add(data_record_row);
                    }
                    data_record_row = new List<string>();
                    // The value cell is kept only when this first row's dimension_code was
                    // 'value'; otherwise it starts empty.
                    if (!needsTransposition)
                    {
                        val_cn_str = "";
                    }
                    // The new row is padded to the header's current length. Columns added to the
                    // header later reach only the row being built and rows built after it, so
                    // earlier stored rows can be shorter than the header.
                    for (int pi = 0; pi < output_header_head.Count; pi++)
                    {
                        data_record_row.Add("");
                    }
                    data_record_row[0] = jahr_str;
                    data_record_row[1] = quartal_str;
                    data_record_row[2] = monat_str;
                    data_record_row[3] = tag_str;
                    data_record_row[4] = val_cn_str;
                    needsTransposition = false;
                }
                else
                {
                    // Follow-up rows of a group add a cell only when they carry a dimension or
                    // value id and resolve to a non-empty column name.
                    if (val_id_str.Length > 0 || dim_id_str.Length > 0)
                    {
                        if (dim_cn_str.Length > 0)
                        {
                            // A column name seen for the first time is appended to the header and
                            // to the current row. A known one overwrites its cell, so a later row
                            // for the same column within the group wins.
                            int cnIdx = output_header_head.IndexOf(dim_cn_str);
                            if (cnIdx == -1)
                            {
                                output_header_head.Add(dim_cn_str);
                                data_record_row.Add(val_cn_str);
                            }
                            else
                            {
                                data_record_row[cnIdx] = val_cn_str;
                            }
                            // An ISO code adds or fills a companion column named after the
                            // dimension with '_ISO' appended; an empty value_iso leaves that cell
                            // untouched.
                            if (existsValue_code && val_iso_str.Length > 0)
                            {
                                int codeIdx = output_header_head.IndexOf(dim_cn_str + "_ISO");
                                if (codeIdx == -1)
                                {
                                    output_header_head.Add(dim_cn_str + "_ISO");
                                    data_record_row.Add(val_iso_str);
                                }
                                else
                                {
                                    data_record_row[codeIdx] = val_iso_str;
                                }
                            }
                        }
                    }
                }
            }
            // The last group is still open after the loop and is flushed the same way.
            if (data_record_row.Count != 0)
            {
                int labelIdx = output_header_head.IndexOf("macrobondtimeseries");
                if (labelIdx == -1)
                {
                    output_header_head.Add("macrobondtimeseries");
                    data_record_row.Add(lastLabelStr);
                }
                else
                {
                    data_record_row[labelIdx] = lastLabelStr;
                }
                db_info_list.Add(data_record_row);
            }

            //Close database connections
            DbReader.Close();
            DbCommand.Dispose();
            DbConnection.Close();

            // Callers read the result by position: 0 header, 1 rows, 2 the Periodizität value.
            List<object> returnList = new List<object>();
            returnList.Add((object)output_header_head);
            returnList.Add((object)db_info_list);
            returnList.Add((object)lastJahrStr);

            return returnList;
        }
    }
}
