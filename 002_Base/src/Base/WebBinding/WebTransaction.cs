/*
 * Keeps a Transaction alive across ASP.NET postbacks: the control renders nothing, creates its
 * transaction and data provider on first use, and stores the transaction's objects in control
 * state as a serialized string. SaveControlState serializes through SerializeState, and
 * LoadControlState rebuilds through DeserializeState, which loads the objects back into this
 * control's transaction. TransCtrlConverter offers the IDs of the page's WebTransaction controls
 * at design time.
 */
using System;
using System.Web.UI;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Norrinex.ORMapper.Base;

namespace Norrinex.ORMapper.WebBinding
{
	[ToolboxData("<{0}:WebTransaction runat=server></{0}:WebTransaction>")]
	public class WebTransaction : Control
	{
		/// <summary>
		/// Created lazily by the Transaction property; read it through that property rather than
		/// the field.
		/// </summary>
		protected Transaction tran;
		protected OdbDataProvider nn_provider;
		protected object nn_loadContext;

		/// <summary>
		/// Matches the DefaultValue attribute on AutoCommit, so the designer does not persist true.
		/// </summary>
		protected bool nn_autoCommit = true;

		public WebTransaction()
		{
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public Transaction Transaction
		{
			get 
			{ 
				if (tran == null)
					tran = new Transaction();
				return tran; 
			}
		}

		[Category("Norrinex")]
		[Description("If set, commits the databound operations instantly")]
		[DefaultValue(true)]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public bool AutoCommit
		{
			get { return nn_autoCommit; }
			set { nn_autoCommit = value; }
		}

		public object LoadContext
		{
			get { return nn_loadContext; }
			set { nn_loadContext = value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public OdbDataProvider Provider
		{
			get
			{
				// Falls back to the provider looked up with an empty name when none was assigned.
				if (nn_provider == null)
					nn_provider = OdbDataProvider.GetProvider("");
				return nn_provider;
			}
			set { nn_provider = value; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Without this registration the page never calls SaveControlState or LoadControlState.
			Page.RegisterRequiresControlState(this);
		}

		protected override object SaveControlState()
		{
			// An inactive transaction stores null, and LoadControlState then restores nothing.
			if (!Transaction.IsActive)
				return null;
			return SerializeState(Transaction, this);
		}

		protected override void LoadControlState(object savedState)
		{
			if (savedState == null)
				return;
			DeserializeState(savedState, this);
		}

		public static WebTransaction FindWebTransactionCtrl(ControlCollection controls, string id)
		{
			// Depth-first: a control is tested before its children, so the first match in tree
			// order wins; returns null when no ID matches.
			foreach (Control ctrl in controls)
			{
				WebTransaction transCtrl = ctrl as WebTransaction;
				
				if (transCtrl != null && ctrl.ID == id)
					return transCtrl;
			
				if (ctrl.Controls.Count > 0)
				{
					WebTransaction transCtrl2 = FindWebTransactionCtrl(ctrl.Controls, id);
					if (transCtrl2 != null)
						return transCtrl2;
				}
			}

			return null;
		}

		protected override void Render(HtmlTextWriter writer)
		{
		}

		internal static GroupLoader DeserializeState(object savedState, WebTransaction webTransaction)
		{
			if (savedState == null)
				return new GroupLoader();

			string obj = (string)savedState;
			System.IO.StringReader	stringReader = new System.IO.StringReader(obj);
			// Loaded objects go into the current cache and, through ToTransaction, join this
			// control's transaction.
			GroupLoader retVal = new GroupLoader(webTransaction.Provider, ObDataCache.Current, null);
			if (webTransaction != null)
				retVal.ToTransaction = webTransaction.Transaction;
			retVal.Load(stringReader);
			return retVal;
		}

		internal static string SerializeState(object obj, WebTransaction webTransaction)
		{
			if (obj == null)
				return null;
			GroupSerialize grSave = new GroupSerialize();
			// A transaction adds each of its objects individually; a list or a single view is
			// stored under the name root.
			if (obj is Transaction)
			{
				foreach (IOdbClass iobj in (Transaction)obj)
					grSave.Add(iobj);
			}
			else if (obj is IList)
				grSave.Add("root", (IList)obj);
			else
				grSave.Add("root", (IOdbView)obj);

			System.IO.StringWriter stringWriter = new System.IO.StringWriter();
			grSave.Save(stringWriter);
			return stringWriter.ToString();
		}


	}

	public class TransCtrlConverter : System.ComponentModel.StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// The empty entry allows choosing no transaction; without a context or a control instance
		/// only that entry is offered.
		/// </summary>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			List<string> controlIDs = new List<string>();
			controlIDs.Add("");
			if (context == null)
				return new TypeConverter.StandardValuesCollection(controlIDs);
			Control parent = context.Instance as Control;
			if (parent != null)
				ListWebTransactions(parent.Page.Controls, controlIDs);
			return new TypeConverter.StandardValuesCollection(controlIDs);
		}

		/// <summary>
		/// Walks the whole page tree, including the children of WebTransaction controls.
		/// </summary>
		void ListWebTransactions(ControlCollection controls, List<string> controlIDs)
		{
			foreach (Control ctrl in controls)
			{
				if (ctrl is WebTransaction)
					controlIDs.Add(ctrl.ID);
				ListWebTransactions(ctrl.Controls, controlIDs);
			}
		}
	}
}
