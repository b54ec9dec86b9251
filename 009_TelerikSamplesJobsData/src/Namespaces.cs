// Namespaces that files of the jobs sample import and that hold no type of their own.
namespace Norrinex.ORMapper.WebBinding.WebControls { }
namespace Norrinex.ORMapper.FieldFormatter { }
