/*
 * Writes the model-language declaration body for an imported table or view. Subclasses pass in a
 * column list and a constraint list. The shared routine first emits key, link and index
 * declarations, then every column not yet declared, then commented relation lines for other
 * imported tables whose foreign keys point at this item. The arguments are kept in fields so the
 * private helpers can share them, and declaredFields records which columns already have a full
 * typed declaration.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Permissions;
using System.Runtime.Serialization;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.DataProviders;
using Norrinex.ORMapper.Collection;
using Norrinex.ORMapper.DataProviders;
using Norrinex.ORMapper.Exceptions;
using Norrinex.ORMapper.ObjectMapper;
using Norrinex.ORMapper.QueryLanguage;
using Norrinex.ORMapper.Recovery;

#pragma warning disable 1591, 0612

namespace Norrinex.ORMapper.DataProviders {
    public abstract class SQLImportItem : ImportItem {

        private SQLDataProvider _provider;
        private ImportOptions _options;
        private List<SQLFieldInfo> _fields;
        private SQLConstraints _cons;
        private TextWriter _output;

        /// <summary>
        /// Names of columns already written with type and options; a column mentioned again, e.g.
        /// by a second constraint, is then written by name only.
        /// </summary>
        private List<string> declaredFields = new List<string>();

        /// <summary>
        /// Stores the arguments for the private helpers and then writes the body; every helper
        /// reads these fields, so they must be set first.
        /// </summary>
        protected virtual void OutputFields( SQLDataProvider provider, ImportOptions options, List<SQLFieldInfo> fields, SQLConstraints cons, TextWriter output ) {
            _provider = provider;
            _options = options;
            _fields = fields;
            _cons = cons;
            _output = output;

            outputFields();
        }

        private void outputFields() {
            // Sorting puts primary-key entries first and orders the rest by constraint name, then
            // column ordinal, so each constraint's columns come together and in order.
            _cons.Sort( sortOnTypeAndNameAndOrdinal ); 
            // process primary keys
            _cons.ForEach( delegate( SQLConstraintInfo con ) {
                // A constraint has one entry per column; acting only on ordinal 1 writes each
                // constraint once, and writeConstraint collects the rest of its columns itself.
                if( con.Ordinal != 1 )
                    return;
                writeConstraint( con );
            } );

            foreach( SQLFieldInfo field in _fields ) {
                if( !declaredFields.Contains( field.FieldName ) ) {
                    _output.Write( "    " );
                    writeField( field );
                    _output.WriteLine(";");
                }
            }

            // Scans the other tables in the import set for foreign keys that reference this item's
            // name; Constraints caches per table item, so repeated scans reuse the first lookup.
            foreach( ImportItem item in _options.ImportSet ) {
                if( item.Name != Name && item is SQLTableItem ) {
                    SQLConstraints cons = ((SQLTableItem)item).Constraints( _provider );
                    cons.ForEach( delegate( SQLConstraintInfo con ) {
                        if( con.Ordinal != 1 )
                            return;
                        if( con.ReferencedTable == Name &&
                           ( con.ConstraintType == SQLConstraintInfo.ContraintTypes.ForeignKeyCascade ||
                             con.ConstraintType == SQLConstraintInfo.ContraintTypes.ForeignKeyRestrict ) ) {
                            writeRelation( item.Name, con, cons );
                        }
                    } );
                }
            }
        }

        /// <summary>
        /// Writes the referencing table and its key columns as a comment, e.g. Orders with
        /// CustomerId gives '    // relation Orders(CustomerId) [] Orders_rel;'. Nothing is written
        /// when the constraint name has no entries.
        /// </summary>
        private void writeRelation( string table, SQLConstraintInfo relation, SQLConstraints cons ) {
            List<SQLConstraintInfo> constraints = cons.Find( relation.ConstraintName );
            if( constraints == null || constraints.Count == 0 )
                return;
            string[] names = new string[constraints.Count];
            for( int i = 0; i < names.Length; i++ ) {
                names[i] = printName( constraints[i].FieldName );
            }
            _output.WriteLine( "    // relation {0}({1}) [] {0}_rel;", printName( stripSchema( table ) ), string.Join( ",", names ) );
        }


        /// <summary>
        /// Default-value constraints produce nothing. An index or unique index is skipped when a
        /// foreign key covers exactly the same columns, since the link declaration already stands
        /// for it.
        /// </summary>
        private void writeConstraint( SQLConstraintInfo con ) {
            switch( con.ConstraintType ) {
            case SQLConstraintInfo.ContraintTypes.DefaultValue:
                return;
            case SQLConstraintInfo.ContraintTypes.ForeignKeyCascade:
                _output.Write( "    link {0} {0}_lnk [Constraint = Cascade]: ", printName( stripSchema( con.ReferencedTable ) ) ); 
                break;
            case SQLConstraintInfo.ContraintTypes.ForeignKeyRestrict:
                _output.Write( "    link {0} {0}_lnk [Constraint = Restrict]: ", printName( stripSchema( con.ReferencedTable ) ) ); 
                break;
            case SQLConstraintInfo.ContraintTypes.Index:
                if( existsFKConstraintForIndex( con.ConstraintName ) ) return;
                _output.Write( "    index {0}: ", printName( con.ConstraintName ) ); 
                break;
            case SQLConstraintInfo.ContraintTypes.UniqueIndex:
                if( existsFKConstraintForIndex( con.ConstraintName ) ) return;
                _output.Write( "    unique index {0}: ", printName( con.ConstraintName ) ); 
                break;
            case SQLConstraintInfo.ContraintTypes.PrimaryKey:
                _output.Write( "    primary key " ); 
                break;
            default:
                _output.Write( "    // Unknown constraint {0} ", printName( con.ConstraintName ) );
                return;
            }

            // The first column follows the heading directly and later ones follow a comma and a
            // new indented line. E.g. primary key (Id, Line) gives 'primary key int Id [...],'
            // with the Line declaration on the next line.
            int i = 0;
            foreach( SQLConstraintInfo c in _cons.Find( con.ConstraintName ) ) {
                writeField( i++ == 0, c );
            }
            _output.WriteLine( ";" );
        }

        private bool existsFKConstraintForIndex( string index ) {
            // Column lists are compared as joined strings: an index on CustomerId and a foreign
            // key on CustomerId both give ';CustomerId', so the index counts as covered.
            string fIndex = getFieldString( _cons.Find( index ) );
            foreach( SQLConstraintInfo con in _cons ) {
                if( con.Ordinal == 1 &&
                   ( con.ConstraintType == SQLConstraintInfo.ContraintTypes.ForeignKeyCascade ||
                     con.ConstraintType == SQLConstraintInfo.ContraintTypes.ForeignKeyRestrict ) ) {
                    if( getFieldString( _cons.Find( con.ConstraintName ) ) == fIndex )
                        return true;
                }
            }
            return false;
        }

        private string getFieldString( List<SQLConstraintInfo> ci ) {
            if( ci == null || ci.Count == 0 )
                return null;
            // Starting from null, each name is appended after a semicolon, so [A, B] gives ';A;B'.
            String s = null;
            ci.ForEach( delegate(SQLConstraintInfo c) {
                s = s + ";" + c.FieldName;
            } );
            return s;
        }

        /// <summary>
        /// Returns the part after the first dot, e.g. dbo.Orders becomes Orders; a name without a
        /// dot is returned unchanged.
        /// </summary>
        private string stripSchema( string table ) {
            if( table.IndexOf( '.' ) < 0 )
                return table;
            return table.Split( ".".ToCharArray())[1];
        }

        /// <summary>
        /// When the types differ, only a primary key decides the order; two different non-key types
        /// fall through to the name comparison.
        /// </summary>
        private int sortOnTypeAndNameAndOrdinal( SQLConstraintInfo a, SQLConstraintInfo b ) {
            if( a.ConstraintType != b.ConstraintType ) {
                if( a.ConstraintType == SQLConstraintInfo.ContraintTypes.PrimaryKey )
                    return -1;
                if( b.ConstraintType == SQLConstraintInfo.ContraintTypes.PrimaryKey )
                    return 1;
            }
            int i = a.ConstraintName.CompareTo( b.ConstraintName );
            if( i != 0 )
                return i;
            return a.Ordinal - b.Ordinal;
        }

        private void writeField( bool fTime, SQLConstraintInfo c ) {
            if( !fTime ) {
                _output.Write( ",\n        ");
            }
            writeField( c );
        }

        /// <summary>
        /// Finds the column by exact name; a constraint column with no matching column entry writes
        /// nothing.
        /// </summary>
        private void writeField( SQLConstraintInfo con ) {
            SQLFieldInfo field = _fields.Find( delegate( SQLFieldInfo f ) {
                return f.FieldName == con.FieldName;
            } );
            if( field != null ) {
                writeField( field );
            }
        }

        private void writeField( SQLFieldInfo field ) {
            if( !declaredFields.Contains( field.FieldName ) ) {
			    Type type = LocateCLRType( _provider, field );
                WriteType( type, field, _output );
                _output.Write( printName( field.FieldName ) );
                WriteOptions( type, _options, field, _output );

                declaredFields.Add( field.FieldName );
            } else {
                _output.Write( printName( field.FieldName ) );
            }
        }

        private string printName( string p ) {
            return _options.CamelCase ? CamelCase( p ) : p;
        }

        /// <summary>
        /// Length is added for string and binary types only when it lies between 1 and 65535, e.g.
        /// ', Length = 50'; decimals always get precision and scale.
        /// </summary>
        protected virtual void WriteOptions( Type netType, ImportOptions options, SQLFieldInfo field, TextWriter output ) {
            output.Write( " [FieldName = \"{0}\"", field.FieldName );
            if( netType == typeof(string) || netType == typeof(byte[]) ) {
                if( field.Length < 65536 && field.Length > 0 ) {
                    output.Write( ", Length = {0}", field.Length);
                }
            }
            if( netType == typeof( Decimal ) ) {
                output.Write( ", Precision = {0}, Scale = {1}", field.Precision, field.Scale );
            }
            output.Write( "]" );
        }

        /// <summary>
        /// Any other type, including null from LocateCLRType, starts a line comment in the model
        /// text.
        /// </summary>
        protected virtual void WriteType( Type netType, SQLFieldInfo field, TextWriter output ) {
            if( netType == typeof( string ) ) {
                output.Write( "string " );
            } else if( netType == typeof( byte[] ) ) {
                output.Write( "binary " );
            } else  if( netType == typeof( Int16 ) ) {
                output.Write( "short " );
            } else if( netType == typeof( Int32 ) ) {
                output.Write( "int " );
            } else if( netType == typeof( Int64 ) ) {
                output.Write( "long " );
            } else if( netType == typeof( Decimal ) ) {
                output.Write( "decimal " );
            } else if( netType == typeof( Double ) ) {
                output.Write( "double " );
            } else  if( netType == typeof( DateTime ) ) {
                output.Write( "date " );
            } else if( netType == typeof( Guid ) ) {
                output.Write( "guid " );
            } else if( netType == typeof( bool ) ) {
                output.Write( "bool " );
            } else {
                output.Write( "// undefined " );
            }
        }

        /// <summary>
        /// Returns the persist type of the first type map whose database type name equals the
        /// column type exactly, or null when none matches.
        /// </summary>
        protected virtual Type LocateCLRType( SQLDataProvider provider, SQLFieldInfo field ) {
            foreach( SQLTypeMap map in provider.TypeMaps ) {
                if( map.DbTypeName == field.FieldType )
                    return map.PersistType;
            }
            return null;
        }

    }
}
