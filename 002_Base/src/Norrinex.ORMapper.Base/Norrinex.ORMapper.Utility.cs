using System;
using System.Reflection;
using System.Collections.Generic;
using Norrinex.ORMapper.Collection;

namespace Norrinex.ORMapper.Base
{
	/// <summary>
	/// Utility class to verify that all mandatory links have been present.
	/// </summary>
	public class VerifyAssembly: IVerifyReport
	{
		/// <summary>
		/// Describes a single type of error found when scanning explicit mandatory attributes.
		/// </summary>
		public struct ErrorItem 
		{
			public object RelatesTo;
			public string Text;
			public ErrorItem(object relatesTo, string text)
			{
				this.RelatesTo = relatesTo;
				this.Text = text;
			}
		}


		private List<ErrorItem> errors;
		private List<ErrorItem> warnings;

		public VerifyAssembly()
		{
			errors = new List<ErrorItem>();
			warnings = new List<ErrorItem>();
		}


		/// <summary>
		/// Scan an assembly to verify that there not missing links.
		/// </summary>
		/// <param name="asm"></param>
		/// <returns></returns>
		public bool Verify(Assembly asm)
		{
			// GetTypes throws ReflectionTypeLoadException if any type in the assembly fails to
			// load.
			foreach(Type definedType in asm.GetTypes()) {
				object[] attributes = definedType.GetCustomAttributes(true);
				foreach(Attribute attr in attributes) {
					if (attr is IVerifyClassAttribute) {
						((IVerifyClassAttribute)attr).VerifyAttribute(definedType, this);
					}
				}
				// Non-public and static properties are scanned too.
				foreach(PropertyInfo propertyInfo in definedType.GetProperties(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static)) {
					attributes = propertyInfo.GetCustomAttributes(true);
					foreach(Attribute attr in attributes) {
						// Init runs before verification, so an attribute that is both kinds is
						// initialized before it verifies.
						if (attr is FieldValueAttribute) {
							((FieldValueAttribute)attr).Init(propertyInfo);
						}
						if (attr is IVerifyPropertyAttribute) {
							((IVerifyPropertyAttribute)attr).VerifyAttribute(propertyInfo, this);
						}
					}
				}
			}

			// Only errors decide the result; warnings never fail it. Neither list is cleared, so
			// errors from an earlier call keep later calls returning false.
			return errors.Count == 0;
		}


		/// <summary>
		/// Get collection of errors found in first pass.
		/// </summary>
		public List<ErrorItem> Errors {
			get {
				return errors;
			}
		}

		/// <summary>
		/// Get collection of reported warnings.
		/// </summary>
		public List<ErrorItem> Warnings {
			get {
				return warnings;
			}
		}



		#region IVerifyReport Members

		public void ReportError(object self, string error)
		{
			errors.Add(new ErrorItem(self, error));
		}

		public void ReportWarning(object self, string warning)
		{
			warnings.Add(new ErrorItem(self, warning));
		}

		#endregion
	}
}
