// Namespaces that files of the mapper import and that hold no type of their own.
namespace Norrinex.ORMapper.Recovery { }
namespace Norrinex.ORMapper.QueryLanguage { }
namespace Norrinex.ORMapper.ObjectMapper { }
namespace Norrinex.ORMapper.WinFormsUI { }
namespace Norrinex.ORMapper.Loading { }
namespace Norrinex.ORMapper.Wrapper { }
namespace Norrinex.ORMapper.Odb { }
namespace Norrinex.ORMapper.Remoting { }
namespace Norrinex.ORMapper.Designer { }
namespace Norrinex.ORMapper.Base.Load { }
namespace Norrinex.ORMapper.Base.Sequence { }
