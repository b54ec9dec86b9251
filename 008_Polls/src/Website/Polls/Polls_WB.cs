/*
 * Declares the web-binding component and the query types for polls, built on an OR-mapper base
 * library. Polls_WB is a web query component that exposes its base query typed as Polls and
 * creates Poll instances. GetAllPolls, GetArchivePolls and GetRights are query classes, each tied
 * by attribute to a named procedure and holding one filter value, which nn_SaveQueryData writes
 * after the base class's data. Each _TB class is a toolbox entry that reports, through ActualType,
 * the query class it stands for.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using Telerik.Security;

namespace Telerik.Polls{
    [Designer(typeof(Norrinex.ORMapper.WebBinding.Design.WebQueryDesigner), typeof(IDesigner))]
    [ToolboxData("<{0}:Polls_WB runat=server></{0}:Polls_WB>")]
    public class Polls_WB : Norrinex.ORMapper.WebBinding.WebQuery
    {

        [Browsable(false)]
        public Polls Query
		{
			get
			{
				// The explicit cast throws if BaseQuery holds a query of another type; a null
				// passes through as null.
				return (Polls) this.BaseQuery;
			}
			set
			{
				this.BaseQuery = value;
			}

		}

        /// <summary>
        /// Factory for the objects this component binds: it returns a new Poll, so Poll must
        /// implement IOdbView for this to compile.
        /// </summary>
        protected override Norrinex.ORMapper.Base.IOdbView CreateInstance()
        {
            return new Poll();
        }
    }



		[System.ComponentModel.ToolboxItem(false)]
        [Norrinex.ORMapper.Base.QueryProcedure("GetAllPolls",ProcedureName="sf_Polls_GetAllPolls")] 
		public class GetAllPolls : Norrinex.ORMapper.Base.QueryProcedure<Poll>
		{		
			private int _fld__Activated;
			/// <summary>
			/// The condition compares Activated with lower-or-equal. It is marked Optional, unlike
			/// the Archive and Application conditions below.
			/// </summary>
			[Norrinex.ORMapper.Base.QueryCondition(Norrinex.ORMapper.Base.QueryCondition.LowerOrEqualThan, ConditionField = "Activated", Optional=true)]
			[Norrinex.ORMapper.Base.IntegerValue()]
			public virtual int Activated
			{
				get{ return _fld__Activated; }
				set{ _fld__Activated = value; }
			}


			protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo)
			{
				base.nn_SaveQueryData(serInfo);
				// The same converted value is passed for both value arguments of SetValue, and int
				// is given as its declared type.
				serInfo.SetValue("Activated",this,Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(_fld__Activated),Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(_fld__Activated),typeof(int)); 
			}


            /// <summary>
            /// Shortcut that builds, filters and loads in one call. For example, GetResults(1) sets
            /// Activated to 1, runs LoadAll and returns the query with its results loaded.
            /// </summary>
            static public GetAllPolls GetResults(int p__Activated)
            {
			    GetAllPolls qu = new GetAllPolls();
				qu.Activated = p__Activated;
			    qu.LoadAll();
			    return qu;
            }
		}

        [System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
		public class GetAllPolls_TB : Norrinex.ORMapper.Base.Designer.Query
		{
			/// <summary>
			/// Tells the designer which query class this toolbox entry creates.
			/// </summary>
			public override Type ActualType()
			{
				return typeof(Telerik.Polls.GetAllPolls);
			}		
		}




		[System.ComponentModel.ToolboxItem(false)]
        [Norrinex.ORMapper.Base.QueryProcedure("GetArchivePolls",ProcedureName="sf_Polls_GetArchivePolls")] 
		public class GetArchivePolls : Norrinex.ORMapper.Base.QueryProcedure<Poll>
		{		
			private int _fld__Archive;
			/// <summary>
			/// This is a required lower-or-equal condition on the Archive field.
			/// </summary>
			[Norrinex.ORMapper.Base.QueryCondition(Norrinex.ORMapper.Base.QueryCondition.LowerOrEqualThan, ConditionField = "Archive")]
			[Norrinex.ORMapper.Base.IntegerValue()]
			public virtual int Archive
			{
				get{ return _fld__Archive; }
				set{ _fld__Archive = value; }
			}


			protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo)
			{
				base.nn_SaveQueryData(serInfo);
				serInfo.SetValue("Archive",this,Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(_fld__Archive),Norrinex.ORMapper.Base.IntegerValueAttribute.ValueToDS(_fld__Archive),typeof(int)); 
			}


            /// <summary>
            /// This follows the same steps as GetAllPolls.GetResults, filtering on Archive instead.
            /// </summary>
            static public GetArchivePolls GetResults(int p__Archive)
            {
			    GetArchivePolls qu = new GetArchivePolls();
				qu.Archive = p__Archive;
			    qu.LoadAll();
			    return qu;
            }
		}

        [System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
		public class GetArchivePolls_TB : Norrinex.ORMapper.Base.Designer.Query
		{
			public override Type ActualType()
			{
				return typeof(Telerik.Polls.GetArchivePolls);
			}		
		}




		[System.ComponentModel.ToolboxItem(false)]
        [Norrinex.ORMapper.Base.QueryProcedure("GetRights",ProcedureName="sf_Polls_GetRights")] 
		public class GetRights : Norrinex.ORMapper.Base.QueryProcedure<PollsRights>
		{		
			private string _fld__Application;
			[Norrinex.ORMapper.Base.QueryCondition(Norrinex.ORMapper.Base.QueryCondition.LowerOrEqualThan, ConditionField = "Application")]
			[Norrinex.ORMapper.Base.StringValue(Length=50)]
			public virtual string Application
			{
				get{ return _fld__Application; }
				set{ _fld__Application = value; }
			}


			protected override void nn_SaveQueryData(Norrinex.ORMapper.Base.OdbQuerySerialization serInfo)
			{
				base.nn_SaveQueryData(serInfo);
				// The string is written as is, without the ValueToDS conversion used for the
				// integer fields. With no GetResults here, callers set Application and load the
				// query themselves.
				serInfo.SetValue("Application",this,_fld__Application,typeof(string)); 
			}


		}

        [System.ComponentModel.ToolboxItem(typeof(Norrinex.ORMapper.Base.Designer.QueryToolBoxItem))]
		public class GetRights_TB : Norrinex.ORMapper.Base.Designer.Query
		{
			public override Type ActualType()
			{
				return typeof(Telerik.Polls.GetRights);
			}		
		}

}
