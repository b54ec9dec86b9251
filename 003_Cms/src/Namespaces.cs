// Namespaces that files of the CMS import and that hold no type of their own (or, for
// Telerik.Cms.Engine, none in the parts built so far).
namespace Norrinex.ORMapper.Application { }
namespace Norrinex.ORMapper.QueryClasses { }
namespace Norrinex.ORMapper.QueryClasses.Conditions { }
namespace Norrinex.ORMapper.Data { }
namespace Norrinex.ORMapper.Common { }
namespace Norrinex.ORMapper.Enums { }
namespace Norrinex.ORMapper.Design { }
namespace Norrinex.ORMapper.Base.Serialization { }
namespace Norrinex.ORMapper.Base.Reflection { }
namespace Norrinex.ORMapper.Base.Collections { }
namespace Norrinex.Global.GlobalProperties { }
namespace Norrinex.Engine { }
namespace Telerik.Cms.Engine { }
namespace Telerik.Cms.UI { }
namespace Telerik.Cms.Permissions { }
namespace Telerik.Cms.Modules { }
namespace Telerik.Cms.Collections { }
namespace Telerik.Cms.Web.UI.Utility { }
namespace Telerik.Sitefinity.Web.UI { }
namespace Telerik.Sitefinity.Data.ContentLinks { }
namespace Telerik.Security.Principals { }
namespace Norrinex.ORMapper.QueryClasses.Conditions2 { }
