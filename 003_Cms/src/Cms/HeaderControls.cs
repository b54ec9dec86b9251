/*
 * Wraps the loading of HeaderControl rows through the sf_GetHeaderControls procedure.
 * HeaderControls is the typed result set, and HeaderControls_TB points its toolbox item at that
 * type. HeaderControls_WB is the web-bound query, and it creates each row object as a
 * HeaderControl.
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
	[QueryProcedure("HeaderControls", WebBinder = true, ProcedureName="sf_GetHeaderControls")]
	[ToolboxItem(false)]// HeaderControls
	public class HeaderControls : QueryProcedure<HeaderControl>
	{
		#region standard odef operations
		public HeaderControls()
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
		public static HeaderControls GetResults()
		{
			HeaderControls results = new HeaderControls();
			results.LoadAll();
			return results;
		}
		#endregion //static members
	}
	
	[ToolboxItem(typeof(QueryToolBoxItem))]
	public class HeaderControls_TB : Query
	{
		#region standard odef operations
		public override Type ActualType()
		{
			return typeof(HeaderControls);
		}
		#endregion //standard odef operations
	}

	[ToolboxData("<{0}:HeaderControls_WB runat=server></{0}:HeaderControls_WB>")]
	[Designer(typeof(WebQueryDesigner), typeof(System.ComponentModel.Design.IDesigner))]
	public class HeaderControls_WB : WebQuery
	{
		#region member properties
		/// <summary>
		/// Typed view over BaseQuery; the getter's cast throws InvalidCastException if BaseQuery
		/// holds another query type.
		/// </summary>
		[Browsable(false)]
		public new HeaderControls Query
		{
#pragma warning disable 108
			get { return (HeaderControls)this.BaseQuery; }
			set { this.BaseQuery = value; }
			#pragma warning restore 108
		}
		#endregion //member properties

		/// <summary>
		/// Returns a new blank HeaderControl on each call.
		/// </summary>
		protected override IOdbView CreateInstance()
		{
			return new HeaderControl();
		}
	}
}
