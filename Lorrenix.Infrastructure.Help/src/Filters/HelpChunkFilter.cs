#pragma warning disable CS0618 // Suppress obsolete warnings within generated code
using System;
using System.Linq.Expressions;
using BLite.Core.Query;
using BLite.Bson;
using Lorrenix.Infrastructure.Help;

namespace Lorrenix.Infrastructure.Help.Filters
{
    /// <summary>Schema-generated query filter extensions for HelpChunk.</summary>
    public static class HelpChunkFilter
    {
        /// <summary>Creates an equality filter on the 'section' field.</summary>
        public static BsonReaderPredicate SectionEq(string v) => BsonPredicateBuilder.Eq("section", v);

        /// <summary>Creates a substring-search filter on the string field 'section'.</summary>
        public static BsonReaderPredicate SectionContains(string v) => BsonPredicateBuilder.Contains("section", v);

        /// <summary>Creates a prefix filter on the string field 'section'.</summary>
        public static BsonReaderPredicate SectionStartsWith(string v) => BsonPredicateBuilder.StartsWith("section", v);

        /// <summary>Creates a suffix filter on the string field 'section'.</summary>
        public static BsonReaderPredicate SectionEndsWith(string v) => BsonPredicateBuilder.EndsWith("section", v);

        /// <summary>Creates a null-check filter on the field 'section'.</summary>
        public static BsonReaderPredicate SectionIsNull() => BsonPredicateBuilder.IsNull("section");

        /// <summary>Creates a not-null filter on the field 'section'.</summary>
        public static BsonReaderPredicate SectionIsNotNull() => BsonPredicateBuilder.IsNotNull("section");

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

        /// <summary>Creates an equality filter on the 'sourcefile' field.</summary>
        public static BsonReaderPredicate SourceFileEq(string v) => BsonPredicateBuilder.Eq("sourcefile", v);

        /// <summary>Creates a substring-search filter on the string field 'sourcefile'.</summary>
        public static BsonReaderPredicate SourceFileContains(string v) => BsonPredicateBuilder.Contains("sourcefile", v);

        /// <summary>Creates a prefix filter on the string field 'sourcefile'.</summary>
        public static BsonReaderPredicate SourceFileStartsWith(string v) => BsonPredicateBuilder.StartsWith("sourcefile", v);

        /// <summary>Creates a suffix filter on the string field 'sourcefile'.</summary>
        public static BsonReaderPredicate SourceFileEndsWith(string v) => BsonPredicateBuilder.EndsWith("sourcefile", v);

        /// <summary>Creates a null-check filter on the field 'sourcefile'.</summary>
        public static BsonReaderPredicate SourceFileIsNull() => BsonPredicateBuilder.IsNull("sourcefile");

        /// <summary>Creates a not-null filter on the field 'sourcefile'.</summary>
        public static BsonReaderPredicate SourceFileIsNotNull() => BsonPredicateBuilder.IsNotNull("sourcefile");

        /// <summary>Creates an equality filter on the 'anchor' field.</summary>
        public static BsonReaderPredicate AnchorEq(string v) => BsonPredicateBuilder.Eq("anchor", v);

        /// <summary>Creates a substring-search filter on the string field 'anchor'.</summary>
        public static BsonReaderPredicate AnchorContains(string v) => BsonPredicateBuilder.Contains("anchor", v);

        /// <summary>Creates a prefix filter on the string field 'anchor'.</summary>
        public static BsonReaderPredicate AnchorStartsWith(string v) => BsonPredicateBuilder.StartsWith("anchor", v);

        /// <summary>Creates a suffix filter on the string field 'anchor'.</summary>
        public static BsonReaderPredicate AnchorEndsWith(string v) => BsonPredicateBuilder.EndsWith("anchor", v);

        /// <summary>Creates a null-check filter on the field 'anchor'.</summary>
        public static BsonReaderPredicate AnchorIsNull() => BsonPredicateBuilder.IsNull("anchor");

        /// <summary>Creates a not-null filter on the field 'anchor'.</summary>
        public static BsonReaderPredicate AnchorIsNotNull() => BsonPredicateBuilder.IsNotNull("anchor");

        /// <summary>Creates an equality filter on the 'content' field.</summary>
        public static BsonReaderPredicate ContentEq(string v) => BsonPredicateBuilder.Eq("content", v);

        /// <summary>Creates a substring-search filter on the string field 'content'.</summary>
        public static BsonReaderPredicate ContentContains(string v) => BsonPredicateBuilder.Contains("content", v);

        /// <summary>Creates a prefix filter on the string field 'content'.</summary>
        public static BsonReaderPredicate ContentStartsWith(string v) => BsonPredicateBuilder.StartsWith("content", v);

        /// <summary>Creates a suffix filter on the string field 'content'.</summary>
        public static BsonReaderPredicate ContentEndsWith(string v) => BsonPredicateBuilder.EndsWith("content", v);

        /// <summary>Creates a null-check filter on the field 'content'.</summary>
        public static BsonReaderPredicate ContentIsNull() => BsonPredicateBuilder.IsNull("content");

        /// <summary>Creates a not-null filter on the field 'content'.</summary>
        public static BsonReaderPredicate ContentIsNotNull() => BsonPredicateBuilder.IsNotNull("content");
    }
}
