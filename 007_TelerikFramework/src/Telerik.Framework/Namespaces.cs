// Namespaces of the framework that files of the parts import and that hold no type of their own.
namespace Telerik.Configuration { }
namespace Telerik.Framework { }
namespace Telerik.Framework.Web { }
namespace Telerik.Framework.Packaging { }
namespace Telerik.Framework.Xml { }
namespace Telerik.Framework.Templates { }
namespace Telerik.Framework.Templates.Extensions { }
namespace Telerik.Framework.Design.ImageEditors { }
namespace Telerik.Web.Design { }
