// Namespaces that files of the versioning part import and that hold no type of their own.
namespace Telerik.Versioning.Providers { }
namespace Norrinex.ORMapper.Impl { }
