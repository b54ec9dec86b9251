using System;
using System.ComponentModel;
using Telerik.Polls.Resources;

namespace Telerik.Polls.WebControls
{
	/// <summary>
	/// A property's description, read from the polls' messages by its key.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class WebSysDescriptionAttribute : DescriptionAttribute
	{
		internal WebSysDescriptionAttribute(string key) : base(Messages.ResourceManager.GetString(key) ?? key) { }

		public override object TypeId
		{
			get { return typeof(DescriptionAttribute); }
		}
	}
}
