/*
 * Maps rows of sf_CmsTextContent, adding one string column, Content, to what CmsContentBase
 * already handles. Each override calls its base first and then deals with Content. Content is kept
 * as a current copy and an original copy, and undo and commit move values between the two.
 */
using System;
using System.Data.SqlClient;
using Norrinex.ORMapper.Base;

namespace Telerik.Cms.Engine.PersistentObjects 
{
	#region TextContent class

	[NObjectAttribute(TableName="sf_CmsTextContent")]  
	public class TextContent : CmsContentBase, IContent
	{
		private string _fld__Content;
		/// <summary>
		/// Holds the last loaded or committed value; saving passes it alongside _fld__Content.
		/// </summary>
		private string _org__Content;    
    
		public TextContent() 
		{ 
			OdbClassHelper.ContructClass(this);
		}
    
		[StringValueAttribute()] 
		public virtual string Content
		{
			get 
			{
				return _fld__Content;
			}
			set 
			{
				OdbClassHelper.CheckAssign(this, "Content", _fld__Content, value);
				_fld__Content = value;
				FirePropertyChanged(@"Content");
			}
		}
    
		protected override void nn_LoadDSData(OdbSerializationLoad serInfo)
		{
			base.nn_LoadDSData(serInfo);
			_fld__Content = (string)serInfo.GetValue("Content", false);
			// The false read fills the current field and the true read fills the original one.
			_org__Content = (string)serInfo.GetValue("Content", true);
		}
    
		protected override void nn_LoadedDSData(GroupLoader loader)
		{
			base.nn_LoadedDSData(loader);
		}
    
		protected override void nn_SaveDSData(OdbSerializationSave serInfo)
		{
			base.nn_SaveDSData(serInfo);
			serInfo.SetValue("Content", this, _fld__Content, _org__Content, typeof(System.String));
		}
    
		protected override void nn_DeleteObject()
		{
			base.nn_DeleteObject();
		}
    
		protected override void nn_verifyData()
		{
			base.nn_verifyData();
			if (Content != null) {            
			}
		}
    
		protected override void nn_undo()
		{
			base.nn_undo();
			// Undo drops unsaved edits by copying the original back, and commit below does the
			// reverse.
			_fld__Content = _org__Content;
		}
    
		protected override void nn_committed()
		{
			base.nn_committed();
			_org__Content = _fld__Content;
		}
    
		protected override ObKey nn_GetForeignKey(int index)
		{
			return base.nn_GetForeignKey(index);
		}
    
		protected override ObKey nn_GetForeignKey(Type keyType)
		{
			return base.nn_GetForeignKey(keyType);
		}
    
		protected override object Value 
		{
			get 
			{
				return Content;
			}
			set 
			{
				// Exposes Content to CmsContentBase as an object; any non-string value makes this
				// cast throw InvalidCastException.
				Content = (string)value;
			}
		}
	}
    
  #endregion  
}
