using System;
using System.Reflection;
using Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Called at verify time for the type annotation
	/// </summary>
	public interface IVerifyClassAttribute
	{
		void VerifyAttribute(Type boundToClass, IVerifyReport report);
	}

	/// <summary>
	/// Called at verify time for the property annotation
	/// </summary>
	public interface IVerifyPropertyAttribute
	{
		void VerifyAttribute(PropertyInfo boundToProperty, IVerifyReport report);
	}

	/// <summary>
	/// Reported for the verification items - typically errors
	/// </summary>
	public interface IVerifyReport
	{
		void ReportError(object self, string error);
		void ReportWarning(object self, string error);
	}

}
