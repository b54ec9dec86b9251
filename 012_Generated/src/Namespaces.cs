// Namespaces that the generated files of the workflow import and that hold no type of their own.
namespace Norrinex.Base.Generator { }
