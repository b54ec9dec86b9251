/*
 * Produces the model-language import of one database table. It writes a dbclass block carrying the
 * table name, an optional connection and the upgrade flags. The body comes from the base class's
 * column and constraint writer, and a default query follows when the options ask for one.
 * Constraints are fetched once through a builder and cached, because the base class also reads
 * them while other tables are imported.
 */
using Norrinex.ORMapper;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Collection;
using Norrinex.ORMapper.Exceptions;
using Norrinex.ORMapper.ObjectMapper;
using Norrinex.ORMapper.WinFormsUI;
using Norrinex.ORMapper.Recovery;
using Norrinex.ORMapper.QueryLanguage;
using Norrinex.ORMapper.Base.DataProviders;
using Norrinex.ORMapper.DataProviders;
using System.Collections.Generic;
using System.IO;
using System.Reflection;



namespace Norrinex.ORMapper.DataProviders {
    public class SQLTableItem : SQLImportItem {
        SQLConstraints constraints = null;
        SQLBlockBuilder.ObjectName tableName;

        public SQLTableItem(SQLBlockBuilder.ObjectName tableName) {
            this.tableName = tableName;
            Name = tableName.ToString();
        }

        /// <summary>
        /// Returns the cached constraints when present and otherwise opens a builder just for the
        /// lookup. The provider must be a SQLDataProvider, or the cast throws.
        /// </summary>
        public SQLConstraints Constraints(OdbDataProvider provider) {
            if (constraints != null)
                return constraints;
            SQLDataProvider sqlProvider = (SQLDataProvider)provider;
            using (SQLBlockBuilder builder = sqlProvider.GetSQLBuilder()) {
                constraints = builder.GetContraints(tableName);
            }
            return constraints;
        }


        public override void BuildImport(OdbDataProvider provider, ImportOptions options, TextWriter output ) {
            SQLDataProvider sqlProvider = (SQLDataProvider)provider;
            using( SQLBlockBuilder builder = sqlProvider.GetSQLBuilder() ) {
                SQLConstraints constraints = Constraints( provider );
                List<SQLFieldInfo> fields = builder.GetFields( tableName );
                BeginTable( options, output, provider.DefaultSource );
                OutputFields( sqlProvider, options, fields, constraints, output );
                EndTable( output );
                if( options.DefaultQueries ) {
                    GenerateQuery( options, tableName, output );
                }
            }
        }

        private void GenerateQuery( ImportOptions options, SQLBlockBuilder.ObjectName tableName, TextWriter output ) {
            // E.g. table Orders gives 'query Orders_qry for Orders {}' followed by a blank line.
            output.WriteLine( "query {0}_qry for {0} {1}", SQLViewItem.ConvertName( tableName, options.CamelCase ), "{}" );
            output.WriteLine( "" );
        }





        private void BeginTable( ImportOptions options, TextWriter output, string dataSource ) {
            // The Connection option is added only when the provider's default source is non-empty.
            string source = dataSource.Length == 0 ? "" : ", Connection = \"" + dataSource + "\"";
            output.Write( "dbclass {0} [TableName=\"{1}\", NoProcedures = true, ManualUpgrade = true{2}]", SQLViewItem.ConvertName( tableName, options.CamelCase ), tableName, source );
            output.WriteLine( "{" );
        }

        private void EndTable( TextWriter output ) {
            output.WriteLine( "}" );
            output.WriteLine( "" );
        }
    }
}
