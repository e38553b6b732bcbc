#pragma warning disable CS0618 // Suppress obsolete warnings within generated code
using System;
using System.Linq.Expressions;
using BLite.Core.Query;
using BLite.Bson;
using Lorrenix.Infrastructure.Help;

namespace Lorrenix.Infrastructure.Help.Filters
{
    /// <summary>Schema-generated query filter extensions for GuideDocument.</summary>
    public static class GuideDocumentFilter
    {
        /// <summary>Creates an equality filter on the 'title' field.</summary>
        public static BsonReaderPredicate TitleEq(string v) => BsonPredicateBuilder.Eq("title", v);

        /// <summary>Creates a substring-search filter on the string field 'title'.</summary>
        public static BsonReaderPredicate TitleContains(string v) => BsonPredicateBuilder.Contains("title", v);

        /// <summary>Creates a prefix filter on the string field 'title'.</summary>
        public static BsonReaderPredicate TitleStartsWith(string v) => BsonPredicateBuilder.StartsWith("title", v);

        /// <summary>Creates a suffix filter on the string field 'title'.</summary>
        public static BsonReaderPredicate TitleEndsWith(string v) => BsonPredicateBuilder.EndsWith("title", v);

        /// <summary>Creates a null-check filter on the field 'title'.</summary>
        public static BsonReaderPredicate TitleIsNull() => BsonPredicateBuilder.IsNull("title");

        /// <summary>Creates a not-null filter on the field 'title'.</summary>
        public static BsonReaderPredicate TitleIsNotNull() => BsonPredicateBuilder.IsNotNull("title");

        /// <summary>Creates an equality filter on the 'markdown' field.</summary>
        public static BsonReaderPredicate MarkdownEq(string v) => BsonPredicateBuilder.Eq("markdown", v);

        /// <summary>Creates a substring-search filter on the string field 'markdown'.</summary>
        public static BsonReaderPredicate MarkdownContains(string v) => BsonPredicateBuilder.Contains("markdown", v);

        /// <summary>Creates a prefix filter on the string field 'markdown'.</summary>
        public static BsonReaderPredicate MarkdownStartsWith(string v) => BsonPredicateBuilder.StartsWith("markdown", v);

        /// <summary>Creates a suffix filter on the string field 'markdown'.</summary>
        public static BsonReaderPredicate MarkdownEndsWith(string v) => BsonPredicateBuilder.EndsWith("markdown", v);

        /// <summary>Creates a null-check filter on the field 'markdown'.</summary>
        public static BsonReaderPredicate MarkdownIsNull() => BsonPredicateBuilder.IsNull("markdown");

        /// <summary>Creates a not-null filter on the field 'markdown'.</summary>
        public static BsonReaderPredicate MarkdownIsNotNull() => BsonPredicateBuilder.IsNotNull("markdown");
    }
}
