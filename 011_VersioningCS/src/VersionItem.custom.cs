/*
 * VersionItem stores a set of keyed values as child rows. Text rows hold a type code plus a
 * string, and binary rows hold either raw bytes or a BinaryFormatter payload. The Data getter
 * builds its array once by parsing every text row back into its typed value and deserializing
 * flagged binary rows. The setter writes each value into a row found or created by key through
 * GetTextKey or GetBinaryKey inside the current transaction. DeleteObject, CreateObject and
 * VerifyObject delete the child rows or stamp the current user as modifier.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Norrinex.ORMapper.Base;

using Telerik.Versioning.Resources;

namespace Telerik.Versioning.PresistentObjects
{
    public partial class VersionItem
    {
        #region IVersionItem Members
        /// <summary>
        /// Cache of decoded values; null means the getter rebuilds it from the child rows, and the
        /// setter overwrites it.
        /// </summary>
        private IVersionData[] data;

        public IVersionData[] Data
        {
            get
            {
                if (data == null)
                {
                    // Slots hold text entries first, then binary entries; index starts at -1 and
                    // is pre-incremented, so the first write lands in slot 0.
                    data = new VersionData[TextData.Count + BinaryData.Count];

                    int index = -1;

                    foreach (TextData item in TextData_static)
                    {
                        string text = (string)item.Data;
                        object o;

                        // Each stored type code picks the parser that undoes the setter's
                        // formatting, e.g. a double written as "1.5" with the invariant culture is
                        // read back as 1.5.
                        switch (item.TypeCode)
                        {
                            case TypeCode.String:
                                o = text;
                                break;
                            case TypeCode.Char:
                                o = char.Parse(text);
                                break;
                            case TypeCode.Boolean:
                                o = bool.Parse(text);
                                break;
                            case TypeCode.Byte:
                                o = byte.Parse(text);
                                break;
                            case TypeCode.SByte:
                                o = sbyte.Parse(text);
                                break;
                            case TypeCode.Int16:
                                o = Int16.Parse(text);
                                break;
                            case TypeCode.Int32:
                                o = Int32.Parse(text);
                                break;
                            case TypeCode.Int64:
                                o = Int64.Parse(text);
                                break;
                            case TypeCode.UInt16:
                                o = UInt16.Parse(text);
                                break;
                            case TypeCode.UInt32:
                                o = UInt32.Parse(text);
                                break;
                            case TypeCode.UInt64:
                                o = UInt64.Parse(text);
                                break;
                            case TypeCode.Single:
                                o = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                                break;
                            case TypeCode.Double:
                                o = Double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                                break;
                            case TypeCode.Decimal:
                                o = decimal.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                                break;
                            // The setter stores DateTime.ToBinary of the UTC value as a decimal
                            // string; FromBinary restores it and ToLocalTime converts it back to
                            // local time.
                            case TypeCode.DateTime:
                                long ticks = long.Parse(text);
                                o = DateTime.FromBinary(ticks).ToLocalTime();
                                break;
                            // Empty marks a value that was null when set.
                            case TypeCode.Empty:
                                o = null;
                                break;
                            default:
                                // Any code without a parser here, including Object, throws rather
                                // than producing a value.
                                throw new ArgumentException(string.Format(Messages.UnsupportedTypeCode, item.TypeCode.ToString()));
                        }

                        data[++index] = new VersionData(item.Key, o);
                    }

                    foreach (BinaryData item in BinaryData_static)
                    {
                        object o = item.Data;

                        // Serialized separates formatter payloads from byte arrays that were
                        // stored as they are and are returned unchanged.
                        if (item.Serialized)
                        {
                            MemoryStream memoryStream = new MemoryStream((byte[])o);
                            try
                            {
                                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                o = binaryFormatter.Deserialize(memoryStream);
                            }
                            finally
                            {
                                if (memoryStream != null)
                                    memoryStream.Dispose();
                            }
                        }

                        data[++index] = new VersionData(item.Key, o);
                    }
                }

                return data;

            }
            set
            {
                // The given array itself becomes the cache, so later gets return these objects
                // without reparsing the rows.
                data = value;

                if (data != null)
                {
                    foreach (IVersionData item in data)
                    {
                        // Byte arrays are tested first, because their type code is Object and they
                        // would otherwise reach the serialization branch; they are stored raw with
                        // Serialized cleared.
                        if (item.Data is byte[])
                        {
                            BinaryData raw = this.GetBinaryKey(item.Key);
                            raw.Data = item.Data;
                            raw.Serialized = false;
                            continue;
                        }

                        // The text row is fetched or created before the value's type is inspected;
                        // the serializable-object branch deletes it again.
                        TextData td = this.GetTextKey(item.Key);

                        if (item.Data == null)
                        {
                            td.TypeCode = TypeCode.Empty;
                        }
                        else
                        {
                            Type type = item.Data.GetType();
                            TypeCode typeCode = Type.GetTypeCode(type);

                            td.TypeCode = typeCode;

                            switch (typeCode)
                            {
                                case TypeCode.String:
                                case TypeCode.Char:
                                    // Strings and chars are stored as their text; char.Parse in
                                    // the getter expects exactly one character.
                                    td.Data = item.Data.ToString();
                                    break;
                                case TypeCode.Boolean:
                                case TypeCode.Byte:
                                case TypeCode.SByte:
                                case TypeCode.Int16:
                                case TypeCode.Int32:
                                case TypeCode.Int64:
                                case TypeCode.UInt16:
                                case TypeCode.UInt32:
                                case TypeCode.UInt64:
                                    // Integers and booleans use ToString with the current culture,
                                    // and the getter's Parse calls read them back, e.g. true
                                    // becomes "True".
                                    td.Data = item.Data.ToString();
                                    break;
                                case TypeCode.Single:
                                case TypeCode.Double:
                                case TypeCode.Decimal:
                                    // The invariant culture keeps the decimal separator a dot,
                                    // matching the invariant parse in the getter.
                                    td.Data = Convert.ToString(item.Data, System.Globalization.CultureInfo.InvariantCulture);
                                    break;
                                case TypeCode.DateTime:
                                    // Stored as UTC so that the getter's ToLocalTime restores the
                                    // local value; years below 1753 are replaced by
                                    // DateTime.MinValue, so such dates do not come back as set.
                                    DateTime dt = ((System.DateTime)item.Data).ToUniversalTime();
                                    //dates before the SQL minimum year are stored as DateTime.MinValue
                                    if (dt.Year < 1753) dt = DateTime.MinValue;
                                    td.Data = dt.ToBinary().ToString();
                                    break;
                                case TypeCode.Object:
                                    // Object values that are not serializable fall through to
                                    // default and throw, as do other type codes such as DBNull.
                                    if (!type.IsSerializable)
                                        goto default;
                                    MemoryStream memoryStream = new MemoryStream();
                                    try
                                    {
                                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                        binaryFormatter.Serialize(memoryStream, item.Data);


                                        // The payload goes into a binary row flagged Serialized,
                                        // and the text row made for this key is deleted in the
                                        // same transaction so the key lives only in the binary
                                        // row.
                                        BinaryData bd = this.GetBinaryKey(item.Key);
                                        bd.Data = memoryStream.ToArray();
                                        bd.Serialized = true;
                                        ((IOdbClass)this).CurrentTransaction.Delete(td);

                                    }
                                    finally
                                    {
                                        if (memoryStream != null)
                                            memoryStream.Dispose();
                                    }
                                    break;
                                default:
                                    throw new ArgumentException(string.Format(Messages.UnsupportedType, type.FullName));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans the text rows for the key and joins every match to the current transaction so
        /// edits to it are tracked; with duplicate keys, all matches are joined and the last is
        /// returned. With no match, it creates a row parented to this item with the key, through
        /// the transaction and provider.
        /// </summary>
        private TextData GetTextKey(string key)
        {
            TextData result = null;

            IOdbClass thisClass = this;

            Transaction tran = thisClass.CurrentTransaction;

            for (int i = 0; i < this.TextData.Count; i++)
            {
                if (TextData_static[i].Key == key)
                {
                    result = TextData_static[i];
                    tran.Join(result);
                }
            }

            if (result == null)
            {
                result = new TextData();
                result.Parent = this;
                result.Key = key;
                tran.Create(result, thisClass.Provider);
            }

            return result;
        }

        /// <summary>
        /// Same find-or-create by key as GetTextKey, for binary rows: matches are joined to the
        /// current transaction, the last match is returned, and a missing key gets a new row
        /// created with this item as parent.
        /// </summary>
        private BinaryData GetBinaryKey(string key)
        {
            BinaryData result = null;

            IOdbClass thisClass = this;

            Transaction tran = thisClass.CurrentTransaction;

            for (int i = 0; i < this.BinaryData.Count; i++)
            {
                if (BinaryData_static[i].Key == key)
                {
                    result = BinaryData_static[i];
                    tran.Join(result);
                }
            }

            if (result == null)
            {
                result = new BinaryData();

                result.Parent = this;
                result.Key = key;

                tran.Create(result, thisClass.Provider);
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Deletes every text and binary child row through the current transaction, looping over a
        /// copied list rather than over the collection the deletions act on.
        /// </summary>
        public void DeleteObject()
        {

            Transaction tran = ((IOdbClass)this).CurrentTransaction;

            if (this.TextData.Count > 0)
            {
                List<TextData> list = new List<TextData>(this.TextData_static);
                foreach (TextData item in list)
                    tran.Delete(item);
            }

            if (this.BinaryData.Count > 0)
            {
                List<BinaryData> list = new List<BinaryData>(this.BinaryData_static);
                foreach (BinaryData item in list)
                    tran.Delete(item);
            }

        }

        /// <summary>
        /// Creation marks the item as locked and records the current user as modifier.
        /// </summary>
        public void CreateObject(OdbDataProvider provider)
        {
            this.Locked = true;
            Modifier = Util.GetCurrentUserName();
        }

        /// <summary>
        /// Verification refreshes the modifier to the current user.
        /// </summary>
        public void VerifyObject()
        {
            Modifier = Util.GetCurrentUserName();
        }

    }
}
