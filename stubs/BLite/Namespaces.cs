// Stands in for the BLite library: namespaces the project imports without using any of their types.
namespace BLite.Core.CDC { public static class CdcNamespace; }
namespace BLite.Core.Catalog { public static class CatalogNamespace; }
namespace BLite.Core.CodeGen { public static class CodeGenNamespace; }
namespace BLite.Core.Collections.Internal { public static class CollectionsInternalNamespace; }
namespace BLite.Core.PageManagement { public static class PageManagementNamespace; }
namespace BLite.Core.Schema { public static class SchemaNamespace; }
namespace BLite.Core.Text { public static class TextNamespace; }
namespace BLite.Core.Storage.Internal { public static class StorageInternalNamespace; }
namespace BLite.Core.Storage.ChangeTracking { public static class ChangeTrackingNamespace; }
namespace BLite.Core.Query.Filter { public static class FilterNamespace; }
namespace BLite.Core.Query.Fluent { public static class FluentNamespace; }
namespace BLite.Core.Query.Converters { public static class ConvertersNamespace; }
namespace BLite.Core.Query.Analysis { public static class AnalysisNamespace; }
namespace BLite.Core.Query.Optimization { public static class OptimizationNamespace; }
namespace BLite.Core.Query.Planning { public static class PlanningNamespace; }
