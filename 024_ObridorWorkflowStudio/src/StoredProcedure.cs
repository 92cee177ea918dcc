/*
 * Describes a database stored procedure by its schema, name, comment and named, typed arguments,
 * and sorts it into a category based on its schema and name. The string constructors build the
 * argument dictionary by pairing comma-separated names with types by position. The main
 * constructor copies that dictionary, so later edits by the caller don't reach the object.
 * ParseParameters splits a call's argument text into values rewrapped as $$...$$ literals.
 * GuessProcedure uses the resulting count to pick, among procedures with the same schema and name,
 * one whose argument count matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obridor.Workflow.Core;
using System.Data;

namespace Obridor.Workflow.Studio
{

    class StoredProcedure
    {
        protected static log4net.ILog logger = log4net.LogManager.GetLogger("FormTaskSP");

        public enum CategoryType
        {
            WORKFLOW,
            ISHARE,
            OTHER,
        }

        /// <summary>
        /// Fixed at construction from the schema and name through GetCategory(schema, name).
        /// </summary>
        public readonly CategoryType Category;


        private string _schema;
        private string _name;
        private string _comment;

        /// <summary>
        /// Maps argument name to type text. It stays null when the type list was empty, and every
        /// reader treats that as no arguments.
        /// </summary>
        private Dictionary<string, string> _arguments;

        public int rownum { get; }

        public string Schema
        {
            get { return this._schema; }
        }

        public string Name
        {
            get { return this._name; }
        }

        public string Comment
        {
            get { return this._comment; }
        }

        /// <summary>
        /// Returns a fresh copy each time, so changing the result never alters the procedure; a
        /// null store yields an empty dictionary.
        /// </summary>
        public Dictionary<string, string> Arguments
        {
            get
            {
                if (this._arguments != null)
                {
                    return new Dictionary<string, string>(this._arguments);
                }
                else
                {
                    return new Dictionary<string, string>();
                }
            }
        }

        /// <summary>
        /// Pairs names with types by index; types drive the loop, so extra names are ignored. For
        /// example, names "a,,c" with types "int, text, bool" give a:int, $1:text, c:bool. An empty
        /// or null type string returns null rather than an empty dictionary.
        /// </summary>
        private static Dictionary<string, string> CreateArgumentDict(string names, string types) {
            Dictionary<string, string> arguments = null;

            logger.DebugFormat("Creating argument dictionary for arguments: {0} with types: {1}", names, types);

            if (!string.IsNullOrEmpty(types)) {
                arguments = new Dictionary<string, string>();

                Func<string, string> trim = name => name.Trim();
                var _argTypes = types.Split(',').Select(trim).ToArray();
                string[] _argNames = null;
                if (!string.IsNullOrEmpty(names)) {
                    _argNames = names.Split(',').Select(trim).ToArray();                   
                }
                for (int index = 0; index < _argTypes.Length; index++) {
                    string argName;

                    /* Assign an argument name to this arg type */
                    if (_argNames != null && _argNames.Length > index && !string.IsNullOrEmpty(_argNames[index])) {
                        argName = _argNames[index];
                    }
                    else {
                        argName = string.Format("${0}", index);
                    }

                    // A repeated name makes Add throw; the exception is logged and rethrown, so
                    // construction fails.
                    try {
                        arguments.Add(argName, _argTypes[index]);
                    }
                    catch (ArgumentException e) {
                        logger.ErrorFormat("Failed add '{0}' to arguments", argName);
                        logger.Debug(e);
                        throw e;
                    }
                } 
            }

            return arguments;
        }

        public static CategoryType GetCategory(string combinedName)
        {
            string schema, name;
            // Splits only at the first dot, so "a.b.c" gives schema "a" and name "b.c"; with no
            // dot the schema is taken as "public", which always yields OTHER.
            if (combinedName.Contains('.')) {
                string[] axes = combinedName.Split(new char[] { '.' }, 2);
                schema = axes[0];
                name = axes[1];
            } else {
                schema = "public";
                name = combinedName;
            }

            return GetCategory(schema, name);
        }

        public static CategoryType GetCategory(string schema, string name)
        {
            CategoryType category = CategoryType.OTHER;

            // Comparisons are case-sensitive: "ishare" with a name starting "wkf" is WORKFLOW, any
            // other "ishare" name is ISHARE, and every other schema is OTHER.
            if(schema == "ishare" && name.StartsWith("wkf"))
            {
                category = CategoryType.WORKFLOW;
            }else if(schema == "ishare")
            {
                category = CategoryType.ISHARE;
            }

            return category;
        }


        /// <summary>
        /// Parse a list of arguments using a ',' as a delimiter. 
        /// It should handle strings with a ','
        /// Assume that strings are delimited by a '...'
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static string[] ParseParameters(string parameters) {
            List<string> results = new List<string>();
            // Taken before trimming, this bounds the loop to at most one pass per character of the
            // untrimmed input.
            int length = parameters.Length;

            parameters = parameters.Trim();

            if (parameters.Length == 0) {
                return results.ToArray();
            }

            // Each pass consumes one leading value plus following commas and spaces. For example,
            // "1, 'a,b', x" yields "$$1$$" from the unquoted pattern, "$$a,b$$" from the quote
            // pattern, since the comma inside quotes is kept, and "$$x$$" from the end-of-text
            // pattern once no comma remains.
            while (parameters.Length > 0 && length > 0) {
                length--;

                string param = "";

                // The default pattern takes text up to the next comma; the second takes everything
                // left when no comma follows.
                string pattern1 = "^(?<param>[^,]*)(?=,)";
                string pattern2 = @"^(?<param>.*)$";

                if (parameters.StartsWith("'")) {
                    /* strings are delimited by a ' */
                    pattern1 = @"^'(?<param>.*?)'(?=,)";
                    pattern2 = @"^'(?<param>.*)'$";
                }
                else if (parameters.StartsWith("$")) {
                    // Dollar-quoted values are matched between $$ pairs, lazily up to the first $$
                    // followed by a comma.
                    pattern1 = @"^\$\$(?<param>.*?)\$\$(?=,)";
                    pattern2 = @"^\$\$(?<param>.*)\$\$$";
                }

                System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(parameters, pattern1, System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.Multiline);
                if (match.Success == false) {
                    match = System.Text.RegularExpressions.Regex.Match(parameters, pattern2, System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.Multiline);
                }
                // If the quoted patterns fail, for instance with an unclosed quote, the plain
                // comma and end-of-text patterns are tried, so some match is always found.
                if (match.Success == false) {
                    match = System.Text.RegularExpressions.Regex.Match(parameters, "^(?<param>[^,]*)(?=,)", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.Multiline);
                    if (match.Success == false) {
                        match = System.Text.RegularExpressions.Regex.Match(parameters, @"^(?<param>.*)$", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.Multiline);
                    }
                }

                param = string.Format("$${0}$$", ReplaceSQLDollars(match.Groups["param"].Value));
                // Removes exactly the matched text, then strips the separating commas and spaces
                // before the next value.
                parameters = parameters.Substring(match.Length).TrimStart(new char[] { ',', ' ' });
                results.Add(param.Trim());
            }

            return results.ToArray();
        }

        /// <summary>
        /// Turns $$ pairs into single quotes while copying text inside '...' or "..." unchanged.
        /// For example, "x $$y$$" becomes "x 'y'", whereas "'$$'" stays as it is.
        /// </summary>
        private static string ReplaceSQLDollars(string sql) {
            StringBuilder builder = new StringBuilder(sql.Length);
            bool escape_mode = false;
            bool sql_dollar_mode = false;
            string scape_mode_key = "";

            for (int i = 0; i < sql.Length; i++) {
                string current = sql[i].ToString();
                string next = (i < sql.Length - 1) ? sql[i + 1].ToString() : "";

                // Inside a quoted run every character is copied, and only the same quote character
                // that opened it ends the run.
                if (escape_mode == true) {
                    if (current == scape_mode_key) {
                        escape_mode = false;
                        scape_mode_key = "";
                    }
                    builder.Append(current);
                    continue;
                }

                if (current == "\"" || current == "'") {
                    if (escape_mode == false) {
                        escape_mode = true;
                        scape_mode_key = current;
                        builder.Append(current);
                        continue;
                    }
                }

                // Each $$ pair is replaced by one quote and toggles the dollar state; the index
                // skips the second $.
                if (current == "$" && next == "$" && sql_dollar_mode == true) {
                    builder.Append("'");
                    sql_dollar_mode = false;
                    i += 1;
                }
                else if (current == "$" && next == "$" && sql_dollar_mode == false) {
                    builder.Append("'");
                    sql_dollar_mode = true;
                    i += 1;
                }
                else if (current == "'" && sql_dollar_mode == true) {
                    builder.Append("\\'");
                }
                else {
                    builder.Append(current);
                }

            }

            return builder.ToString();
        }

        /// <summary>
        /// Try to guess the procedure based upon the name and the number of arguments passed.
        /// </summary>
        /// <param name="schema"></param>
        /// <param name="name"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static StoredProcedure GuessProcedure(List<StoredProcedure> procedures, string schema, string name, string args) {
            StoredProcedure procedure = null;

            // Only the number of parsed values matters here, not their content or types.
            int arg_count = ParseParameters(args).Length;

            // Schema and name must match exactly, including case.
            List<StoredProcedure> matches = procedures.Where<StoredProcedure>(p => p.Schema.Equals(schema) && p.Name.Equals(name)).ToList();

            if (matches.Count > 0) {
                // Returns the first same-named procedure whose argument count equals the parsed
                // count, or null if none has that count.
                procedure = matches.FirstOrDefault(p => p.Arguments.Count == arg_count);
            }
                        
            return procedure;
        }

        public StoredProcedure(int rownum, string schema, string name, string arg_names, string arg_types) : this(rownum, schema, name, CreateArgumentDict(arg_names, arg_types), null) { }
        public StoredProcedure(int rownum, string schema, string name, string arg_names, string arg_types, string comment) : this(rownum, schema, name, CreateArgumentDict(arg_names, arg_types), comment) { }

        /// <summary>
        /// Create a new object that represents a store procedure using a list of 
        /// arguments (name and type)
        /// </summary>
        /// <param name="schema">The schema</param>
        /// <param name="name">The name of the procedure</param>
        /// <param name="arguments">The list of arguments (a Dictionary with arguments name as a Key and Type as value)</param>
        /// <param name="comment">A comment for the procedure</param>
        public StoredProcedure(int rownum, string schema, string name, Dictionary<string, string> arguments, string comment) {
            this.rownum = rownum;
            this._schema = schema;
            this._name = name;
            // The dictionary is copied, so the caller can keep modifying its own instance; null
            // stays null.
            if (arguments != null) {
                this._arguments = new Dictionary<string, string>(arguments);
            }
            this._comment = comment;

            this.Category = GetCategory(schema, name);
        }

        /// <summary>
        /// Return the arguments as a string in a form: name1 type1, name2 type2, name3 type3...
        /// </summary>
        /// <returns></returns>
        public string GetArgumentsAsString() {
            string a = "";
            if (this._arguments != null && this._arguments.Count > 0) {
                // Each entry is rendered as "name type" and the entries are joined with ", ";
                // empty or absent arguments give an empty string.
                a = string.Join(", ", this._arguments.Select(_a => { return string.Format("{0} {1}", _a.Key, _a.Value); }).ToArray());
            }
            return a;
        }

        /// <summary>
        /// Return the argument names
        /// </summary>
        /// <returns></returns>
        public List<string> GetArgumentNames() {
            if (this._arguments != null) {
                return this._arguments.Keys.ToList();
            }
            else {
                return new List<string>();
            }
        }

        /// <summary>
        /// Return the argument types in a list
        /// </summary>
        /// <returns></returns>
        public List<string> GetArgumentTypes() {
            if (this._arguments != null) {
                return this._arguments.Values.ToList();
            }
            else {
                return new List<string>();
            }
        }

        /// <summary>
        /// Get the procedure name, including schema (if exist)
        /// </summary>
        /// <returns></returns>
        public string GetFullName() {
            string name;
            // Without a schema the bare name is returned, so no leading dot appears.
            if (string.IsNullOrEmpty(this._schema))
            {
                name = this._name;
            }
            else
            {
                name = string.Format("{0}.{1}", this._schema, this._name);
            }
            return name;
        }

        /// <summary>
        /// The function signature as a string: schema.func(<arg type 0>, <arg type 1>, ...)
        /// </summary>
        /// <returns></returns>
        public string GetSignature() {
            // Lists only types, for example "ishare.wkf_run(int, text)"; with no arguments the
            // parentheses are empty.
            return string.Format("{0}({1})", GetFullName(), string.Join(", ", this.GetArgumentTypes().ToArray()));
        }
    }
}
