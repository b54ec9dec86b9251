using Norrinex.ORMapper.Collection;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Specifies how relations between objects are enforced.
	/// </summary>

	public enum ConstraintModes 
	{
		/// <summary>
		/// No relations supported
		/// </summary>
		None,
		/// <summary>
		/// Deleting is restricted while child objects refer to this object
		/// </summary>
		Restrict, 
		/// <summary>
		/// Referenced objects are deleted along with this object
		/// </summary>
		Cascade,	
		/// <summary>
		/// Foreign keys are automatically assigned the value named after the key class name
		/// and <see cref="Cascade"/> is used
		/// </summary>
		AutoCascade,

		// The names other files use for the same modes
		NoConstraint = None,
		OnNoConstraint = None,
		Ignore = None,
		Undefined = None,
		Default = None,
		RelationDefined = None,
		Restricted = Restrict};
}
