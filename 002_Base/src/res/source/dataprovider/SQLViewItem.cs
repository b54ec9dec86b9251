/*
 * Produces the model-language import of a database view. Column metadata comes from running the
 * builder's schema query with a schema-only reader, and each schema row becomes one field entry.
 * The view's SQL text is copied into the header. Because the constraint list passed on is empty,
 * the shared body writer emits plain field declarations and, where other tables reference the
 * view, relation hints.
 */
using System;
using System.Data;
using Norrinex.ORMapper;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Recovery;
using Norrinex.ORMapper.Collection;
using Norrinex.ORMapper.Exceptions;
using Norrinex.ORMapper.ObjectMapper;
using Norrinex.ORMapper.WinFormsUI;
using Norrinex.ORMapper.QueryLanguage;
using Norrinex.ORMapper.Base.DataProviders;
using Norrinex.ORMapper.DataProviders;
using System.Collections.Generic;
using System.IO;

namespace Norrinex.ORMapper.DataProviders {

    public class SQLViewItem : SQLImportItem {

        SQLBlockBuilder.ObjectName viewName;

        public SQLViewItem(SQLBlockBuilder.ObjectName viewName) {
            this.viewName = viewName;
            Name = viewName.ToString();
            Type = ImportItemTypes.View;
        }


        public override void BuildImport(OdbDataProvider provider, ImportOptions options, TextWriter output ) {
            SQLDataProvider sqlProvider = (SQLDataProvider)provider;
            using( SQLBlockBuilder builder = sqlProvider.GetSQLBuilder() ) {
                // The connection is obtained inside the try block so that the finally block
                // releases it even when the schema query or the output fails.
                Connection c = null;
                try {
                    c = sqlProvider.GetConnection();
                    using( IDbCommand cmd = c.CreateCommand() ) {
                        List<SQLFieldInfo> fields = new List<SQLFieldInfo>();
                        SQLConstraints constraints = new SQLConstraints();

                        cmd.CommandText = builder.GetSchemaQuery( viewName );
                        // SchemaOnly returns column descriptions without data rows; the reader is
                        // disposed as soon as its schema table has been read.
                        IDataReader reader = cmd.ExecuteReader( CommandBehavior.SchemaOnly );
                        DataTable tb = reader.GetSchemaTable();
                        reader.Dispose();
                        foreach( DataRow row in tb.Rows ) {
                            fields.Add( ParseFieldInfo( row ) );
                        }
                        string body = builder.GetViewBody( viewName );
                        BeginView( options, output, body );
                        OutputFields( sqlProvider, options, fields, constraints, output );
                        EndView( output );
                    }
                } finally {
                    sqlProvider.ReleaseConnection( c );
                }
            }
        }

        private void EndView( TextWriter output ) {
            output.WriteLine( "}" );
        }

        private void BeginView( ImportOptions options, TextWriter output, string viewBody ) {
            output.WriteLine( "view {0} [ViewName=\"{1}\"]", ConvertName( viewName, options.CamelCase ), viewName ); 
            if( viewBody != null )
                output.WriteLine( "SQLView[\"{0}\"]", FixBody(viewBody));
            output.WriteLine( "{");
        }

        /// <summary>
        /// When SELECT is not at the very start, only the text from the first SELECT onward is
        /// kept, with AS prefixed; e.g. 'CREATE VIEW v AS SELECT a FROM t' becomes 'AS SELECT a
        /// FROM t'. Quotes are escaped, and each line break closes the literal and opens a new one
        /// on the next line.
        /// </summary>
        private string FixBody( string viewBody) {
            string fixBody = viewBody;
            int i = viewBody.ToUpper().IndexOf( "SELECT ");
            if( i > 0) {
                fixBody = "AS " + viewBody.Substring( i );
            }
            fixBody = fixBody.Replace( "\r", "" );
            fixBody = fixBody.Replace( "\"", "\\\"" );
            fixBody = fixBody.Replace( "\n", " \"\r\n\"" );
            return fixBody;
        }

        /// <summary>
        /// Uses only the bare object name without its schema, camel-cased when requested.
        /// </summary>
        public static string ConvertName(SQLBlockBuilder.ObjectName viewName, bool camelCase ) {
            if( camelCase ) {
                return CamelCase( viewName.Name);
            }
            return viewName.Name;
        }


        /// <summary>
        /// Scale and precision are copied only when the schema table holds them as short; otherwise
        /// the field keeps its defaults. ColumnSize must be an int, or the cast throws.
        /// </summary>
        private SQLFieldInfo ParseFieldInfo( DataRow row ) {
            SQLFieldInfo fi = new SQLFieldInfo( (string)row[ "ColumnName"], (string)row["DataTypeName"]);
            fi.Length = (int)row[ "ColumnSize"];
            if( row[ "NumericScale" ] is short ) {
                fi.Scale = (short)row[ "NumericScale" ];
            }
            if( row[ "NumericPrecision" ] is short ) {
                fi.Precision = (short)row[ "NumericPrecision"  ];
            }
            return fi;
        }
    }

}
