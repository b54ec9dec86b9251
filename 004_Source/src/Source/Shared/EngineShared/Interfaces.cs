/*
 * Declares contracts for content items and their keyed metadata. IMetaInfo describes a field's
 * type, caption, default and flags. IMetaData adds the owning content ID and a value.
 * IMetaSearchInfo describes a search on one field.
 */
using System;
using System.Dynamic;

namespace Telerik.Cms.Engine
{
    public interface IMetaInfo
    {
        MetaValueTypes ValueType { get; }
        string Key { get; }
        string Caption { get; }
        Object DefaultValue { get; }
        bool Visible { get; }
        bool Sortable { get; }
        bool Searchable { get; }
        bool Mandatory { get; }
    }

    public interface IMetaSearchInfo
    {
        MetaValueTypes ValueType { get; }
        string Key { get; }
        Object From { get; }
        Object To { get; }
        SearchCondition Condition { get; }
        /// <summary>
        /// This is a second condition next to Condition, so the From and To values can each be
        /// given their own comparison.
        /// </summary>
        SearchCondition ToCondition { get; }
        JoinType JoinType { get; }
    }

    public interface IMetaData : IMetaInfo
    {
        Guid ContentID { get; set; }
        object Value { get; set; }
    }

    public interface IContent
    {
        Guid ID { get; set; }
        string MimeType { get; set; }
        Object Content { get; set; }
        string ProviderName { get; }
        object GetMetaData(string key);
        void SetMetaData(string key, object value);
    }
}
