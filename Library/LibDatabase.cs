/*
 * Maps database rows onto in-memory records and their XML forms. Table keeps an ordered list of
 * Field objects plus an upper-cased name index, builds fields from schema markup, and moves field
 * values between those fields, DataTable rows, XML elements and hand-built markup text. It also
 * turns a record's values into a CRC32 checksum used for change detection. Crash carries the
 * table, key and two checksums of a record whose versions disagree, together with how that clash
 * is to be resolved. QueryItem, ListItem, CountItem and TableLimit describe selects, lists, counts
 * and row-count or checksum limits, and write themselves out as markup.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Xml;
using System.Text;
using System.Drawing;

using Library;

#region Namespace

namespace Library {
/* Helpful Databse Objects */

abstract public class Table {
    /// <summary>
    /// Table name, returned by MyName and used for the base Schema text and by QueryItem to build
    /// selects.
    /// </summary>
    protected internal string my_name = string.Empty;
    /// <summary>
    /// Fields in the order they were added; this order drives every loop below, including markup
    /// output and the CRC text.
    /// </summary>
    protected ArrayList field_array = new ArrayList();
    /// <summary>
    /// Maps each upper-cased field name to its position in field_array, so name lookups ignore
    /// case.
    /// </summary>
    protected Hashtable field_hash = new Hashtable();

    /// <summary>
    /// Free slot for callers; nothing in this class reads it.
    /// </summary>
    public object   Tag = null;

    // Markup

    static public string MarkupRoot { get { return("Table"); } }

    /// <summary>
    /// Each subclass supplies its own checksum, key and WHERE fragments, default values and markup.
    /// </summary>
    abstract public long   MyCRC      { get; }
    abstract public string PrimaryKey { get; }
    abstract public string WhereNew   { get; }
    abstract public string WhereThis  { get; }
    abstract public string WhereAll   { get; }
    abstract public string Defaults   { get; }

    abstract public string MarkupOut(TableModeMarkup m);
    abstract public void   MarkupIn(TableModeMarkup m, string t);

    // Constructors

    public Table() {
        // Leaves the table with no fields; subclasses fill it through FieldAdd.
        this.my_name = string.Empty;
        this.field_array = new ArrayList();
        this.field_hash = new Hashtable();
        this.Tag = null;        
    }

    public Table(string my_name) {
        this.my_name = my_name;
        this.field_array = new ArrayList();
        this.field_hash = new Hashtable();
        this.Tag = null;
    }

    /// <summary>
    /// Subclasses can build the copy with DataClone, which copies every field with or without its
    /// data.
    /// </summary>
    abstract public Table Clone(bool has_data);

    // Name

    public string MyName { get { return(my_name); } }

    // Schema

    public virtual string Schema { get { return("CREATE TABLE " + my_name); } }

    // Internal

    public virtual string[] Internal { get { return( new string[0] ); } }

    // Field

    public int FieldCount { get { return(field_array.Count); } }

    /// <summary>
    /// Both collections are cleared together so the name index never points at positions that no
    /// longer exist.
    /// </summary>
    public void FieldClear() {
        field_array.Clear();
        field_hash.Clear();
    }

    /// <summary>
    /// The index is stored as the current count before the Add, which equals the position
    /// ArrayList.Add returns. Hashtable.Add throws on a key already present, so adding "Name" after
    /// "NAME" fails before anything reaches field_array.
    /// </summary>
    public int FieldAdd(Field f) {
        field_hash.Add(f.MyName.ToUpper(), field_array.Count);
        return( field_array.Add(f) );
    }

    // Special

    protected int FieldAdd(MyXMLTagEmpty tag) {

        // Builds one field from a schema tag: the tag's name is the field name and its attributes
        // give type, length, range and default.
        Field field = null;
        MyXMLAtt a;

        object a_default = null;
        a = tag.list.Find("Default");
        if (a != null) { a_default = a.data; }

        // The type text is trimmed and upper-cased before matching, so " integer " selects the
        // INTEGER case.
        string a_type = tag.list.Get("Type", string.Empty, "String").GetString();

        switch (a_type.Trim().ToUpper()) {
        case "TEXT":
            field = new FieldText(tag.name, a_default);
            break;
        case "STRING":
            // FieldAdd is given MaxLength from this attribute, and BaseMarkup writes that value
            // back as Length.
            int    a_length = tag.list.Get("Length", "0", "Integer").GetInt32();
            field = new FieldString(tag.name, a_length, a_default);
            break;
        case "INTEGER":
            // Without Min or Max the range is the full long range; BaseMarkup writes Min or Max
            // only when they differ from these limits, so a field read with Min="0" alone is
            // written back as Min="0" alone.
            long a_min = long.MinValue;
            long a_max = long.MaxValue;
            a = tag.list.Find("Min");
            if (a != null) { a_min = a.GetInt64(); }
            a = tag.list.Find("Max");
            if (a != null) { a_max = a.GetInt64(); }
            field = new FieldInteger(tag.name, a_min, a_max, a_default);
            break;
        case "DECIMAL":
            // Precision and Scale are always written back by BaseMarkup, whereas Min and Max are
            // written only when they differ from the full decimal range used here.
            int    a_precision = tag.list.Get("Precision", "0", "Integer").GetInt32();
            int    a_scale     = tag.list.Get("Scale",     "0", "Integer").GetInt32();
            decimal a_min_decimal = decimal.MinValue;
            decimal a_max_decimal = decimal.MaxValue;
            a = tag.list.Find("Min");
            if (a != null) { a_min_decimal = a.GetDecimal(); }
            a = tag.list.Find("Max");
            if (a != null) { a_max_decimal = a.GetDecimal(); }
            field = new FieldDecimal(tag.name, a_precision, a_scale, a_min_decimal, a_max_decimal, a_default);
            break;
        case "DATETIME":
            field = new FieldDateTime(tag.name, a_default);
            break;
        case "BOOLEAN":
            field = new FieldBoolean(tag.name, a_default);
            break;
        case "IDENTITY":
            // An Identity tag with a Default attribute is rejected rather than silently ignored.
            if (a_default != null) { throw new Exception("Library.Table - Cannot set default for read-only field \"" + tag.name + "\""); }
            field = new FieldIdentity(tag.name);
            break;
        default:
            // Any other type text, including one that is empty after trimming, stops the build
            // with an exception.
            throw new Exception("Library.Table - Markup error {Unknown field type \"" + a_type + "\"}");
        }
        return(FieldAdd(field));
    }

    /// <summary>
    /// Hashtable returns null for a missing key, so this tests presence without the exception
    /// FieldGet would throw.
    /// </summary>
    public bool FieldTest(string n) {
        bool ret;
        if (field_hash[n.ToUpper()] == null) {
            ret = false;
        } else {
            ret = true;
        }
        return(ret); 
    }

    /// <summary>
    /// Case-insensitive lookup: "name", "Name" and "NAME" all reach the same field. An unknown name
    /// throws instead of returning null.
    /// </summary>
    public Field FieldGet(string n) {
        object id = field_hash[n.ToUpper()];
        if (id == null) {
            throw new Exception("Library.Table - Field name \"" + n + "\" not found");
        }
        return( (Field) field_array[(int) id] );
    }

    public Field this[string n] { get { return( FieldGet(n) ); } }

    /// <summary>
    /// Valid indexes run from 0 to FieldCount - 1; on a table with no fields the upper bound is -1,
    /// so every index throws.
    /// </summary>
    public Field FieldGet(int i) {
        int lower_index = 0;
        int upper_index = field_array.Count  - 1;

        if (i < lower_index || i > upper_index) {
            throw new Exception("Library.Table - Invalid field index");
        }

        Field ret = (Field) field_array[i];
        return(ret);
    }

    /// <summary>
    /// Only the list slot is replaced; field_hash still maps each name to this index, so a name
    /// lookup returns whatever field now sits here.
    /// </summary>
    public void FieldSet(int i, Field f) {
        int lower_index = 0;
        int upper_index = field_array.Count  - 1;

        if (i < lower_index || i > upper_index) {
            throw new Exception("Library.Table - Invalid field index");
        }

        field_array[i] = f;
    }

    public Field this[int i] {
        get { return( FieldGet(i) ); }
        set { FieldSet(i, value); }
    }

    /// <summary>
    /// Appends to the caller's list without clearing it, so several tables can be gathered into one
    /// list.
    /// </summary>
    public virtual void AllFields(ArrayList a) {
        foreach (Field f in field_array) {
            a.Add(f);
        }
    }

    // Convert

    public void XmlPull(XmlElement e_table) {

        // Fields whose element is missing from e_table keep their current data; only fields with a
        // matching child element are changed.
        foreach (Field f in field_array) {
            XmlElement e_field = e_table[f.MyName];
            if (e_field != null) {

                // Text fields carry their value as base64 UTF-8 in the element's first text node,
                // matching what XmlPush and BaseMarkup write.
                if (f is FieldText) {

                    string data = null;
                    foreach (XmlNode n in e_field.ChildNodes) {
                        if (n.NodeType == XmlNodeType.Text) {
                            data = n.Value;
                            break;
                        }
                    }

                    if (data != null) {
                        f.MyData = (new UTF8Encoding()).GetString( Convert.FromBase64String(data) );
                    } else {
                        f.MyData = null;
                    }

                } else {

                    // Other fields carry their value in the Data attribute; an element without
                    // that attribute sets the field to null.
                    if (e_field.HasAttribute("Data") == true) {
                        f.MyData = e_field.GetAttribute("Data");
                    } else {
                        f.MyData = null;
                    }

                }

            }
        }          
    }

    public void XmlPush(XmlElement e_table) {
        // RemoveAll drops all of e_table's children and attributes, so the element ends up holding
        // exactly one child per field.
        e_table.RemoveAll();
        foreach (Field f in field_array) {
            XmlElement e_field = e_table.OwnerDocument.CreateElement(f.MyName);
            // A null field becomes an empty element with no Data attribute, which XmlPull reads
            // back as null.
            if (f.IsNull == false) {

                if (f is FieldText) {
                    // Base64 keeps line breaks, markup characters and any other text in the value
                    // intact inside the XML.
                    string data = Convert.ToBase64String((new UTF8Encoding()).GetBytes(MyConvert.ToString(f.MyData)));
                    XmlText t = e_table.OwnerDocument.CreateTextNode(data);
                    e_field.AppendChild(t);
                } else {
                    e_field.SetAttribute("Data", MyConvert.ToString(f.MyData));
                }

            }
            e_table.AppendChild(e_field);
        }
    }

    // CRC

    static public long GetCRC32(string t) {
        // The string is turned into UTF-8 bytes and run through the CRC32 helper's Start, DoData
        // and Stop sequence. TableLimit.TestCRC and DataCRC both hash through this method, so
        // equal text always yields equal checksums.
        CRC32 crc = new CRC32();
        crc.Start();
        crc.DoData( ((new UTF8Encoding()).GetBytes(t)) );
        crc.Stop();
        return( crc.CRC );
    }

    // Helper: Markup

    protected string BaseMarkup(TableModeMarkup m) {
        // Builds one tab-indented line per field, or several lines for a text field with data; a
        // mode other than Data or Schema adds nothing.
        string field_markup = string.Empty;

        int nf = field_array.Count;
        for (int nf_index = 0; nf_index < nf; nf_index++) {
            Field f = (Field) field_array[nf_index];

            switch (m) {
            case TableModeMarkup.Data:
                // A null value is written as an empty element, so it stays distinct from an empty
                // string, which gets a Data attribute.
                if (f.MyData == null) {
                    field_markup += "\t<" + f.MyName + "/>\r\n";
                    continue;
                }

                if (f is FieldText) {

                    // Text values go into the element body as base64 with an empty Data attribute
                    // on the opening tag.
                    field_markup += "\t<" + f.MyName + " Data=\"\" >\r\n";
                    field_markup +=  Convert.ToBase64String((new UTF8Encoding()).GetBytes(MyConvert.ToString(f.MyData)));
                    field_markup += "\r\n";
                    field_markup += "\t</" + f.MyName + ">\r\n";

                } else {

                    // Values other than text are escaped before going into the attribute, so
                    // quotes and angle brackets do not break the markup.
                    field_markup += "\t<" + f.MyName + " Data=\"" + MyXMLEscape.Out(MyConvert.ToString(f.MyData)) + "\"/>\r\n";

                }
                break;

            case TableModeMarkup.Schema:

                string default_text = string.Empty;
                // Read-only fields never get a Default attribute, which keeps this output in line
                // with FieldAdd refusing a default for Identity.
                if (f.ReadOnly == false && f.MyDefault != null) {
                    default_text += " Default=\"" + MyXMLEscape.Out(MyConvert.ToString(f.MyDefault)) + "\"";
                }
                
                // The Type names written here are the ones FieldAdd(MyXMLTagEmpty) accepts, so
                // schema markup can be read back into the same fields.
                if (f is FieldText) {
                    FieldText f_text = (FieldText) f;

                    field_markup += "\t<" + f_text.MyName + " Type=\"Text\"";
                    field_markup += default_text;
                    field_markup += "/>\r\n";
                }

                if (f is FieldString) {
                    FieldString f_string = (FieldString) f;

                    field_markup += "\t<" + f_string.MyName + " Type=\"String\" Length=\"" + MyConvert.ToString(f_string.MaxLength) + "\"";
                    field_markup += default_text;
                    field_markup += "/>\r\n";
                }

                if (f is FieldInteger) {
                    FieldInteger f_integer = (FieldInteger) f;

                    string min_max_integer = string.Empty;
                    if (f_integer.MinValue != long.MinValue) {
                        min_max_integer += " Min=\"" + MyConvert.ToString(f_integer.MinValue) + "\"";
                    }
                    if (f_integer.MaxValue != long.MaxValue) {
                        min_max_integer += " Max=\"" + MyConvert.ToString(f_integer.MaxValue) + "\"";
                    }

                    field_markup += "\t<" + f_integer.MyName + " Type=\"Integer\"";
                    field_markup += min_max_integer;
                    field_markup += default_text;
                    field_markup += "/>\r\n";
                }

                if (f is FieldDecimal) {
                    FieldDecimal f_decimal = (FieldDecimal) f;

                    string min_max_decimal = string.Empty;
                    if (f_decimal.MinValue != decimal.MinValue) {
                        min_max_decimal += " Min=\"" + MyConvert.ToString(f_decimal.MinValue) + "\"";
                    }
                    if (f_decimal.MaxValue != decimal.MaxValue) {
                        min_max_decimal += " Max=\"" + MyConvert.ToString(f_decimal.MaxValue) + "\"";
                    }

                    field_markup += "\t<" + f_decimal.MyName + " Type=\"Decimal\" Precision=\""  + MyConvert.ToString(f_decimal.ThePrecision) + "\" Scale=\"" + MyConvert.ToString(f_decimal.TheScale) + "\"";
                    field_markup += min_max_decimal;
                    field_markup += default_text;
                    field_markup += "/>\r\n";
                }

                if (f is FieldDateTime) {
                    FieldDateTime f_datetime = (FieldDateTime) f;

                    field_markup += "\t<" + f_datetime.MyName + " Type=\"DateTime\"";
                    field_markup += default_text;
                    field_markup += "/>\r\n";
                }

                if (f is FieldBoolean) {
                    FieldBoolean f_boolean = (FieldBoolean) f;

                    field_markup += "\t<" + f_boolean.MyName + " Type=\"Boolean\"";
                    field_markup += default_text;
                    field_markup += "/>\r\n";
                }

                if (f is FieldIdentity) {
                    FieldIdentity f_identity = (FieldIdentity) f;

                    field_markup += "\t<" + f_identity.MyName + " Type=\"Identity\"";
                    field_markup += default_text;
                    field_markup += "/>\r\n";
                }

                break;
            }
        }

        return(field_markup);
    }

    /// <summary>
    /// Appends a clone of each field to t in this table's order; t must not already hold fields
    /// with these names, since FieldAdd throws on duplicates.
    /// </summary>
    protected void DataClone(Table t, bool has_data) {
        int nf = field_array.Count;
        for (int nf_index = 0; nf_index < nf; nf_index++) {
            t.FieldAdd( ((Field) field_array[nf_index]).Clone( has_data ) );
        }
    }

    // Helper: Sql

    protected void DataIn(DataTable table, int r) {
        // Loads every field from row r, matching columns by field name; DataRow throws if a column
        // with that name is missing.
        int nf = field_array.Count;
        for (int nf_index = 0; nf_index < nf; nf_index++) {
            Field f = (Field) field_array[nf_index];
            f.MyStore = Field.ObjectIn(table.Rows[r][f.MyName]);
        }
    }

    /// <summary>
    /// Refreshes only the read-only fields, leaving values the caller has set on writable fields
    /// untouched.
    /// </summary>
    protected void DataInAuto(DataTable table, int r) {
        int nf = field_array.Count;
        for (int nf_index = 0; nf_index < nf; nf_index++) {
            Field f = (Field) field_array[nf_index];
            if (f.ReadOnly == true) {
                f.MyStore = Field.ObjectIn(table.Rows[r][f.MyName]);
            }
        }
    }

    /// <summary>
    /// In one pass, writable fields are copied into the row and read-only fields are pulled back
    /// from it, so the row never receives values for columns this object treats as read-only.
    /// </summary>
    protected void DataOut(DataTable table, int r) {
        int nf = field_array.Count;
        for (int nf_index = 0; nf_index < nf; nf_index++) {
            Field f = (Field) field_array[nf_index];
            if (f.ReadOnly == true) {
                f.MyStore = Field.ObjectIn(table.Rows[r][f.MyName]);
            } else {
                table.Rows[r][f.MyName] = Field.ObjectOut(f.MyStore);
            }
        }
    }

    // Helper: Cache

    protected bool DataCache(DataTable table, int r) {
        // Every field's Cache is called even after a change is found, so all fields are updated
        // and the result is true if any reported a change.
        bool changed = false;
        int nf = field_array.Count;
        for (int nf_index = 0; nf_index < nf; nf_index++) {
            Field f = (Field) field_array[nf_index];
            if (f.Cache(table.Rows[r]) == true) {
                changed = true;
            }
        }
        return(changed);
    }

    // Helper: Sync

    protected long DataCRC() {
        // Joins the text of each stored value in field order with no separator, so values "ab","c"
        // and "a","bc" give the same text and checksum.
        string data_text = string.Empty;
        int nf = field_array.Count;
        for (int nf_index = 0; nf_index < nf; nf_index++) {
            Field f = (Field) field_array[nf_index];
            data_text += Field.ObjectText(f.MyStore);
        }
        return( GetCRC32(data_text) );
    }

    // Abstract operations

    abstract public void   New();

    /// <summary>
    /// Operations that can meet a conflicting record return a Crash; crc_replace is passed along to
    /// the subclass.
    /// </summary>
    abstract public void   Insert(DataTable table, int r, object context);
    abstract public Crash  Delete(DataTable table, int r, object context, long crc_replace);
    abstract public Crash  Undelete(DataTable table, int r, object context, long crc_replace);
    abstract public void   Read(DataTable table, int r);
    abstract public Crash  Write(DataTable table, int r, object context, long crc_replace);
    abstract public Crash  Update(DataTable table, int r, object context, long crc_replace);
    abstract public void   Log(DataTable table, int r, object context);
    abstract public bool   CacheIn(DataTable table, int r);
    abstract public bool   CacheOut(DataTable table, int r);
    abstract public Crash  Sync(DataTable table, int r);
    abstract public Crash  Copy(DataTable table, int r, long crc_replace);
}

/// <summary>
/// Describes one record whose local and remote versions disagree, identified by table name and key,
/// with the checksum of each version.
/// </summary>
abstract public class Crash {
    // Data

    public string   table_name = string.Empty;
    /// <summary>
    /// Key value of the record; null is written as an empty Key element by BaseMarkup.
    /// </summary>
    public object   key_data   = null;
    /// <summary>
    /// The two checksums, one for each version; which side "this" and "that" refer to is set by
    /// whoever builds the Crash.
    /// </summary>
    public long     this_crc   = 0;
    public long     that_crc   = 0;

    /// <summary>
    /// Resolution starts as KeepMy until it is changed.
    /// </summary>
    public CrashModeResolve mode_resolve = CrashModeResolve.KeepMy;

    // Dlg colors

    static public Color ColorThis = Color.FromArgb(32, 128, 32);
    /// <summary>
    /// Dialog colors: ColorThis is green and ColorThat is red.
    /// </summary>
    static public Color ColorThat = Color.FromArgb(128, 32, 32);

    // Constructors

    public Crash() {
        this.table_name   = string.Empty;
        this.key_data     = null;
        this.this_crc     = 0;
        this.that_crc     = 0;
        this.mode_resolve = CrashModeResolve.KeepMy;
    }

    /// <summary>
    /// A newly built crash always starts with KeepMy, whatever the caller passes.
    /// </summary>
    public Crash(string table_name, object key_data, long this_crc, long that_crc) {
        this.table_name   = table_name;
        this.key_data     = key_data;
        this.this_crc     = this_crc;
        this.that_crc     = that_crc;
        this.mode_resolve = CrashModeResolve.KeepMy;
    }

    static public string MarkupRoot { get { return("Crash"); } }

    // Markup

    abstract public string MarkupOut();
    /// <summary>
    /// Subclasses write and read their own markup; BaseMarkup supplies the common part.
    /// </summary>
    abstract public void   MarkupIn(string t);

    /// <summary>
    /// Writes five child lines: table, key, both checksums and the resolution mode as its integer
    /// value. The table name is written without escaping, while the key goes through MyXMLEscape.
    /// </summary>
    protected string BaseMarkup() {
        string crash_markup = string.Empty;

        crash_markup += "\t<Table Name=\"" + table_name + "\"/>\r\n";
        if (key_data == null) {
            crash_markup += "\t<Key/>\r\n";
        } else {
            crash_markup += "\t<Key Data=\"" + MyXMLEscape.Out(MyConvert.ToString(key_data)) + "\"/>\r\n";
        }
        crash_markup += "\t<ThisCRC Data=\"" + MyConvert.ToString(this_crc) + "\"/>\r\n";
        crash_markup += "\t<ThatCRC Data=\"" + MyConvert.ToString(that_crc) + "\"/>\r\n";
        crash_markup += "\t<Resolve Data=\"" + MyConvert.ToString((int) mode_resolve) + "\"/>\r\n";

        return(crash_markup);
    }

}

// Support

public class QueryItem {
    // Data

    public Table    t;
    /// <summary>
    /// WHERE and ORDER text passed straight to SQLSelect; empty strings mean no clause text is
    /// given.
    /// </summary>
    public string   where;
    public string   order;
    /// <summary>
    /// Field names to blank out in Trim; a trailing "!" marks a field to re-cook instead of blank.
    /// </summary>
    public string[] exclude;

    /// <summary>
    /// Constructors leave unset parts as empty strings or an empty array, never null, so MarkupOut
    /// can read their Length directly.
    /// </summary>
    public QueryItem(Table t) {
        this.t       = t;
        this.where   = string.Empty;
        this.order   = string.Empty;
        this.exclude = new string[0];
    }

    public QueryItem(Table t, string where) {
        this.t       = t;
        this.where   = where;
        this.order   = string.Empty;
        this.exclude = new string[0];
    }

    public QueryItem(Table t, string where, string order) {
        this.t       = t;
        this.where   = where;
        this.order   = order;
        this.exclude = new string[0];
    }

    public QueryItem(Table t, string where, string[] exclude) {
        this.t       = t;
        this.where   = where;
        this.order   = string.Empty;
        this.exclude = exclude;
    }

    public QueryItem(Table t, string where, string order, string[] exclude) {
        this.t       = t;
        this.where   = where;
        this.order   = order;
        this.exclude = exclude;
    }

    /// <summary>
    /// Both selects ask for every column ("*") of the table, with this item's where and order.
    /// </summary>
    public string local {
        get { return(SQLSelect.Local(t.MyName,  "*", where, order)); }
    }

    public string server { 
        get { return(SQLSelect.Server(t.MyName, "*", where, order)); }
    }

    /// <summary>
    /// Where and Order are escaped but the table name is not; each optional attribute is written
    /// only when it is non-empty, and exclusions are joined with "|".
    /// </summary>
    public string MarkupOut() {
        string q = string.Empty;

        q += "<QueryItem";

        q += " Table=\"" + t.MyName + "\"";
            
        if (where.Length > 0) {
            q += " Where=\"" + MyXMLEscape.Out(where) + "\"";
        }
        if (order.Length > 0) {
            q += " Order=\"" + MyXMLEscape.Out(order) + "\"";
        }
        if (exclude.Length > 0) {
            q += " Exclude=\"" + string.Join("|", exclude) + "\"";
        }

        q += " />";

        return(q);
    }

    /// <summary>
    /// The parameter t hides the field of the same name, so the exclusions apply to the table
    /// passed in. For exclude {"Notes", "Form!"}, Notes is set to null and Form is parsed and
    /// re-written. An excluded name not in t makes the indexer throw.
    /// </summary>
    public void Trim(Table t) {
        string suffix = "!";

        int ne = exclude.Length;
        for (int i = 0; i < ne; i++) {
            string field_name = exclude[i];

            bool recookWhenInDB = false;
            if (field_name.EndsWith(suffix) == true) {
                field_name = field_name.Substring(0, field_name.Length - suffix.Length);
                recookWhenInDB = true;
            }

            Field f = t[field_name];
            if (recookWhenInDB == true) {
                // NOTE: Re-cook fields that have been loaded from forms in the DB
                string data = f.GetString();
                // Empty values are left as they are; otherwise the XML is parsed with no resolver
                // so no outside documents are fetched.
                if (data.Length > 0) {
                    try {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(data);
                        XmlElement r = doc.DocumentElement;
                        // The root element is passed to IFormsDoc.DumpContent and the whole
                        // document is written back into the field.
                        if (r != null) {
                            IFormsDoc.DumpContent(r);
                            data = doc.OuterXml;
                            f.MyData = data;
                        }
                    } catch {
                        // NOTE: Out of luck
                    }
                }
            } else {
                // NOTE: Anything else is banished
                f.MyData = null;
            }
        }
    }

}

/// <summary>
/// Describes a list to show: the table, its key column, the shown columns, and optional where and
/// order text.
/// </summary>
public class ListItem {
    // Data

    public string   table_name;
    public string   key_field;
    public string[] field_name;
    public string   where;
    public string   order;

    public ListItem() {
        this.table_name = string.Empty;
        this.key_field  = string.Empty;
        this.field_name = new string[0];
        this.where      = string.Empty;
        this.order      = string.Empty;
    }

    public ListItem(string table_name, string key_field, string[] field_name, string where, string order) {
        this.table_name = table_name;
        this.key_field  = key_field;
        this.field_name = field_name;
        this.where      = where;
        this.order      = order;
    }

    /// <summary>
    /// Table and Key are written without escaping, fields are joined with "|", and Where and Order
    /// are escaped and written only when they are non-empty.
    /// </summary>
    public string MarkupOut() {
        string l = string.Empty;

        l += "<ListItem";

        l += " Table=\"" + table_name + "\"";
        l += " Key=\"" + key_field + "\"";
            
        if (field_name.Length > 0) {
            l += " Field=\"" + string.Join("|", field_name) + "\"";
        }
        if (where.Length > 0) {
            l += " Where=\"" + MyXMLEscape.Out(where) + "\"";
        }
        if (order.Length > 0) {
            l += " Order=\"" + MyXMLEscape.Out(order) + "\"";
        }

        l += " />";

        return(l);
    }
}

/// <summary>
/// Describes a count of key_field values in a table, optionally filtered by where.
/// </summary>
public class CountItem {
    // Data

    public string   table_name;
    public string   key_field;
    public string   where;

    /// <summary>
    /// Starts at -1, which marks a count that has not been filled in yet.
    /// </summary>
    public int      count;

    public CountItem(string table_name, string key_field) {
        this.table_name = table_name;
        this.key_field  = key_field;
        this.where      = string.Empty;
        this.count      = -1;
    }

    public CountItem(string table_name, string key_field, string where) {
        this.table_name = table_name;
        this.key_field  = key_field;
        this.where      = where;
        this.count      = -1;
    }

    /// <summary>
    /// Selects only the key column rather than every column.
    /// </summary>
    public string local {
        get { return(SQLSelect.Local(table_name,  key_field, where)); }
    }

    public string server { 
        get { return(SQLSelect.Server(table_name, key_field, where)); }
    }

}

/// <summary>
/// A limit on a query's rows: minimum and maximum counts plus an optional column whose value in
/// every row must hash to crc_value.
/// </summary>
public class TableLimit {
    static public string MarkupRoot { get { return("LimitItem"); } }

    /// <summary>
    /// Both counts default to 0; this class does not check them against any rows.
    /// </summary>
    public int    min_count = 0;
    public int    max_count = 0;
    public string the_query = string.Empty;
    /// <summary>
    /// Empty crc_field turns the checksum test off.
    /// </summary>
    public string crc_field = string.Empty;
    public long   crc_value = 0;

    public TableLimit() {
        this.min_count = 0;
        this.max_count = 0;
        this.the_query = string.Empty;
        this.crc_field = string.Empty;
        this.crc_value = 0;
    }

    public TableLimit(int min_count, int max_count, string the_query) {
        this.min_count = min_count;
        this.max_count = max_count;
        this.the_query = the_query;
        this.crc_field = string.Empty;
        this.crc_value = 0;
    }

    public TableLimit(int min_count, int max_count, string the_query, string crc_field, long crc_value) {
        this.min_count = min_count;
        this.max_count = max_count;
        this.the_query = the_query;
        this.crc_field = crc_field;
        this.crc_value = crc_value;
    }

    public TableLimit Clone() {
        // string.Copy gives the clone its own string instances.
        return( new TableLimit(this.min_count, this.max_count, string.Copy(this.the_query), string.Copy(this.crc_field), this.crc_value) );
    }

    // Markup

    public string MarkupOut() {
        // Writes the five values as Data attributes on child elements, in the form MarkupItem
        // reads back; the query and field name are escaped.
        string l = string.Empty;

        l += "<" + TableLimit.MarkupRoot + ">\r\n";
        l += "\t<MinCount Data=\"" + MyConvert.ToString(min_count) + "\"/>\r\n";
        l += "\t<MaxCount Data=\"" + MyConvert.ToString(max_count) + "\"/>\r\n";
        l += "\t<TheQuery Data=\"" + MyXMLEscape.Out(the_query) + "\"/>\r\n";
        l += "\t<CRCField Data=\"" + MyXMLEscape.Out(crc_field) + "\"/>\r\n";
        l += "\t<CRCValue Data=\"" + MyConvert.ToString(crc_value) + "\"/>\r\n";
        l += "</" + TableLimit.MarkupRoot + ">\r\n";

        return(l);
    }

    /// <summary>
    /// Parses the text with MyXML, feeding each item to MarkupItem with fresh state, so the root
    /// must be LimitItem.
    /// </summary>
    public void MarkupIn(string t) {
        MyXML xml = new MyXML();
        xml.FileText(t);
        xml.Parse( new EventMyXMLItem(MarkupItem), new MarkupState(TableLimit.MarkupRoot) );
    }

    /// <summary>
    /// Returns true when the limit is broken: the first row whose crc_field value, turned to text
    /// and hashed like DataCRC does, differs from crc_value stops the loop. With no crc_field or no
    /// rows the result is false.
    /// </summary>
    public bool TestCRC(DataTable table) {
        bool invalid = false;

        if (crc_field.Length > 0) {
            int n_rows = table.Rows.Count;
            if (n_rows > 0) {
                for (int r = 0; r < n_rows; r++) {
                    if (crc_value != Table.GetCRC32(Field.ObjectText(Field.ObjectIn(table.Rows[r][crc_field])))) {
                        invalid = true;
                        break;
                    }
                }
            }
        }

        return(invalid);
    }

    /// <summary>
    /// An empty list is written as a self-closing LimitList, which ListIn reads back as an empty
    /// list.
    /// </summary>
    static public string ListOut(ArrayList limit_list) {
        string markup = string.Empty;

        int nk = limit_list.Count;
        if (nk > 0) {
            markup += "<LimitList>\r\n";
            for (int k = 0; k < nk; k++) {
                TableLimit limit = (TableLimit) limit_list[k];
                markup += limit.MarkupOut();
            }
            markup += "</LimitList>\r\n";
        } else {
            markup += "<LimitList/>\r\n";
        }

        return(markup);
    }

    /// <summary>
    /// An empty string gives an empty list; otherwise the text must be well-formed XML or LoadXml
    /// throws. The root must be named exactly LimitList, but child names are matched against
    /// LimitItem ignoring case.
    /// </summary>
    static public ArrayList ListIn(string t) {
        ArrayList limit_list = new ArrayList();

        if (t.Length > 0) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(t);
            XmlElement list_element = doc["LimitList"];

            if (list_element != null) {
                foreach (XmlNode n in list_element.ChildNodes) {
                    if (n.NodeType == XmlNodeType.Element && string.Compare(n.Name, TableLimit.MarkupRoot, true) == 0) {
                        XmlElement element = (XmlElement) n;
                        TableLimit limit = new TableLimit();
                        // Each child element is turned back into text and parsed on its own by
                        // MarkupIn.
                        limit.MarkupIn( element.OuterXml );
                        limit_list.Add( limit );
                    }
                }
            }
        }

        return(limit_list);
    }

    /// <summary>
    /// Called by MyXML for each parsed item, with state tracking whether the root has been entered.
    /// </summary>
    private void MarkupItem(object user, object item) {
        MarkupState state = (MarkupState) user;

        if (state.open == true) {
            // In the element

            if (item is MyXMLTagStart) {
                // Limit markup is flat, so any nested start tag inside the root is an error.
                MyXMLTagStart seg = (MyXMLTagStart) item;

                string tag = seg.name;
                throw new Exception("Library.TableLimit - Markup error {Unexpected element \"" + tag + "\"}");
            }

            if (item is MyXMLTagEmpty) {
                MyXMLTagEmpty seg = (MyXMLTagEmpty) item;

                string tag = seg.name;
                // Child names must match exactly; unknown empty elements are ignored, and missing
                // ones keep their current values.
                switch (tag) {
                case "MinCount":
                    min_count = seg.list.Get("Data", "0",  "Int32").GetInt32();
                    break;
                case "MaxCount":
                    max_count = seg.list.Get("Data", "0",  "Int32").GetInt32();
                    break;
                case "TheQuery":
                    the_query = seg.list.Get("Data", "", "String").GetString();
                    break;
                case "CRCField":
                    crc_field = seg.list.Get("Data", "", "String").GetString();
                    break;
                case "CRCValue":
                    crc_value = seg.list.Get("Data", "0",  "Int64").GetInt64();
                    break;
                }
            }

            // Text between tags is rejected.
            if (item is MyXMLContent) {
                MyXMLContent seg = (MyXMLContent) item;

                throw new Exception("Library.TableLimit - Markup error {Unexpected content}");
            }

            if (item is MyXMLTagStop) {
                MyXMLTagStop seg = (MyXMLTagStop) item;

                // Closing the element puts the state back, so any later item is treated as outside
                // the root.
                state.open = false;
            }

        }
        else {
            // Not in element yet

            if (item is MyXMLTagStart) {
                MyXMLTagStart seg = (MyXMLTagStart) item;

                string tag = seg.name;
                // Before the root is entered, items other than start tags are ignored, and the
                // first start tag must be the root, compared ignoring case.
                if (string.Compare(tag, state.root, true) == 0) {
                    state.open = true;
                } else {
                    throw new Exception("Library.TableLimit - Markup error {Invalid root \"" + tag + "\" (expected \"" + state.root + "\")}");
                }
            }
        }

    }

    /// <summary>
    /// The local form returns the stored query unchanged; the server form passes it through
    /// SQLSelect.Convert.
    /// </summary>
    public string local {
        get { return(the_query); }
    }

    public string server { 
        get { return(SQLSelect.Convert(the_query)); }
    }

    /// <summary>
    /// Parse state for one MarkupIn call: the expected root name and whether parsing is inside it.
    /// </summary>
    protected class MarkupState {
        public string root = string.Empty;

        public bool open = false;

        public MarkupState(string r) {
            this.root = r;
            this.open = false;
        }
    }

}

#endregion

} // Library
