using System;

using Norrinex.ORMapper.Base.Generator;

using Norrinex.ORMapper.Exceptions;

namespace Norrinex.ORMapper.Base.FieldValueTypes
{
	public class RemovedValueAttribute : FieldValueAttribute
	{
		public RemovedValueAttribute() {}

		#region FiedValue abatracts

		public override Type GetPersistType() {
			return typeof(void);
		}

		public override PropertyGenerator PropertyGenerator() {
			return new RemovedPropertyGenerator(this);
		}

		#endregion FiedValue abatracts

		/// <summary>
		/// Do not use. Internal method.
		/// </summary>
		/// <exception cref="SequenceException">Always throws a SequenceException with the errRemovedValue message.</exception>
		public static DBNull GetRemovedValue()
		{
			throw new SequenceException(FV_Errors.errRemovedValue); 
		}
  		
		/// <summary>
		/// Sets a removed value. Property will be ignored when saving or altering..
		/// </summary>
		/// <exception cref="SequenceException">Always throws a SequenceException with the errRemovedValue message.</exception>
		public static void SetRemovedValue()
		{
			throw new SequenceException(FV_Errors.errRemovedValue); 
		}

		#region PROTECTED RESOURCES

		protected class RemovedPropertyGenerator : PropertyGenerator
		{
			public RemovedPropertyGenerator(RemovedValueAttribute rvAttr) : base(rvAttr)
			{
			}

			public override void InitializePhase(GeneratorPhase phase, IGenerateReport report)
			{
				if (phase is DefinePropertyPhase) 
				{
					this.GenProperty((DefinePropertyPhase) phase);
					return;
				}
				else if (phase is DefineViewLoad) 
				{
					return; // Does nothing
				} 
				else if (phase is DefineCopyState) 
				{
					return;
				} 
				else if (phase is DefineViewSave) 
				{
					return;
				}
				// Called base to allow commands and verify method to be done
				base.InitializePhase (phase, report);
			}

			protected void GenProperty(DefinePropertyPhase dvp)
			{
				// Defines a type. This is maintaned for protocol and type integrity.
				prop = new System.CodeDom.CodeMemberProperty();
				dvp.TypeDeclaration.Members.Add(prop);
				prop.Name = this.MakeName(null);
				prop.Type = new System.CodeDom.CodeTypeReference(typeof(DBNull));
				this.GenAttributes(dvp);
				prop.Attributes = memberAttr;

				prop.GetStatements.Add(new System.CodeDom.CodeMethodReturnStatement(
					new System.CodeDom.CodeMethodInvokeExpression(
					new System.CodeDom.CodeTypeReferenceExpression(typeof(RemovedValueAttribute)), "GetRemovedValue")
					));

				prop.SetStatements.Add(
					new System.CodeDom.CodeMethodInvokeExpression(
					new System.CodeDom.CodeTypeReferenceExpression(typeof(RemovedValueAttribute)), "SetRemovedValue")
					);
			}
		}

		#endregion PROTECTED RESOURCES
	}
}
