/*
 * Wraps the loading of HtmlAttribute rows through the sf_GetHtmlAttributes procedure.
 * HtmlAttributes is the typed result set, and HtmlAttributes_TB points its toolbox item at that
 * type. HtmlAttributes_WB is the web-bound query, and it creates each row object as an
 * HtmlAttribute.
 */
using System;
using System.Data.SqlClient;
using System.ComponentModel;
using Norrinex.ORMapper.Base;
using Norrinex.ORMapper.Base.Designer;
using Norrinex.ORMapper.WebBinding;
using Norrinex.ORMapper.WebBinding.Design;
using System.Web.UI;

namespace Telerik.Cms
{
	[QueryProcedure("HtmlAttributes", WebBinder = true, ProcedureName="sf_GetHtmlAttributes")]
	[ToolboxItem(false)]// HtmlAttributes
	public class HtmlAttributes : QueryProcedure<HtmlAttribute>
	{
		#region standard odef operations
		public HtmlAttributes()
		{
		}
		#endregion //standard odef operations

		#region IOdef method overloads
		protected override void nn_SaveQueryData(OdbQuerySerialization serInfo)
		{
			base.nn_SaveQueryData(serInfo); //Let base class save database sync information
		}
		#endregion //IOdef method overloads		

		#region static members

		/// <summary>
		/// Builds an empty query and fills it with every row the procedure returns.
		/// </summary>
		public static HtmlAttributes GetResults()
		{
			HtmlAttributes results = new HtmlAttributes();
			results.LoadAll();
			return results;
		}
		#endregion //static members
	}
	
	[ToolboxItem(typeof(QueryToolBoxItem))]
	public class HtmlAttributes_TB : Query
	{
		#region standard odef operations
		public override Type ActualType()
		{
			return typeof(HtmlAttributes);
		}
		#endregion //standard odef operations
	}

	[ToolboxData("<{0}:HtmlAttributes_WB runat=server></{0}:HtmlAttributes_WB>")]
	[Designer(typeof(WebQueryDesigner), typeof(System.ComponentModel.Design.IDesigner))]
	public class HtmlAttributes_WB : WebQuery
	{
		#region member properties
		/// <summary>
		/// Typed view over BaseQuery; the getter's cast throws InvalidCastException if BaseQuery
		/// holds another query type.
		/// </summary>
		[Browsable(false)]
		public new HtmlAttributes Query
		{
#pragma warning disable 108
			get { return (HtmlAttributes)this.BaseQuery; }
			set { this.BaseQuery = value; }
			#pragma warning restore 108
		}
		#endregion //member properties

		/// <summary>
		/// Returns a new blank HtmlAttribute on each call.
		/// </summary>
		protected override IOdbView CreateInstance()
		{
			return new HtmlAttribute();
		}
	}
}
