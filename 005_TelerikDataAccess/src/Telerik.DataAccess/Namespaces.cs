// Namespaces that the 005 query files import and that hold no types. A namespace declared only in
// another assembly is invisible to a using directive, so they are declared in this assembly.
namespace Norrinex.ORMapper.Base.Join { }
namespace Norrinex.ORMapper.Base.Procedures { }
