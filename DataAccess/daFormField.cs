/*
 * Reads and writes the FormFilesDetail rows that hold the layout of each field on a form, keyed by
 * form ID plus field name. An instance acts as one record: GetFormFieldInfo loads a row into its
 * fields, the accessors expose them, and Save writes them back as an UPDATE or an INSERT depending
 * on whether the key already exists. GetFieldArray builds one new instance per row of a form.
 * DeleteUnusedFieldList removes the rows named in a comma-separated list, which SplitFieldNameList
 * parses first. Connections come from the base class's GetConnection and are released with
 * CloseConnection.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using Pelbeza;

namespace DataAccess
{
    public class daFormField : DataAccess.daBase
    {
        #region Declarations
        /// <summary>
        /// Each field mirrors one FormFilesDetail column; the font fields map to the FieldFontName,
        /// FieldFontSize and FieldFontBold columns, whose names differ from the field names.
        /// </summary>
        private Int32 _formID;
        private string _fieldNameOf;
        private Int32 _fieldID;
        private Int32 _fieldTop;
        private Int32 _fieldLeft;
        private Int32 _fieldWidth;
        private Int32 _fieldHeight;
        private string _fieldFormula;
        private string _fontName;
        private Int32 _fontSize;
        private bool _fontBold;
        private string _fieldTextAlign;
        private string _fieldFormat;
        #endregion

        #region Accessors
        /// <summary>
        /// The accessors are plain pass-throughs with no validation, so callers can set any value
        /// before calling Save.
        /// </summary>
        public Int32 FormID
        {
          get
          {
            return _formID;
          }
          set
          {
            _formID = value;
          }
        }
        public string FieldNameOf
        {
          get
          {
            return _fieldNameOf;
          }
          set
          {
            _fieldNameOf = value;
          }
        }
        public Int32 FieldID
        {
          get
          {
            return _fieldID;
          }
          set
          {
            _fieldID = value;
          }
        }
        public Int32 FieldTop
        {
          get
          {
            return _fieldTop;
          }
          set
          {
            _fieldTop = value;
          }
        }
        public Int32 FieldLeft
        {
          get
          {
            return _fieldLeft;
          }
          set
          {
            _fieldLeft = value;
          }
        }
        public Int32 FieldWidth
        {
          get
          {
            return _fieldWidth;
          }
          set
          {
            _fieldWidth = value;
          }
        }
        public Int32 FieldHeight
        {
          get
          {
            return _fieldHeight;
          }
          set
          {
            _fieldHeight = value;
          }
        }
        public string FieldFormula
        {
          get
          {
            return _fieldFormula;
          }
          set
          {
            _fieldFormula = value;
          }
        }
        public string FontName
        {
          get
          {
            return _fontName;
          }
          set
          {
            _fontName = value;
          }
        }
        public Int32 FontSize
        {
          get
          {
            return _fontSize;
          }
          set
          {
            _fontSize = value;
          }
        }
        public bool FontBold
        {
          get
          {
            return _fontBold;
          }
          set
          {
            _fontBold = value;
          }
        }
        public string FieldTextAlign
        {
          get
          {
            return _fieldTextAlign;
          }
          set
          {
            _fieldTextAlign = value;
          }
        }
        public string FieldFormat
        {
          get
          {
            return _fieldFormat;
          }
          set
          {
            _fieldFormat = value;
          }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Every field starts at its language default (0, null or false) until GetFormFieldInfo or
        /// the setters fill it.
        /// </summary>
        public daFormField(){}

        #endregion

        #region Functions

        /// <summary>
        /// Loads the matching row into this instance's own fields instead of returning a new
        /// object; callers read the result through the accessors afterwards.
        /// </summary>
        public void GetFormFieldInfo(Int32 thisFormID, string thisFieldNameOf)
        {
          string strSQL = "SELECT * FROM FormFilesDetail WHERE FormID = @thisFormID AND FieldNameOf = @thisFieldNameOf";
          SqlConnection conn = GetConnection();
          SqlCommand cmd = new SqlCommand(strSQL ,conn);
          cmd.Parameters.AddWithValue("@thisFormID" , thisFormID);
          cmd.Parameters.AddWithValue("@thisFieldNameOf" , thisFieldNameOf);
          SqlDataReader sdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

          // If several rows share the key, the last row read wins; if none match, the fields keep
          // whatever values they held before the call.
          while(sdr.Read()){
            _formID = Pelbeza.NullHandler.ToInt32(sdr["FormID"]);
            _fieldNameOf = Pelbeza.NullHandler.MyToString(sdr["FieldNameOf"]);
            _fieldID = Pelbeza.NullHandler.ToInt32(sdr["FieldID"]);
            _fieldTop = Pelbeza.NullHandler.ToInt32(sdr["FieldTop"]);
            _fieldLeft = Pelbeza.NullHandler.ToInt32(sdr["FieldLeft"]);
            _fieldWidth = Pelbeza.NullHandler.ToInt32(sdr["FieldWidth"]);
            _fieldHeight = Pelbeza.NullHandler.ToInt32(sdr["FieldHeight"]);
            _fieldFormula = Pelbeza.NullHandler.MyToString(sdr["FieldFormula"]);
            _fontName = Pelbeza.NullHandler.MyToString(sdr["FieldFontName"]);
            // The font size is read as a 16-bit value and widened into the Int32 field.
            _fontSize = Pelbeza.NullHandler.ToInt16(sdr["FieldFontSize"]);
            // Any nonzero stored value becomes true, so 0 gives false and 1 or -1 gives true.
            _fontBold = Pelbeza.NullHandler.ToInt16(sdr["FieldFontBold"])==0?false:true;
            _fieldTextAlign = Pelbeza.NullHandler.MyToString(sdr["FieldTextAlign"]);
            _fieldFormat = Pelbeza.NullHandler.MyToString(sdr["FieldFormat"]);
          }

          CloseConnection();
          
        }

        /// <summary>
        /// Returns the number of rows the UPDATE or INSERT affected, as a Decimal. It returns 0
        /// when the insert is skipped because there is no formula, or when the update throws and
        /// the error is shown to the user.
        /// </summary>
        public Decimal Save(Int32 thisFormID, string thisFieldNameOf)
        {
          Decimal returnInt = 0;
          string strSQL = "SELECT * from FormFilesDetail WHERE  FormID = @thisFormID AND FieldNameOf = @thisFieldNameOf"; 
          SqlCommand cmd = new SqlCommand(strSQL, this.GetConnection());
          cmd.Parameters.AddWithValue("@thisFormID" , thisFormID);
          // A null field name is sent as an empty string, so the existence check and the later
          // write use the same key.
          cmd.Parameters.AddWithValue("@thisFieldNameOf" , thisFieldNameOf ?? "");
          SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
          // Only the presence of rows matters here, so the reader's connection is closed before
          // the second connection for the write is opened.
          bool fieldExists = reader.HasRows;
          this.CloseConnection();

          // An existing row is updated in place; FormID and FieldNameOf appear only in the WHERE
          // clause, so the key itself is never changed.
          if (fieldExists)
          {
            strSQL = "UPDATE FormFilesDetail SET FieldFormula = @FieldFormula" +
              "   ,FieldID = @FieldID" +
              "   ,FieldLeft = @FieldLeft" +
              "   ,FieldTop = @FieldTop" +
              "   ,FieldWidth = @FieldWidth" +
              "   ,FieldFontName = @FieldFontName" +
              "   ,FieldFontSize = @FieldFontSize" +
              "   ,FieldFontBold = @FieldFontBold" +
              "   ,FieldTextAlign = @FieldTextAlign" +
              "   ,FieldFormat = @FieldFormat" +
              " WHERE FormID = @thisFormID" +
              " AND FieldNameOf = @thisFieldNameOf";

            SqlCommand cmdUpdate = new SqlCommand(strSQL, this.GetConnection());
            cmdUpdate.Parameters.AddWithValue("@FieldFormula" , _fieldFormula ?? "");
            cmdUpdate.Parameters.AddWithValue("@FieldID" , _fieldID);
            cmdUpdate.Parameters.AddWithValue("@FieldLeft" , _fieldLeft);
            cmdUpdate.Parameters.AddWithValue("@FieldTop" , _fieldTop);
            cmdUpdate.Parameters.AddWithValue("@FieldWidth" , _fieldWidth);
            cmdUpdate.Parameters.AddWithValue("@FieldFontName" , _fontName ?? "");
            cmdUpdate.Parameters.AddWithValue("@FieldFontSize" , _fontSize);
            // The bool is written as 1 or 0, which GetFormFieldInfo's nonzero test reads back as
            // true or false.
            cmdUpdate.Parameters.AddWithValue("@FieldFontBold" , _fontBold?1:0);
            cmdUpdate.Parameters.AddWithValue("@FieldTextAlign" , _fieldTextAlign ?? "");
            cmdUpdate.Parameters.AddWithValue("@FieldFormat" , _fieldFormat ?? "");
            cmdUpdate.Parameters.AddWithValue("@thisFormID" , thisFormID);
            cmdUpdate.Parameters.AddWithValue("@thisFieldNameOf" , thisFieldNameOf ?? "");

            // Update failures are caught here so the user sees a warning beep and a message box
            // that includes the formula; returnInt then stays 0.
            try
            {
              returnInt = cmdUpdate.ExecuteNonQuery();
            }
            catch
            {
              UtilityCode.BeepWarning();
              MessageBox.Show("Error saving field with formula: " + Environment.NewLine + _fieldFormula, "Form Save Error");
            }
            
          }
          else               // Record does not exist
          {
            // A new row is inserted only when the formula is non-empty after NullHandler
            // conversion; otherwise nothing is written and 0 is returned.
            if (NullHandler.MyToString(_fieldFormula) != "") {
              strSQL = @"INSERT INTO FormFilesDetail
                           ( FormID, FieldNameOf, FieldID, FieldFormula, FieldLeft, FieldTop, FieldWidth, FieldFontName, FieldFontSize, FieldFontBold, FieldTextAlign, FieldFormat)
                            VALUES
                           (@FormID,@FieldNameOf,@FieldID,@FieldFormula,@FieldLeft,@FieldTop,@FieldWidth,@FieldFontName,@FieldFontSize,@FieldFontBold,@FieldTextAlign,@FieldFormat)";

              SqlCommand cmdInsert = new SqlCommand(strSQL, this.GetConnection());
              cmdInsert.Parameters.AddWithValue("@FormID" , thisFormID);
              cmdInsert.Parameters.AddWithValue("@FieldNameOf" , thisFieldNameOf ?? "");
              // Formulas longer than 255 characters are cut on insert; for example, a
              // 300-character formula stores only its first 255 characters.
              if(_fieldFormula.Length > 255){
                cmdInsert.Parameters.AddWithValue("@FieldFormula" , NullHandler.MyToString(_fieldFormula ).Substring(0, 255));
              }else{
                cmdInsert.Parameters.AddWithValue("@FieldFormula" , NullHandler.MyToString(_fieldFormula ));
              }
              cmdInsert.Parameters.AddWithValue("@FieldID" , _fieldID);
              cmdInsert.Parameters.AddWithValue("@FieldLeft" , _fieldLeft);
              cmdInsert.Parameters.AddWithValue("@FieldTop" , _fieldTop);
              cmdInsert.Parameters.AddWithValue("@FieldWidth" , _fieldWidth);
              cmdInsert.Parameters.AddWithValue("@FieldFontName" , _fontName ?? "");
              cmdInsert.Parameters.AddWithValue("@FieldFontSize" , _fontSize);
              cmdInsert.Parameters.AddWithValue("@FieldFontBold" , _fontBold);
              cmdInsert.Parameters.AddWithValue("@FieldTextAlign" , _fieldTextAlign ?? "");
              cmdInsert.Parameters.AddWithValue("@FieldFormat" , _fieldFormat ?? "");
              // Unlike the update branch, this call has no try/catch, so an insert failure reaches
              // the caller.
              returnInt = cmdInsert.ExecuteNonQuery();
            }else{
              returnInt = 0;
            }
          }
          // Closes the write connection on both branches, including the path where no command ran.
          this.CloseConnection();
          return returnInt;
        }

        /// <summary>
        /// Returns one fresh daFormField per row of the form. The list is empty, not null, when the
        /// form has no rows, and this instance's own fields are left unchanged.
        /// </summary>
        public ArrayList GetFieldArray(Int32 thisFormID)
        {
          //Functions para mga form tanan fields
          string strSQL = "SELECT * FROM FormFilesDetail WHERE FormID = @thisFormID";
          SqlConnection conn = GetConnection();
          SqlCommand cmd = new SqlCommand(strSQL ,conn);
          cmd.Parameters.AddWithValue("@thisFormID" , thisFormID);
          SqlDataReader sdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
          ArrayList field_list = new ArrayList();

          while(sdr.Read()){
            daFormField rf = new daFormField();
            rf.FormID = Pelbeza.NullHandler.ToInt32(sdr["FormID"]);
            rf.FieldNameOf = Pelbeza.NullHandler.MyToString(sdr["FieldNameOf"]);
            rf.FieldID = Pelbeza.NullHandler.ToInt32(sdr["FieldID"]);
            rf.FieldTop = Pelbeza.NullHandler.ToInt32(sdr["FieldTop"]);
            rf.FieldLeft = Pelbeza.NullHandler.ToInt32(sdr["FieldLeft"]);
            rf.FieldWidth = Pelbeza.NullHandler.ToInt32(sdr["FieldWidth"]);
            rf.FieldHeight = Pelbeza.NullHandler.ToInt32(sdr["FieldHeight"]);
            rf.FieldFormula = Pelbeza.NullHandler.MyToString(sdr["FieldFormula"]);
            rf.FontName = Pelbeza.NullHandler.MyToString(sdr["FieldFontName"]);
            rf.FontSize = Pelbeza.NullHandler.ToInt16(sdr["FieldFontSize"]);
            rf.FontBold = Pelbeza.NullHandler.ToInt16(sdr["FieldFontBold"])==0?false:true;
            rf.FieldTextAlign = Pelbeza.NullHandler.MyToString(sdr["FieldTextAlign"]);
            rf.FieldFormat = Pelbeza.NullHandler.MyToString(sdr["FieldFormat"]);
            field_list.Add(rf);
          }
          // The reader is closed explicitly before CloseConnection, so the CloseConnection
          // behaviour on the reader and the base-class call both release the connection.
          sdr.Close();
          CloseConnection();
          return field_list;
        }

        /// <summary>
        /// Deletes the rows of the form whose field names appear in the list. Each name becomes its
        /// own parameter, so names containing quotes or commas are matched literally.
        /// </summary>
        public void DeleteUnusedFieldList( Int32 thisFormID, string FieldNameOfCommaSeparated){
        
          ArrayList fieldNames = SplitFieldNameList(FieldNameOfCommaSeparated);
          // An empty or null list returns before any SQL runs, because "IN ()" would not be valid
          // SQL.
          if (fieldNames.Count == 0) return;
          StringBuilder inList = new StringBuilder();
          // Builds placeholder names from each entry's index; for example, three names give
          // "@FieldNameOf0,@FieldNameOf1,@FieldNameOf2", which matches the parameters added below.
          for (int i = 0; i < fieldNames.Count; i++)
          {
            if (i > 0) inList.Append(",");
            inList.Append("@FieldNameOf" + i);
          }
          string strSQL = "DELETE from FormFilesDetail WHERE  FormID = @thisFormID AND FieldNameOf IN ("+ inList.ToString() +")";
          SqlConnection conn = GetConnection();
          SqlCommand cmd = new SqlCommand(strSQL,conn);
          cmd.Parameters.AddWithValue("@thisFormID" , thisFormID);
          for (int i = 0; i < fieldNames.Count; i++)
          {
            cmd.Parameters.AddWithValue("@FieldNameOf" + i , (string)fieldNames[i]);
          }
          cmd.ExecuteNonQuery();
        
        }

        /// <summary>
        /// Splits a list of names on commas. Entries may be bare, in which case they are trimmed,
        /// or wrapped in single quotes with '' standing for one quote. Null gives an empty list.
        /// For example, "'O''Neil', Amount ,x" gives O'Neil, Amount and x.
        /// </summary>
        private static ArrayList SplitFieldNameList(string list)
        {
          ArrayList names = new ArrayList();
          if (list == null) return names;
          int i = 0;
          while (i < list.Length)
          {
            while (i < list.Length && (list[i] == ',' || char.IsWhiteSpace(list[i]))) i++;
            // Runs of commas and whitespace are skipped first, so ",,a" gives one entry and a
            // trailing comma adds nothing.
            if (i >= list.Length) break;
            StringBuilder sb = new StringBuilder();
            // Quoted entry: reads up to the closing quote. An unterminated quote takes the rest of
            // the string, and '' yields an empty name.
            if (list[i] == '\'')
            {
              i++;
              while (i < list.Length)
              {
                if (list[i] == '\'')
                {
                  // A doubled quote inside quotes adds one literal quote and continues; a single
                  // quote ends the entry.
                  if (i + 1 < list.Length && list[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                  i++;
                  break;
                }
                sb.Append(list[i]);
                i++;
              }
              while (i < list.Length && list[i] != ',') i++;
            }
            else
            {
              // Bare entry: takes everything up to the next comma and trims it, so inner spaces
              // such as "Net Pay" are kept.
              int start = i;
              while (i < list.Length && list[i] != ',') i++;
              sb.Append(list.Substring(start, i - start).Trim());
            }
            names.Add(sb.ToString());
          }
          return names;
        }
        #endregion
    }
}
